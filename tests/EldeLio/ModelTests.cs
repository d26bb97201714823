/*
 * Unit tests for user permissions, role helpers, field clipping, user cache JSON, operating hours
 * and task sorting. None of them use the server fixture, so the class sits outside the shared
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Fsm;
using EldeLio.Models.AdminObjects;
using EldeLio.Models.FsmObjects;
using Xunit;

namespace Tests.EldeLio
{
    public class ModelTests
    {
        [Fact]
        public void PermissionsFollowRolesAndGroups()
        {
            // The admin-account role grants account settings but not user management or receiver
            // reports.
            var admin = new HBUser { UserRoles = new HBUserRoles { RoleAdminAccount = true } };
            Assert.True(admin.HasPermission(EPermissionEntity.AdminAccountSettings));
            Assert.False(admin.HasPermission(EPermissionEntity.AdminManageUsers));
            Assert.False(admin.HasPermission(EPermissionEntity.ReportExclusiveShipmentsReceiver));

            // A group permission with id 1002 and no group key grants temperature graphs but not
            // exclusive receiver reports.
            var allGroup = new HBUser { UserGroupPermissions = new List<FsmUserGroupPermission> { new FsmUserGroupPermission { PermissionID = 1002 } } };
            Assert.True(allGroup.HasPermission(EPermissionEntity.ReportTempGraphs));
            Assert.False(allGroup.HasPermission(EPermissionEntity.ReportExclusiveShipmentsReceiver));

            // The user belongs to groups 1 and 2, and only group 1 holds the map permission.
            var grouped = new HBUser
            {
                UserUserGroups = new List<FsmAdminUserUserGroup> { new FsmAdminUserUserGroup { UserGroupPKey = 1 }, new FsmAdminUserUserGroup { UserGroupPKey = 2 } },
                UserGroupPermissions = new List<FsmUserGroupPermission> { new FsmUserGroupPermission { UserGroupPKey = 1, PermissionID = (int)EPermissionEntity.ReportViewMap } },
            };
            Assert.True(grouped.HasGroupPermission(EPermissionEntity.ReportViewMap));
            Assert.False(grouped.HasGroupPermission(EPermissionEntity.ReportNav));
            // One group without the restriction lifts it.
            Assert.False(grouped.HasGroupRestriction(EPermissionEntity.ReportViewMap));
            // A user with no groups is restricted, but the super-user role lifts the restriction.
            Assert.True(new HBUser().HasGroupRestriction(EPermissionEntity.ReportViewMap));
            Assert.False(new HBUser { UserRoles = new HBUserRoles { RoleSuperUser = true } }.HasGroupRestriction(EPermissionEntity.ReportViewMap));
        }

        [Fact]
        public void RolesImplyTheirAbilities()
        {
            var roles = new HBUserRoles { RoleTripsAdmin = true, RoleAdminSensors = true };
            // The trips-admin role implies shipper, receiver and menu access, and sensor admin
            // implies configuring sensors and changing profiles. Neither role lets the user
            // acknowledge alerts.
            Assert.True(roles.IsTripsShipper() && roles.IsTripsReceiver() && roles.CanAccessTripsMenu());
            Assert.True(roles.CanConfigureSensors() && roles.CanChangeSpProfile());
            Assert.False(roles.CanAckAlerts());
            Assert.False(new HBUserRoles { RoleSuperUser = true }.IsPureShipper());
            // A pure shipper cannot open the trips menu, and a super user does not count as a pure
            // shipper.
            Assert.False(new HBUserRoles { RoleTripsPureShipper = true }.CanAccessTripsMenu());
        }

        [Fact]
        public void FieldsAreClippedAndImageTimesDropMilliseconds()
        {
            var user = new HBUser { FirstName = new string('a', 30), Password = null };
            // A 30-character first name is clipped to 20. A null password stays null rather than
            // becoming an empty string.
            Assert.Equal(20, user.FirstName.Length);
            Assert.Null(user.Password);
            var image = new InstallImage { LastChangeDate = new DateTime(2024, 3, 5, 1, 2, 3, 456) };
            // Setting the change date drops its milliseconds.
            Assert.Equal(0, image.LastChangeDate.Millisecond);
        }

        [Fact]
        public void UserCacheRoundTripsAndBadJsonGivesDefaults()
        {
            var cache = HBUserCache.DeserializeUserCache(HBUserCache.SerializeUserCache(new HBUserCache { TempUnits = HBUserCache.EUserTempUnits.Celsius }));
            Assert.Equal(HBUserCache.EUserTempUnits.Celsius, cache.TempUnits);
            // JSON that fails to parse gives a default cache with SMITimeZonePkey set to -1, not
            // an exception.
            Assert.Equal(-1, HBUserCache.DeserializeUserCache("{oops").SMITimeZonePkey);
        }

        [Fact]
        public void OperatingHoursIncludeWindowsThatCrossMidnight()
        {
            var hours = OperatingHours.GenerateDefaultHours();
            // Times are hhmm integers: 800 is 08:00, and Wednesday's 2200 to 600 window runs past
            // midnight.
            hours[(int)DayOfWeek.Tuesday].StartTime = 800;
            hours[(int)DayOfWeek.Tuesday].EndTime = 1700;
            hours[(int)DayOfWeek.Wednesday].StartTime = 2200;
            hours[(int)DayOfWeek.Wednesday].EndTime = 600;
            hours[(int)DayOfWeek.Thursday] = null;
            // 2024-03-05 is a Tuesday.
            Assert.True(OperatingHours.IsTimeInOpHours(new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc), hours, "UTC"));
            Assert.False(OperatingHours.IsTimeInOpHours(new DateTime(2024, 3, 5, 18, 0, 0, DateTimeKind.Utc), hours, "UTC"));
            // Thursday's entry is null, yet this early Thursday hour counts as open because it
            // falls inside Wednesday's overnight window.
            Assert.True(OperatingHours.IsTimeInOpHours(new DateTime(2024, 3, 7, 5, 0, 0, DateTimeKind.Utc), hours, "UTC"));
            // An unknown time zone id gives false instead of throwing.
            Assert.False(OperatingHours.IsTimeInOpHours(new DateTime(2024, 3, 5, 12, 0, 0, DateTimeKind.Utc), hours, "No/Such_Zone"));
            Assert.Equal(new TimeSpan(9, 30, 0), OperatingHours.ConvertToTimeSpan(930));
            // Seconds are dropped, so 9:30:45 becomes 930.
            Assert.Equal(930, OperatingHours.ConvertFromTimeSpan(new TimeSpan(9, 30, 45)));
        }
    

        [Fact]
        public void FsmTasksSortNextTransactionFirstThenAsapThenLaterFramesByDescriptionNumber()
        {
            var tasks = new List<FsmScheduleTask>
            {
                new FsmScheduleTask { TimeFrame = FsmScheduleTask.ETimeFrame.SameDay, TaskDescriptionID = "10" },
                new FsmScheduleTask { TimeFrame = FsmScheduleTask.ETimeFrame.Asap, TaskDescriptionID = "1" },
                new FsmScheduleTask { TimeFrame = FsmScheduleTask.ETimeFrame.SameDay, TaskDescriptionID = "9" },
                new FsmScheduleTask { TimeFrame = FsmScheduleTask.ETimeFrame.NextTransactionAsap, TaskDescriptionID = "5" },
            };
            tasks.Sort(new FsmTaskComparer());
            // Next-transaction tasks sort first, then ASAP, then same-day tasks by description
            // number. That puts 9 before 10, which a plain string sort would reverse.
            Assert.Equal(new[] { "5", "1", "9", "10" }, tasks.Select(t => t.TaskDescriptionID));
        }
    }
}

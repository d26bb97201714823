/*
 * Holds one user account with its roles, group memberships and group permissions, and answers
 * access questions from them. HasPermission combines the role flags in HBUserRoles with
 * per-permission rows in UserGroupPermissions, while HasGroupPermission and HasGroupRestriction
 * look only at group rows, and a super user settles both before any lookup. Every string property
 * is passed through StrUtils.Left with its own length on each set. HBUserCache carries per-user
 * display settings and converts to and from JSON with Newtonsoft.Json, falling back to a default
 * instance when the text is empty or fails to parse.
 */
using EldeLio.Fsm;
using EldeLio.Models.FsmObjects;
using EldeLio.Utils;
using System;
using System.Collections.Generic;

namespace EldeLio.Models.AdminObjects
{
    public class HBUser
    {
        /// <summary>
        /// These backing fields are written only through the property setters below, so every
        /// stored value has gone through StrUtils.Left.
        /// </summary>
        private string _emailAddress;
        private string _password;
        private string _firstName;
        private string _middleInitial;
        private string _lastName;
        public long PKey { get; set; }
        public string EmailAddress
        {
            get => _emailAddress;
            set => _emailAddress = StrUtils.Left(value, 50);
        }
        public string Password
        {
            get => _password;
            set => _password = StrUtils.Left(value, 30);
        }
        public long ContainerPKey { get; set; }

        public string FirstName
        {
            get => _firstName;
            set => _firstName = StrUtils.Left(value, 20);
        }
        public string MiddleInitial 
        {
            get => _middleInitial;
            set => _middleInitial = StrUtils.Left(value, 5);
        }
        public string LastName
        {
            get => _lastName;
            set => _lastName = StrUtils.Left(value, 20);
        }
        public byte Language { get; set; }
        public bool PasswordNeverExpires { get; set; }
        public DateTime? PasswordExpiryDate { get; set; }
        public bool PasswordLocked { get; set; }
        public HBUserRoles UserRoles { get; set; }
        public bool DeActivated { get; set; }
        public HBUserCache UserCache { get; set; }
        public List<FsmAdminUserUserGroup> UserUserGroups { get; set; }
        public List<UserManagedAccess> UserManagedAccess { get; set; }
        public List<FsmUserGroupPermission> UserGroupPermissions { get; set; }


        /// <summary>
        /// A new user starts active and unlocked, with a password that never expires, every role
        /// flag false and a default cache. The three group lists stay null until assigned, and the
        /// permission methods allow for that.
        /// </summary>
        public HBUser()
        {
            UserRoles = new HBUserRoles();
            DeActivated = false;
            PasswordNeverExpires = true;
            PasswordLocked = false;
            Password = null;
            UserCache = new HBUserCache();
        }

        /// <summary>
        /// Returns false for a null UserRoles instead of throwing.
        /// </summary>
        public bool IsSuperUser()
        {
            if (UserRoles == null) return false;
            return UserRoles.RoleSuperUser;
        }

        /// <summary>
        /// Super users, and holders of a group permission with ID 1002, get every entity except
        /// ReportExclusiveShipmentsReceiver. Everyone else starts at false and gains access if any
        /// held role's list below contains the entity, or if a group permission row matches it. The
        /// checks only ever set the result to true, so their order does not matter. UserRoles must
        /// be non-null here, because it is read without a check.
        /// </summary>
        public bool HasPermission(EPermissionEntity permissionEntity)
        {
            bool hasPermissionAccount = false;
            // These lists hold the entities each role flag grants, and one entity may sit in
            // several of them. AdminNav and SystemEditingEnabled, for example, appear under both
            // the account and the sensor admin roles.
            List<EPermissionEntity> AccountRelatedPermissions = new List<EPermissionEntity>
                    {
                        EPermissionEntity.AdminNav
                        ,EPermissionEntity.AdminAccountSettings
                        ,EPermissionEntity.SystemEditingEnabled
                    };

            List<EPermissionEntity> AdminSensorPermissions = new List<EPermissionEntity>
                    {
                        EPermissionEntity.AdminNav
                        ,EPermissionEntity.AdminManageUnits
                        ,EPermissionEntity.AdminManageSensors
                        ,EPermissionEntity.AdminManageAccessPoints
                        ,EPermissionEntity.AdminManageAccountSPProfiles
                        ,EPermissionEntity.SystemEditingEnabled
                    };
            List<EPermissionEntity> AdminUserPermissions = new List<EPermissionEntity>
                    {
                        EPermissionEntity.AdminManageUsers
                        ,EPermissionEntity.AdminManageNotifications
                    };
            List<EPermissionEntity> ReportPermissions = new List<EPermissionEntity>
                    {
                        EPermissionEntity.ReportNav
                        , EPermissionEntity.ReportQualityChecks
                        , EPermissionEntity.ReportQualityChecksBarChart
                        , EPermissionEntity.ReportWeeklyAudit
                        , EPermissionEntity.ReportSensorPoints
                        , EPermissionEntity.ReportTempHistory
                        , EPermissionEntity.ReportCorrectiveActions
                        , EPermissionEntity.ReportViewAlerts
                        , EPermissionEntity.ReportSampleTempHistory
                        , EPermissionEntity.ReportTempGraphs
                        , EPermissionEntity.ReportAccessPoints
                        , EPermissionEntity.ReportAssetsLocation
                        , EPermissionEntity.ReportViewMap
                        , EPermissionEntity.ReportSampleTemperatureDailySummary
                        ,EPermissionEntity.ReportHACCPDailyDetailLog
                        ,EPermissionEntity.ReportHACCPUnitDetailLog
                    };
            List<EPermissionEntity> SensorPermissions = new List<EPermissionEntity>
                    {
                        EPermissionEntity.SensorNav
                    };

            // The value 1002 is compared with the raw PermissionID, not with an EPermissionEntity
            // member.
            if ((UserRoles.RoleSuperUser) || (UserGroupPermissions != null && UserGroupPermissions.Exists(o => o.PermissionID == 1002)))
            {
                if (permissionEntity == EPermissionEntity.ReportExclusiveShipmentsReceiver)
                {
                    hasPermissionAccount = false;
                }
                else
                {
                    hasPermissionAccount = true;
                }
            }
            else
            {
                if (UserRoles.RoleAdminAccount)
                {
                    // List.Find returns the matching value, or default(EPermissionEntity), which
                    // is 0, when nothing matches. A non-zero result therefore means the role's
                    // list contains the entity.
                    EPermissionEntity t1 = AccountRelatedPermissions.Find(o => o == permissionEntity);
                    if (t1 != 0)
                    {
                        hasPermissionAccount = true;
                    }
                }
                if (UserRoles.RoleAdminSensors)
                {
                    EPermissionEntity t2 = AdminSensorPermissions.Find(o => o == permissionEntity);
                    if (t2 != 0)
                    {
                        hasPermissionAccount = true;
                    }
                }
                if (UserRoles.RoleAdminUsers)
                {
                    EPermissionEntity t3 = AdminUserPermissions.Find(o => o == permissionEntity);
                    if (t3 != 0)
                    {
                        hasPermissionAccount = true;
                    }
                }
                if (UserRoles.RoleViewReports)
                {
                    EPermissionEntity t4 = ReportPermissions.Find(o => o == permissionEntity);
                    if (t4 != 0)
                    {
                        hasPermissionAccount = true;
                    }
                }
                if (UserRoles.RoleViewSensors)
                {
                    EPermissionEntity t5 = SensorPermissions.Find(o => o == permissionEntity);
                    if (t5 != 0)
                    {
                        hasPermissionAccount = true;
                    }
                }// end of basic roles, 
                // Group rows are checked whether or not a role matched. The entity is cast to int
                // and compared with PermissionID, so an entity with value 37 matches a row with
                // PermissionID 37.
                if (UserGroupPermissions != null)
                {
                    FsmUserGroupPermission t6 = UserGroupPermissions.Find(o => o.PermissionID == (int)permissionEntity);
                    if (t6 != null)
                    {
                        hasPermissionAccount = true;
                    }
                }
            }
            return hasPermissionAccount;
        }

        /// <summary>
        /// Only group permission rows count here, not role flags. If UserGroupPermissions is null,
        /// the ?. lookup yields null and the result is false.
        /// </summary>
        public bool HasGroupPermission(EPermissionEntity permission)
        {
            if (IsSuperUser())
            {
                return true;
            }
            bool ret = false;
            FsmUserGroupPermission t6 = UserGroupPermissions?.Find(o => o.PermissionID == (int)permission);
            if (t6 != null)
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// The result is true only when each group in UserUserGroups has a row for this restriction
        /// tied to that same group, and the first group without one ends the loop with false. For
        /// example, groups 5 and 8 with a row only for group 5 give false. A null or empty
        /// UserUserGroups keeps the initial true. A null UserGroupPermissions makes any listed
        /// group fail.
        /// </summary>
        public bool HasGroupRestriction(EPermissionEntity restriction)
        {
            if (IsSuperUser())
            {
                return false;
            }
            bool ret = true;

            if (UserUserGroups != null)
            {
                foreach (var userGroup in UserUserGroups)
                {
                    FsmUserGroupPermission t1 = UserGroupPermissions?.Find(o => o.UserGroupPKey == userGroup.UserGroupPKey && o.PermissionID == (int)restriction);
                    if (t1 == null)
                    {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Per-user settings stored as JSON text, which default to Undefined temperature units and a
    /// time zone key of -1.
    /// </summary>
    public class HBUserCache
    {
        public enum EUserTempUnits
        {
            Undefined = 0,
            Celsius = 1,
            Fahrenheit = 2
        }

        public HBUserCache()
        {
            TempUnits = EUserTempUnits.Undefined;
            SMITimeZonePkey = -1;
        }
        public string SMIOrigin { get; set; }
        /// <summary>
        /// This is a public field rather than a property, and Newtonsoft.Json serializes public
        /// fields by default, so it still round-trips.
        /// </summary>
        public int SMITimeZonePkey;
        public EUserTempUnits TempUnits { get; set; }

        /// <summary>
        /// Null or empty text returns a default instance. A parse failure is written to the console
        /// and also returns the default instance, because ret is replaced only when
        /// DeserializeObject succeeds. Members missing from the JSON keep the constructor defaults.
        /// </summary>
        public static HBUserCache DeserializeUserCache(string json)
        {
            HBUserCache ret = new HBUserCache();
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    ret = Newtonsoft.Json.JsonConvert.DeserializeObject<HBUserCache>(json);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            return ret;
        }
        /// <summary>
        /// A null cache gives a null string, not the JSON text null.
        /// </summary>
        public static string SerializeUserCache(HBUserCache userCache)
        {
            if (userCache == null)
            {
                return null;
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(userCache);
        }
    }
}

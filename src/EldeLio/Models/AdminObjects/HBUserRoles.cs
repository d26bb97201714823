/*
 * Stores one flag per role and answers capability questions by OR-ing those flags together. Every
 * capability method except IsPureShipper and IsPureAssetsInYard includes RoleSuperUser, so a super
 * user passes them whatever the other flags are. Those two methods return only their own flag. The
 * trips checks nest: RoleTripsAdmin satisfies the shipper, receiver and admin checks, while
 * RoleTripsShipper alone satisfies only IsTripsShipper and CanAccessTripsMenu.
 */
namespace EldeLio.Models.AdminObjects
{
    public class HBUserRoles
    {
        /// <summary>
        /// Numeric role identifiers run from 0 to 15 and then jump to 100 for API access. This
        /// class keeps the flags below as separate booleans and does not derive them from these
        /// values.
        /// </summary>
        public enum RoleIDs
        {
            SuperUser = 0
            , AdminSensors = 1
            , AdminUsers = 2
            , ViewSensors = 3
            , ViewReports = 4
            , ViewBattery = 5
            , AdminAccount = 6
            , ConfigWasp = 7
            , ConfigSensor = 8
            , AcknowledgeAlerts = 9
            , ChangeSPProfiles = 10
            , TripsShipper = 11
            , TripsReceiver = 12
            , TripsAdmin = 13
            , TripsPureShipper = 14
            , PureAssetsInYard = 15
            , RoleAPIAccess = 100
        }
        public bool RoleSuperUser { get; set; }
        public bool RoleAdminSensors { get; set; }
        public bool RoleAdminUsers { get; set; }
        public bool RoleAdminAccount { get; set; }
        public bool RoleViewSensors { get; set; }
        public bool RoleViewReports { get; set; }
        public bool RoleViewBattery { get; set; }
        public bool RoleConfigWasp { get; set; }
        public bool RoleConfigSensor { get; set; }
        public bool RoleAckAlerts { get; set; }
        public bool RoleChangeSpProfiles { get; set; }
        public bool RoleTripsShipper { get; set; }
        public bool RoleTripsReceiver { get; set; }
        public bool RoleTripsAdmin { get; set; }
        public bool RoleTripsPureShipper { get; set; }
        public bool RolePureAssetsInYard { get; set; }
        public bool RoleAPIAccess { get; set; }

        /// <summary>
        /// Every flag starts false, so a new instance grants nothing until flags are set.
        /// </summary>
        public HBUserRoles()
        {
            RoleSuperUser = false;
            RoleAdminSensors = false;
            RoleAdminUsers = false;
            RoleViewSensors = false;
            RoleViewReports = false;
            RoleViewBattery = false;
            RoleAdminAccount = false;
            RoleConfigWasp = false;
            RoleConfigSensor = false;
            RoleAckAlerts = false;
            RoleChangeSpProfiles = false;
            RoleTripsShipper = false;
            RoleTripsReceiver = false;
            RoleTripsAdmin = false;
            RoleTripsPureShipper = false;
            RolePureAssetsInYard = false;
            RoleAPIAccess = false;
        }
        public bool IsSuperUser()
        {
            return this.RoleSuperUser;
        }

        /// <summary>
        /// Sensor configuration, Wasp configuration and set-point profile changes each accept the
        /// general sensor admin role or their own narrower flag. RoleConfigSensor alone, for
        /// example, allows sensors but not Wasps.
        /// </summary>
        public bool CanConfigureSensors()
        {
            return RoleSuperUser || RoleAdminSensors || RoleConfigSensor;
        }
        public bool CanConfigureWasps()
        {
            return RoleSuperUser || RoleAdminSensors || RoleConfigWasp;
        }
        public bool CanChangeSpProfile()
        {
            return RoleSuperUser || RoleAdminSensors || RoleChangeSpProfiles;
        }
        /// <summary>
        /// Acknowledging alerts has no admin fallback, so it needs either the super user flag or
        /// RoleAckAlerts.
        /// </summary>
        public bool CanAckAlerts()
        {
            return RoleSuperUser || RoleAckAlerts;
        }
        /// <summary>
        /// Any of the three trips roles opens the menu, but RoleTripsPureShipper does not.
        /// </summary>
        public bool CanAccessTripsMenu()
        {
            return RoleSuperUser || RoleTripsShipper || RoleTripsReceiver || RoleTripsAdmin;
        }
        public bool IsTripsShipper()
        {
            return RoleSuperUser || RoleTripsShipper || RoleTripsAdmin;
        }
        public bool IsTripsReceiver()
        {
            return RoleSuperUser || RoleTripsReceiver || RoleTripsAdmin;
        }
        public bool IsTripsAdmin()
        {
            return RoleSuperUser || RoleTripsAdmin;
        }
        /// <summary>
        /// Unlike the checks above, this one leaves out RoleSuperUser, so a super user without this
        /// flag gets false, and the same holds for IsPureAssetsInYard.
        /// </summary>
        public bool IsPureShipper()
        {
            return this.RoleTripsPureShipper;
        }
        public bool IsPureAssetsInYard()
        {
            return this.RolePureAssetsInYard;
        }

    }

}

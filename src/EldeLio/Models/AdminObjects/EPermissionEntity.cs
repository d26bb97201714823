/*
 * Numbers access rights 1 through 27 with no gaps, each set explicitly, so moving a line changes
 * nothing, but editing a number changes the id it matches.
 */
namespace EldeLio.Models.AdminObjects
{
    /// <summary>
    /// Permission ids as the portal numbers them; none is 0 (HBUser's look-ups read 0 as "not found").
    /// </summary>
    public enum EPermissionEntity
    {
        AdminNav = 1,
        AdminAccountSettings = 2,
        SystemEditingEnabled = 3,
        AdminManageUnits = 4,
        AdminManageSensors = 5,
        AdminManageAccessPoints = 6,
        AdminManageAccountSPProfiles = 7,
        AdminManageUsers = 8,
        AdminManageNotifications = 9,
        ReportNav = 10,
        ReportQualityChecks = 11,
        ReportQualityChecksBarChart = 12,
        ReportWeeklyAudit = 13,
        ReportSensorPoints = 14,
        ReportTempHistory = 15,
        ReportCorrectiveActions = 16,
        ReportViewAlerts = 17,
        ReportSampleTempHistory = 18,
        ReportTempGraphs = 19,
        ReportAccessPoints = 20,
        ReportAssetsLocation = 21,
        ReportViewMap = 22,
        ReportSampleTemperatureDailySummary = 23,
        ReportHACCPDailyDetailLog = 24,
        ReportHACCPUnitDetailLog = 25,
        SensorNav = 26,
        /// <summary>
        /// A member added below without a value would get 28, one past this one.
        /// </summary>
        ReportExclusiveShipmentsReceiver = 27,
    }
}

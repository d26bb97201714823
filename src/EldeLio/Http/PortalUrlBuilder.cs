/*
 * Builds portal API addresses from the base URL and a route enum, and adds a trailing slash to the
 * routes that take an id.
 */
namespace EldeLio.Http
{
    /// <summary>
    /// Portal routes under LibSettings.PortalBaseUrl. Routes that take an id end with "/", so
    /// the id is appended directly.
    /// </summary>
    public static class PortalUrlBuilder
    {
        /// <summary>
        /// Each member's name is the route text itself, so renaming a member changes the URL it
        /// produces.
        /// </summary>
        public enum PortalUrls
        {
            AccountDevicesRead, AccountSPointProfiles, AccountTree, AlertUpdate, AlertsReportRead, CannedNotesRead,
            ContainerRead, DataRangesRead, DeviceConfigLogCreate, EntityContainers, EntityDetails, EntityFlatTreeRead,
            FsmActionableHistoryCreate, FsmAdminActionablesRead, FsmAdminCorrectiveActionRead, FsmAdminUserGroupsRead,
            FsmScheduleItemsRead, FsmScheduleTasksRead, FsmScheduleTasksUserGroupsRead, FsmScheduleUnitsRead, HBImage,
            HBSystemState, InstallImageRead, LoginUser, Logout, OrgStatus, SPointImagesRead, SPointState, SPointUpdate,
            SPointsUpdate, SampleTempCreate, SampleTempRead, SmiCreate, SmiEnd, SmiGraph, SmiNoteCreate, SmiNotesRead,
            SmiProfilesRead, SmiRead, SmiStart, SmiUpdate, SmisRead, SourceDataRead, SubContainersRead,
            TdlAutomatedSPointsRead, TdlLogRead, TdlLogWrite, TempAuditBySPoint, TempGraph, TempHistBySPoint, UserRead
        }

        public static string GetUrl(PortalUrls which)
        {
            // TrimEnd drops every trailing slash first, so a base of "host/" and a base of
            // "host//" both give "host/api/SmiRead".
            string url = LibSettings.PortalBaseUrl.TrimEnd('/') + "/api/" + which;
            switch (which)
            {
            // Only these eight routes end in a slash; with one, UserRead becomes
            // "host/api/UserRead/", ready for an id.
            case PortalUrls.AccountSPointProfiles:
            case PortalUrls.AccountTree:
            case PortalUrls.EntityDetails:
            case PortalUrls.InstallImageRead:
            case PortalUrls.SPointState:
            case PortalUrls.SubContainersRead:
            case PortalUrls.TempHistBySPoint:
            case PortalUrls.UserRead:
                return url + "/";
            default:
                return url;
            }
        }
    }
}

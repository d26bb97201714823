using System;

namespace EldeLio.Http
{
    /// <summary>
    /// Settings of the portal client; the caller sets the portal's base URL.
    /// </summary>
    public static class LibSettings
    {
        public static string PortalBaseUrl { get; set; } = "https://portal.example/";
        public static int HttpTimeoutSec { get; set; } = 30;
        /// <summary>
        /// Session length asked of the portal at sign-in; -1 asks for none.
        /// </summary>
        public static int SessionExpirationMins { get; set; } = -1;
        /// <summary>
        /// Gateway upload servers, read when the upload code first runs; null keeps its built-in
        /// list.
        /// </summary>
        public static string[] GatewayUploadServers { get; set; }
    }

    /// <summary>
    /// What the portal client keeps between calls.
    /// </summary>
    public static class LibCache
    {
        /// <summary>
        /// Set by LoginUserProvider; every other provider sends it as authorization.
        /// </summary>
        public static Guid? SessionToken { get; set; }
    }
}

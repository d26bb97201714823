namespace EldeLio.HbUtils
{
    /// <summary>
    /// Sensor firmware families by build number: HB sensors build 1000-1999, HB ship sensors
    /// 2000-2999.
    /// </summary>
    public static class BNTagDefines
    {
        public static bool IsSensorHB(int versionBuild)
        {
            return versionBuild >= 1000 && versionBuild < 2000;
        }

        public static bool IsSensorHBShip(int versionBuild)
        {
            return versionBuild >= 2000 && versionBuild < 3000;
        }
    }
}

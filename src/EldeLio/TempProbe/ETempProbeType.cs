namespace EldeLio.TempProbe
{
    /// <summary>
    /// SafeTempsKTypeAdvert probes advertise their readings; SmartKType probes are connected to.
    /// </summary>
    public enum ETempProbeType
    {
        SafeTempsKTypeAdvert,
        SmartKType
    }
}

namespace EldeLio.HbUtils
{
    /// <summary>
    /// A sensor's HiRes temperature recorder settings.
    /// </summary>
    public class HBTempSettings
    {
        public bool HiResTempEnabled { get; set; }
        public ushort HiResTempItvSecs { get; set; } = 10;
        public float HiResTempMinCels { get; set; } = 50;
        public float HiResTempMaxCels { get; set; } = 100;
    }
}

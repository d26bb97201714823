namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// The Obnolia2 service the app talks to; the values are stored in the settings.
    /// </summary>
    public enum EObnolia2Environment
    {
        Production = 1,
        Pilot = 2,
        Demo2 = 3,
        Demo1 = 4,
        Demo = 5
    }
}

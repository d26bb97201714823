namespace ZalveRix.Obnolia2
{
    /// <summary>
    /// What a log line is about: a menu item or a piece of equipment, with its holding profile's
    /// temperatures (null where the profile sets none).
    /// </summary>
    public interface IObnolia2LookItem
    {
        string GetName();
        bool IsEquipment { get; }
        bool IsReheatingAllowed { get; }
        Obnolia2HoldingProfile GetHoldingProfile();
        Obnolia2HoldingProfile.ECode GetHoldingProfileCode();
        float? GetMinHoldingTemperature(bool isCelsius);
        float? GetMaxHoldingTemperature(bool isCelsius);
        float? GetMinDangerTemperature(bool isCelsius);
        float? GetMaxDangerTemperature(bool isCelsius);
    }
}

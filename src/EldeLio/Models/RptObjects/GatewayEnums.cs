namespace EldeLio.Models.RptObjects
{
    /// <summary>
    /// Which settings a config transaction carries.
    /// </summary>
    public enum EGatewayConfigType
    {
        CompleteConfig,
        SensorsWhitelist,
        GatewayId,
        Reboot
    }

    /// <summary>
    /// Packet tokens of the gateway transactions, each a byte on the wire.
    /// </summary>
    public enum EGatewayResponseTokens
    {
        Config = 1,
        Ota = 2,
        SensorsCfg = 3,
        Reboot = 4
    }

    public enum EGatewayOperationalMode
    {
        Normal_Cellular_Only = 0
    }

    /// <summary>
    /// Config item ids, each a byte on the wire. The eight sensor whitelist slots and the eight
    /// outgoing URL slots are consecutive: the transactions address them by offset.
    /// </summary>
    public enum EGatewayConfigItems
    {
        OperationalMode = 1,
        CollectAdvertisements = 2,
        AlarmToggleRate = 3,
        DataUploadInterval = 4,
        FlagDataLoggerService = 5,
        ServiceRegularSensorDownloads = 6,
        GPSUpdateInterval = 7,
        GPSStopInterval = 8,
        CellularContinuous = 9,
        MinimumDataLogAge = 10,
        MaximumTripDuration = 11,
        EnableLookback = 12,
        WifiAuth_1 = 13,
        WifiSSID_1 = 14,
        WifiPassword_1 = 15,
        WifiDHCPEnable_1 = 16,
        WifiStaticIP_1 = 17,
        WifiIPMask_1 = 18,
        WifiGateway_1 = 19,
        WifiAuth_2 = 20,
        WifiSSID_2 = 21,
        WifiPassword_2 = 22,
        WifiDHCPEnable_2 = 23,
        WifiStaticIP_2 = 24,
        WifiIPMask_2 = 25,
        WifiGateway_2 = 26,
        DNSAddress_1 = 27,
        DNSAddress_2 = 28,
        ServerURL_1 = 29,
        ServerURL_1Port = 30,
        ServerURL_2 = 31,
        ServerURL_2Port = 32,
        ServerURL_3 = 33,
        ServerURL_3Port = 34,
        WifiMAC = 35,
        BLEMAC = 36,
        FlagWifiDisconnect = 37,
        WifiRedetectRate = 38,
        NetworkReconnectRate = 39,
        IgnoreListExpnAge = 40,
        GPSMode = 41,
        SensorWhitelistEnable = 42,
        SensorWhitelist_1 = 43,
        SensorWhitelist_2 = 44,
        SensorWhitelist_3 = 45,
        SensorWhitelist_4 = 46,
        SensorWhitelist_5 = 47,
        SensorWhitelist_6 = 48,
        SensorWhitelist_7 = 49,
        SensorWhitelist_8 = 50,
        AccessPointName = 51,
        APNUserName = 52,
        APNPassword = 53,
        OutgoingURLWhitelistEnable = 54,
        OutgoingURLWhitelist_1 = 55,
        OutgoingURLWhitelist_2 = 56,
        OutgoingURLWhitelist_3 = 57,
        OutgoingURLWhitelist_4 = 58,
        OutgoingURLWhitelist_5 = 59,
        OutgoingURLWhitelist_6 = 60,
        OutgoingURLWhitelist_7 = 61,
        OutgoingURLWhitelist_8 = 62,
        ConfigurationID = 63,
    }
}

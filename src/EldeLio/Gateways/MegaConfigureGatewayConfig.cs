/*
 * Holds one editable set of gateway configuration values, seeded with fixed defaults and copied to
 * and from a GatewayConfig field by field. SetFromGatewayConfig and PutIntoGatewayConfig move the
 * same eleven settings in opposite directions. Edits can therefore be made here and applied back
 * only when wanted.
 */
using EldeLio.Models.RptObjects;

namespace EldeLio.Gateways
{
    public class MegaConfigureGatewayConfig
    {
        public EGatewayOperationalMode OperationalMode { get; set; }
        public bool CollectAdvertisements { get; set; }
        public int AlarmLightFlashRate { get; set; }
        public int DataUploadInterval { get; set; }
        public bool ServiceDataLoggers { get; set; }
        public bool ServiceRegularSensorDownloads { get; set; }
        public int GpsUpdateInterval { get; set; }
        public int GpsStopInterval { get; set; }
        public bool CellularContinuous { get; set; }
        public short BleMinimumDataLogAge { get; set; }
        public byte BleMaxTripDuration { get; set; }

        public MegaConfigureGatewayConfig()
        {
            SetDefaults();
        }

        /// <summary>
        /// Restores the built-in values; the constructor calls this, so a new instance never starts
        /// from zeroed fields. Calling it later overwrites any values loaded from a GatewayConfig.
        /// </summary>
        public void SetDefaults()
        {
            OperationalMode= EGatewayOperationalMode.Normal_Cellular_Only;
            CollectAdvertisements= true;
            AlarmLightFlashRate= 0;
            DataUploadInterval= 300;
            ServiceDataLoggers= false;
            ServiceRegularSensorDownloads= false;
            GpsUpdateInterval= 600;
            GpsStopInterval= 10;
            CellularContinuous= true;
            BleMinimumDataLogAge= 240;
            BleMaxTripDuration= 4;
        }

        /// <summary>
        /// Overwrites every setting here from cfg; a null cfg throws NullReferenceException on the
        /// first read, before anything is changed.
        /// </summary>
        public void SetFromGatewayConfig(GatewayConfig cfg)
        {
            OperationalMode= cfg.OperationalMode;
            CollectAdvertisements= cfg.CollectAdvertisements;
            AlarmLightFlashRate= cfg.AlarmLightFlashRate;
            DataUploadInterval= cfg.DataUploadInterval;
            ServiceDataLoggers= cfg.ServiceDataLoggers;
            ServiceRegularSensorDownloads= cfg.ServiceRegularSensorDownloads;
            GpsUpdateInterval= cfg.GpsUpdateInterval;
            GpsStopInterval= cfg.GpsStopInterval;
            CellularContinuous= cfg.CellularContinuous;
            BleMinimumDataLogAge= cfg.BleMinimumDataLogAge;
            BleMaxTripDuration= cfg.BleMaxTripDuration;
        }

        /// <summary>
        /// Writes every setting back into cfg, overwriting its values; a property added to this
        /// class must be added here and in SetFromGatewayConfig to keep the two in step.
        /// </summary>
        public void PutIntoGatewayConfig(GatewayConfig cfg)
        {
            cfg.OperationalMode= OperationalMode;
            cfg.CollectAdvertisements= CollectAdvertisements;
            cfg.AlarmLightFlashRate= AlarmLightFlashRate;
            cfg.DataUploadInterval= DataUploadInterval;
            cfg.ServiceDataLoggers= ServiceDataLoggers;
            cfg.ServiceRegularSensorDownloads= ServiceRegularSensorDownloads;
            cfg.GpsUpdateInterval= GpsUpdateInterval;
            cfg.GpsStopInterval= GpsStopInterval;
            cfg.CellularContinuous= CellularContinuous;
            cfg.BleMinimumDataLogAge= BleMinimumDataLogAge;
            cfg.BleMaxTripDuration= BleMaxTripDuration;
        }

    }
}

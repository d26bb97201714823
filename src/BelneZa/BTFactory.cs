using System;
using System.Threading.Tasks;
using EldeLio.Events;
using Xamarin.Forms;

namespace BelneZa
{
    /// <summary>
    /// Gives the platform's Bluetooth LE implementations, as registered with Xamarin.Forms'
    /// DependencyService; null where the platform has none.
    /// </summary>
    public static class BTFactory
    {
        public static IBTCentralInterface GetBtCentralInterface()
        {
            return DependencyService.Get<IBTCentralInterface>();
        }

        public static IBTPeripheralInterface GetBtPeripheralInterface()
        {
            return DependencyService.Get<IBTPeripheralInterface>();
        }
    }

    public enum EBleDevClass
    {
        None,
        FtSmartProbe,
        MsIrTempGun,
        TAProbe,
        BnSensor
    }

    /// <summary>
    /// One notification or response from the connected device.
    /// </summary>
    public class BTResponseEventArgs : EventArgs
    {
        public byte[] Bytes { get; private set; }

        public BTResponseEventArgs(byte[] bytes)
        {
            Bytes = bytes;
        }
    }

    /// <summary>
    /// The phone's side of Bluetooth LE as a central: scanning in windows of
    /// DiscoveryTimeoutMSecs, one connection at a time, and the connected device's class helpers.
    /// Events may come on any thread.
    /// </summary>
    public interface IBTCentralInterface
    {
        event EventHandler<FeedbackEventArgs> Feedback;
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        event EventHandler ScanComplete;
        event EventHandler<GenericEventArgs<string>> ScanFailed;
        event EventHandler<BTResponseEventArgs> BTResponse;
        event EventHandler<DeviceConnectedEventArgs> DeviceConnected;

        int DiscoveryTimeoutMSecs { get; set; }
        Task<bool> BeginScanningForDevices();
        void StopScanningForDevices();
        void ConnectToDevice(BNDevice device, bool needPairing);
        void Disconnect();
        EBleDevClass GetConnectedDeviceClass();
        BNDevice ConnectedDevice { get; }
        Task<byte[]> ReadCharacteristic(Guid characteristic);
        BleDevFtSmartProbe FtSmartProbe { get; }
        BleDevTAProbe TAProbe { get; }
        BleDevBnSensor BnSensor { get; }
    }

    /// <summary>
    /// The phone's side of Bluetooth LE as a peripheral: one advertisement at a time.
    /// </summary>
    public interface IBTPeripheralInterface
    {
        bool IsBluetoothPoweredOn();
        bool StartAdvertising(string payload, out string error);
        void StopAdvertising();
    }

    /// <summary>
    /// A Bluetooth LE device as seen by a scan. Scan-mode probes ("bnp…") carry their reading,
    /// decoded by the platform from the advertisement.
    /// </summary>
    public class BNDevice
    {
        public string Name { get; set; } = string.Empty;
        public long Address { get; set; }
        /// <summary>
        /// °C.
        /// </summary>
        public float Temperature { get; set; }
        /// <summary>
        /// %, 0 when not reported.
        /// </summary>
        public int Battery { get; set; }
        public int VersionMajor { get; private set; }
        public int VersionMinor { get; private set; }
        public int VersionBuild { get; private set; }

        /// <summary>
        /// Reads the firmware version a device answers with: [major, minor, build (16-bit, little
        /// endian)] from the offset on.
        /// </summary>
        public void ParseDeviceVersion(byte[] data, int offset)
        {
            VersionMajor = data[offset];
            VersionMinor = data[offset + 1];
            VersionBuild = EldeLio.Utils.BinUtils.PayloadBytesToUInt16(data, offset + 2);
        }

        public string GetVersionString(bool withBuild)
        {
            return VersionMajor + "." + VersionMinor + (withBuild ? "." + VersionBuild : string.Empty);
        }
    }
}

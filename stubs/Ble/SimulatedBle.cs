// Stand-in for the phone's Bluetooth LE stack and the devices around it: the devices come from a
// JSON file (ble-devices.json beside this file). "bnp…" probes advertise their reading in every
// scan window; Smart and TA probes are connected to and send notifications in the layouts of
// BelneZa's device-class helpers. Setup registers the stack with Xamarin.Forms' DependencyService,
// as a platform project would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelneZa;
using EldeLio.Events;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Ble
{
    public enum EDeviceKind
    {
        TempProbe,
        SmartProbe,
        TAProbe,
        HBSensor,
        Other
    }

    /// <summary>
    /// A device in range, as the data file describes it. Tests and hosts may change it while it
    /// runs.
    /// </summary>
    public class SimulatedDevice
    {
        public string Name { get; set; }
        public long Address { get; set; }
        public EDeviceKind Kind { get; set; }
        public float Temperature { get; set; }
        public int Battery { get; set; }
        /// <summary>
        /// Set above 0 to press the Smart probe's button.
        /// </summary>
        public int ButtonState { get; set; }
        /// <summary>
        /// When above 1, the device is not heard in every such scan window.
        /// </summary>
        public int MissEvery { get; set; }
        /// <summary>
        /// What the probe's pass/fail light shows (TA probe): 0 off, 1 pass, 2 too cold, 3 too hot.
        /// </summary>
        [JsonIgnore]
        public int Light { get; set; }
        [JsonIgnore]
        public List<byte[]> Commands { get; } = new List<byte[]>();
        /// <summary>
        /// HB sensor: its firmware version and the data it has recorded.
        /// </summary>
        public int VersionMajor { get; set; }
        public int VersionMinor { get; set; }
        public int VersionBuild { get; set; }
        public byte[] Recording { get; set; } = new byte[0];
        [JsonIgnore]
        public int ReadPosition { get; set; }
    }

    /// <summary>
    /// An advertisement the phone sent, and for how long.
    /// </summary>
    public class Advertisement
    {
        public string Payload { get; set; }
        public DateTime Started { get; set; }
        public TimeSpan Duration { get; set; }
    }

    public class BleData
    {
        public bool BluetoothOn { get; set; } = true;
        public List<SimulatedDevice> Devices { get; set; } = new List<SimulatedDevice>();
    }

    public static class SimulatedBle
    {
        public static SimulatedCentral Central { get; private set; }
        public static SimulatedPeripheral Peripheral { get; private set; }

        /// <summary>
        /// Loads the devices (from ble-devices.json beside the program when no file is given) and
        /// registers the stack; later calls reload the devices into the same stack.
        /// </summary>
        public static SimulatedCentral Setup(string dataFile = null)
        {
            var data = JsonConvert.DeserializeObject<BleData>(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "ble-devices.json")));
            if (Central == null)
            {
                Central = new SimulatedCentral();
                Peripheral = new SimulatedPeripheral();
                DependencyService.RegisterSingleton<IBTCentralInterface>(Central);
                DependencyService.RegisterSingleton<IBTPeripheralInterface>(Peripheral);
            }
            Central.Load(data);
            Peripheral.Load(data);
            return Central;
        }
    }

    public class SimulatedCentral : IBTCentralInterface
    {
        private readonly object m_lock = new object();
        private List<SimulatedDevice> m_devices = new List<SimulatedDevice>();
        private CancellationTokenSource m_scan;
        private CancellationTokenSource m_notify;
        private SimulatedDevice m_connected;
        private BNDevice m_connectedDevice;
        private int m_window;

        public event EventHandler<FeedbackEventArgs> Feedback = (a, b) => { };
        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered = (a, b) => { };
        public event EventHandler ScanComplete = (a, b) => { };
        public event EventHandler<GenericEventArgs<string>> ScanFailed = (a, b) => { };
        public event EventHandler<BTResponseEventArgs> BTResponse = (a, b) => { };
        public event EventHandler<DeviceConnectedEventArgs> DeviceConnected = (a, b) => { };

        /// <summary>
        /// Multiplies every delay; tests run the devices faster with a smaller value.
        /// </summary>
        public double TimeScale { get; set; } = 1.0;
        public int DiscoveryTimeoutMSecs { get; set; } = 1000;
        public bool BluetoothOn { get; set; } = true;
        public List<SimulatedDevice> Devices { get { return m_devices; } }
        public BleDevFtSmartProbe FtSmartProbe { get; }
        public BleDevTAProbe TAProbe { get; }
        public BleDevBnSensor BnSensor { get; }

        public SimulatedCentral()
        {
            FtSmartProbe = new SmartProbeChannel(this);
            TAProbe = new TAProbeChannel(this);
            BnSensor = new SensorChannel(this);
        }

        internal void Load(BleData data)
        {
            Disconnect();
            StopScanningForDevices();
            m_devices = data.Devices;
            BluetoothOn = data.BluetoothOn;
        }

        public BNDevice ConnectedDevice
        {
            get { return m_connected == null ? null : m_connectedDevice; }
        }

        public SimulatedDevice ConnectedSimulatedDevice
        {
            get { return m_connected; }
        }

        private int Ms(double ms)
        {
            return Math.Max(1, (int)(ms * TimeScale));
        }

        private static BNDevice ToBNDevice(SimulatedDevice device)
        {
            return new BNDevice { Name = device.Name ?? string.Empty, Address = device.Address, Temperature = device.Temperature, Battery = device.Battery };
        }

        /// <summary>
        /// One scan window: every device in range is heard once, then ScanComplete.
        /// </summary>
        public Task<bool> BeginScanningForDevices()
        {
            if (!BluetoothOn)
            {
                ScanFailed(this, new GenericEventArgs<string>("Bluetooth is off"));
                return Task.FromResult(false);
            }
            var scan = new CancellationTokenSource();
            CancellationTokenSource old;
            int window;
            lock (m_lock)
            {
                old = m_scan;
                m_scan = scan;
                window = ++m_window;
            }
            old?.Cancel();
            Task.Run(async () =>
            {
                try
                {
                    int step = Ms(DiscoveryTimeoutMSecs) / (m_devices.Count + 1);
                    foreach (var device in m_devices.ToList())
                    {
                        await Task.Delay(step, scan.Token);
                        if (device.MissEvery < 2 || window % device.MissEvery != 0)
                            Raise(() => DeviceDiscovered(this, new DeviceDiscoveredEventArgs { Device = ToBNDevice(device), Rssi = -60 }));
                    }
                    await Task.Delay(step, scan.Token);
                    lock (m_lock)
                    {
                        if (m_scan == scan)
                            m_scan = null;
                    }
                    Raise(() => ScanComplete(this, EventArgs.Empty));
                }
                catch (OperationCanceledException)
                {
                }
            });
            return Task.FromResult(true);
        }

        public void StopScanningForDevices()
        {
            CancellationTokenSource scan;
            lock (m_lock)
            {
                scan = m_scan;
                m_scan = null;
            }
            scan?.Cancel();
        }

        public void ConnectToDevice(BNDevice device, bool needPairing)
        {
            Task.Run(async () =>
            {
                await Task.Delay(Ms(200));
                var inRange = m_devices.FirstOrDefault(d => d.Address == device.Address);
                // A device out of range never answers; the caller's time-out ends the attempt.
                if (inRange == null && BluetoothOn)
                    return;
                var target = BluetoothOn && inRange.Kind != EDeviceKind.TempProbe && inRange.Kind != EDeviceKind.Other ? inRange : null;
                m_connectedDevice = device;
                m_connected = target;
                Raise(() => DeviceConnected(this, new DeviceConnectedEventArgs(device, target != null)));
            });
        }

        public void Disconnect()
        {
            m_notify?.Cancel();
            m_notify = null;
            m_connected = null;
        }

        public EBleDevClass GetConnectedDeviceClass()
        {
            switch (m_connected?.Kind)
            {
            case EDeviceKind.SmartProbe: return EBleDevClass.FtSmartProbe;
            case EDeviceKind.TAProbe: return EBleDevClass.TAProbe;
            case EDeviceKind.HBSensor: return EBleDevClass.BnSensor;
            default: return EBleDevClass.None;
            }
        }

        public Task<byte[]> ReadCharacteristic(Guid characteristic)
        {
            byte[] value = m_connected != null && characteristic == BleDevice.BatteryLevelCharacteristic ? new[] { (byte)m_connected.Battery } : null;
            return Task.FromResult(value);
        }

        /// <summary>
        /// Starts the connected probe's notifications, each the device's current reading in the
        /// layout of its class.
        /// </summary>
        internal bool StartNotifications(EDeviceKind kind)
        {
            SimulatedDevice device = m_connected;
            if (device == null || device.Kind != kind)
                return false;
            var notify = new CancellationTokenSource();
            m_notify?.Cancel();
            m_notify = notify;
            Task.Run(async () =>
            {
                try
                {
                    while (!notify.IsCancellationRequested)
                    {
                        await Task.Delay(Ms(500), notify.Token);
                        var bytes = new byte[kind == EDeviceKind.SmartProbe ? 4 : 2];
                        BleDevice.WriteTemperature(device.Temperature, bytes, 0);
                        if (kind == EDeviceKind.SmartProbe)
                        {
                            bytes[2] = (byte)device.Battery;
                            bytes[3] = (byte)device.ButtonState;
                        }
                        Respond(bytes);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
            return true;
        }

        internal void Respond(byte[] bytes)
        {
            Raise(() => BTResponse(this, new BTResponseEventArgs(bytes)));
        }

        /// <summary>
        /// Raises an event from the stack's thread; what the app's handlers throw goes to the UI
        /// thread, where it surfaces as an unhandled exception would.
        /// </summary>
        private static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(ex));
            }
        }

        /// <summary>
        /// A command written to the connected device.
        /// </summary>
        internal bool Command(EDeviceKind kind, byte[] command)
        {
            SimulatedDevice device = m_connected;
            if (device == null || device.Kind != kind)
                return false;
            device.Commands.Add(command);
            if (kind == EDeviceKind.TAProbe && command[0] == BleDevTAProbe.CmdSignalState)
                device.Light = command[1];
            if (kind == EDeviceKind.HBSensor)
                Task.Run(async () => { await Task.Delay(Ms(20)); Respond(SensorAnswer(device, command)); });
            return true;
        }

        /// <summary>
        /// The HB sensor's answers: tag id (3), version (9), download init with the size or
        /// status 5 for no data (30, 31), 20-byte data chunks (34), acknowledge (35), erase (36).
        /// </summary>
        private static byte[] SensorAnswer(SimulatedDevice device, byte[] command)
        {
            var payload = new List<byte>();
            byte status = 0;
            switch (command[1])
            {
            case 3:
                for (int i = 5; i >= 0; i--)
                    payload.Add((byte)(device.Address >> (8 * i)));
                break;
            case 9:
                payload.AddRange(new[] { (byte)device.VersionMajor, (byte)device.VersionMinor, (byte)device.VersionBuild, (byte)(device.VersionBuild >> 8) });
                break;
            case 30:
            case 31:
                device.ReadPosition = 0;
                if (device.Recording.Length == 0)
                    status = 5;
                else
                    payload.AddRange(BitConverter.GetBytes((uint)device.Recording.Length));
                break;
            case 34:
                var chunk = new byte[20];
                Array.Copy(device.Recording, device.ReadPosition, chunk, 0, Math.Max(0, Math.Min(20, device.Recording.Length - device.ReadPosition)));
                device.ReadPosition += 20;
                return chunk;
            case 36:
                device.Recording = new byte[0];
                break;
            }
            var answer = new List<byte> { command[0], command[1], status };
            answer.AddRange(payload);
            return answer.ToArray();
        }

        private class SmartProbeChannel : BleDevFtSmartProbe
        {
            private readonly SimulatedCentral m_central;
            public SmartProbeChannel(SimulatedCentral central) { m_central = central; }
            public override bool Subscribe() { return m_central.StartNotifications(EDeviceKind.SmartProbe); }
            protected override bool Write(byte[] command) { return m_central.Command(EDeviceKind.SmartProbe, command); }
        }

        private class TAProbeChannel : BleDevTAProbe
        {
            private readonly SimulatedCentral m_central;
            public TAProbeChannel(SimulatedCentral central) { m_central = central; }
            public override bool Subscribe() { return m_central.StartNotifications(EDeviceKind.TAProbe); }
            protected override bool Write(byte[] command) { return m_central.Command(EDeviceKind.TAProbe, command); }
        }

        private class SensorChannel : BleDevBnSensor
        {
            private readonly SimulatedCentral m_central;
            public SensorChannel(SimulatedCentral central) { m_central = central; }
            public override bool Subscribe() { return m_central.ConnectedSimulatedDevice?.Kind == EDeviceKind.HBSensor; }
            protected override bool Write(byte[] command) { return m_central.Command(EDeviceKind.HBSensor, command); }
        }
    }

    /// <summary>
    /// The phone advertising as a peripheral: it keeps every advertisement and how long it ran.
    /// </summary>
    public class SimulatedPeripheral : IBTPeripheralInterface
    {
        private Advertisement m_current;

        public bool BluetoothOn { get; set; } = true;
        public List<Advertisement> Advertisements { get; } = new List<Advertisement>();

        internal void Load(BleData data)
        {
            StopAdvertising();
            BluetoothOn = data.BluetoothOn;
            lock (Advertisements)
                Advertisements.Clear();
        }

        public bool IsBluetoothPoweredOn()
        {
            return BluetoothOn;
        }

        public bool StartAdvertising(string payload, out string error)
        {
            StopAdvertising();
            error = BluetoothOn ? null : "Bluetooth is off";
            if (!BluetoothOn)
                return false;
            m_current = new Advertisement { Payload = payload, Started = DateTime.UtcNow };
            lock (Advertisements)
                Advertisements.Add(m_current);
            return true;
        }

        public void StopAdvertising()
        {
            if (m_current != null)
                m_current.Duration = DateTime.UtcNow - m_current.Started;
            m_current = null;
        }
    }
}

using System;
using EldeLio.Utils;

namespace BelneZa
{
    /// <summary>
    /// Byte layouts of the connectable devices, all in this file. Multi-byte values are little
    /// endian; temperatures are signed 16-bit tenths of a °C.
    /// - Smart probe (FtSmartProbe) notification: [0-1] temperature, [2] battery %, [3] button
    ///   state (0 released, above 0 pressed).
    /// - TA probe notification: [0-1] temperature. Its battery is the standard battery level
    ///   characteristic (one byte, %). Commands written to it: keep alive [0x01]; signal state
    ///   [0x02, light] with light 0 off, 1 pass, 2 too cold, 3 too hot.
    /// - IR temperature gun notification: [0-1] temperature.
    /// - HB sensor command channel: a command is [target, command, data…]; its response is
    ///   [target, command, status, payload…], except a data chunk (command 34), which is answered
    ///   with 20 bytes of recorded data.
    /// The platform subclasses them to carry the bytes.
    /// </summary>
    public abstract class BleDevice
    {
        /// <summary>
        /// The standard battery level characteristic.
        /// </summary>
        public static readonly Guid BatteryLevelCharacteristic = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Turns on the notifications of the device's response characteristic.
        /// </summary>
        public abstract bool Subscribe();

        /// <summary>
        /// Writes a command to the device's command characteristic.
        /// </summary>
        protected abstract bool Write(byte[] command);

        public static float ReadTemperature(byte[] bytes, int offset)
        {
            return (short)BinUtils.PayloadBytesToUInt16(bytes, offset) / 10f;
        }

        public static void WriteTemperature(float celsius, byte[] bytes, int offset)
        {
            BinUtils.UInt16ToPayloadBytes((ushort)(short)Math.Round(celsius * 10), bytes, offset);
        }
    }

    public abstract class BleDevFtSmartProbe : BleDevice
    {
        public const string NamePrefix = "FTSP";

        public class TempDataResponse
        {
            public bool Success;
            public float Temperature;
            public int Battery;
            public int ButtonState;
        }

        public static TempDataResponse ParseTempDataResponse(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 4)
                return new TempDataResponse();
            return new TempDataResponse { Success = true, Temperature = ReadTemperature(bytes, 0), Battery = bytes[2], ButtonState = bytes[3] };
        }
    }

    public abstract class BleDevTAProbe : BleDevice
    {
        public const string NamePrefix = "TAP";
        public const byte CmdKeepAlive = 0x01;
        public const byte CmdSignalState = 0x02;

        public class TempDataResponse
        {
            public bool Success;
            public float Temperature;
        }

        public Guid ChrBattery
        {
            get { return BatteryLevelCharacteristic; }
        }

        public static TempDataResponse ParseTempDataResponse(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 2)
                return new TempDataResponse();
            return new TempDataResponse { Success = true, Temperature = ReadTemperature(bytes, 0) };
        }

        public void KeepAlive()
        {
            Write(new[] { CmdKeepAlive });
        }

        /// <summary>
        /// Lights the probe's pass/fail indicator; (false, NA) switches it off.
        /// </summary>
        public void SignalState(bool active, TemperatureUtils.EThermalState state)
        {
            byte light = 0;
            if (active)
                light = state == TemperatureUtils.EThermalState.OK ? (byte)1 : state == TemperatureUtils.EThermalState.TooCold ? (byte)2 : state == TemperatureUtils.EThermalState.TooHot ? (byte)3 : (byte)0;
            Write(new[] { CmdSignalState, light });
        }
    }

    public abstract class BleDevMsIrTempGun : BleDevice
    {
        public class TempDataResponse
        {
            public bool Success;
            public float Temperature;
        }

        public static TempDataResponse ParseTempDataResponse(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 2)
                return new TempDataResponse();
            return new TempDataResponse { Success = true, Temperature = ReadTemperature(bytes, 0) };
        }
    }

    public abstract class BleDevBnSensor : BleDevice
    {
        public bool SendComplexCommand(int target, int command)
        {
            return Write(new[] { (byte)target, (byte)command });
        }

        public bool SendComplexCommandByteBuffer(int target, int command, byte[] data)
        {
            var frame = new byte[2 + (data?.Length ?? 0)];
            frame[0] = (byte)target;
            frame[1] = (byte)command;
            data?.CopyTo(frame, 2);
            return Write(frame);
        }
    }
}

/*
 * Event argument types for sensor discovery and connection: a discovered device with its signal
 * strength and scan record, and a connection result that pairs the device with whether connecting
 * succeeded.
 */
using System;
using Xamarin.Forms;
using EldeLio.HbUtils;
using EldeLio.Utils;
using Acr.UserDialogs;
using EldeLio.AppUtils;
using EldeLio.Events;

namespace BelneZa
{
    public class DeviceDiscoveredEventArgs : EventArgs
    {
        public BNDevice Device;
        public int Rssi;
        public byte[] ScanRecord;
    }

    public class DeviceConnectedEventArgs : EventArgs
    {
        public BNDevice ConnectedDevice;
        public bool Success;

        public DeviceConnectedEventArgs(BNDevice connectedDevice, bool success)
        {
            ConnectedDevice = connectedDevice;
            Success = success;
        }

    }
}

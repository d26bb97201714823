/*
 * Describes where and when alert notifications for an account container are sent. It holds contact
 * strings, on and off flags, alert types, a delay, a unit list and a send window. The Destination,
 * DestinationSms, DestinationCall and DestinationDescription setters pass values through
 * StrUtils.Left with lengths of 500, 20, 20 and 100. LoadDefaultAlerts builds the alert type array
 * from every value of Alert.EAlertTypes.
 */
using EldeLio.Models.RptObjects;
using EldeLio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio.Models.AdminObjects
{
    public class NotificationDestination
    {
        /// <summary>
        /// Flag values combine by bitwise OR, so email plus call is 1 | 4 = 5, a value the byte
        /// DestinationType can hold.
        /// </summary>
        [Flags]
        public enum DestinationTypes : byte
        {
            undefined = 0
            , email = 1
            , sms = 2
            , call = 4
        }

        /// <summary>
        /// The unit list starts empty, so callers can add units without checking for null.
        /// </summary>
        public NotificationDestination()
        {
            NotificationDestinationUnits = new List<NotificationDestinationUnit>();
        }

        public long PKey { get; set; }
        public long adminContainersPkey { get; set; }
        public byte DestinationType { get; set; }
        private string _destination { get; set; }
        public string Destination
        {
            get => _destination;
            set => _destination = StrUtils.Left(value, 500);
        }
        private string _destinationSms { get; set; }
        public string DestinationSms
        {
            get => _destinationSms;
            set => _destinationSms = StrUtils.Left(value, 20);
        }
        private string _destinationCall { get; set; }
        public string DestinationCall
        {
            get => _destinationCall;
            set => _destinationCall = StrUtils.Left(value, 20);
        }

        private string _destinationDescription { get; set; }
        public string DestinationDescription
        {
            get => _destinationDescription;
            set => _destinationDescription = StrUtils.Left(value, 100);
        }
        public bool Enabled { get; set; }
        public bool NotifyPeriodically { get; set; }
        public short PeriodicDuration { get; set; }
        public long UserPkey { get; set; }
        public byte[] NotifyAlertTypes { get; set; }
        public short DelayMins { get; set; }
        public bool NotifyAllUnits { get; set; }
        public List<NotificationDestinationUnit> NotificationDestinationUnits { get; set; }
        public bool SendAtAnyTime { get; set; }
        public TimeSpan SendFrom { get; set; }
        public TimeSpan SendTo { get; set; }

        /// <summary>
        /// Sizes the array by the number of enum values and stores each value at the index equal to
        /// its own byte value. With values 0, 1 and 2, the result is {0, 1, 2}. The indexes come
        /// from the values themselves, not from their positions in the list.
        /// </summary>
        public static byte[] LoadDefaultAlerts()
        {
            List<Alert.EAlertTypes> alerts = Enum.GetValues(typeof(Alert.EAlertTypes)).Cast<Alert.EAlertTypes>().ToList();

            byte[] defaultAlerts = new byte[alerts.Count];
            foreach (Alert.EAlertTypes at in alerts)
            {
                defaultAlerts[(byte)at] = (byte)at;
            }
            return defaultAlerts;
        }

    }
}

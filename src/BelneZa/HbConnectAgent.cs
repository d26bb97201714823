using System;
using System.Threading;
using EldeLio.Events;
using EldeLio.Utils;

namespace BelneZa
{
	/// <summary>
	/// Handles pairing, connecting and possibly retrying the (re)connect operation.
	/// </summary>
	public class HbConnectAgent
	{
		public event EventHandler<FeedbackEventArgs> Feedback = (a, b) => {};
		public event EventHandler<ConnectEventArgs> Completed = (a, b) => {};

		private readonly IBTCentralInterface m_ble;
		private readonly MWatchdog m_watchdog;

		public HbConnectAgent (IBTCentralInterface ble)
		{
			m_ble = ble;
			m_watchdog = new MWatchdog ();
			// A timeout counts as a failure and reports no device.
			m_watchdog.TimeoutDetected += (a, b) => 
			{
				ShowFeedback ("ConnectAgent watchdog timeout!");
				SignalProcessFinished (false, null);
			};
		}

		~HbConnectAgent ()
		{
			if (m_ble != null)
				m_ble.DeviceConnected -= HandleDeviceConnected;
		}

		/// <summary>
		/// Connect callback.
		/// </summary>
		public class ConnectEventArgs : EventArgs
		{
			public bool Success;
			public BNDevice Device;

			public ConnectEventArgs(bool success, BNDevice device)
			{
				Success = success;
				Device = device;
			}
		}

		/// <summary>
		/// Start connect process.
		/// </summary>
		/// <param name="device">device</param>
		/// <param name="timeoutSecs">operation timeout</param>
		/// <param name="needPairing">pre-pairing requirement</param>
		public void Connect(BNDevice device, int timeoutSecs = 10, bool needPairing = false)
		{
			// Fails at once, before any subscription or watchdog. Completed is raised on the
			// caller's thread before Connect returns.
			if (device == null || m_ble == null)
			{
				ShowFeedback ("Invalid parameters, aborting");
				SignalProcessFinished (false, null);
				return;
			}

			// Drops any current connection first. The 50 ms sleep blocks the calling thread.
			m_ble.Disconnect ();

			Thread.Sleep (50);
			// Subscribes before connecting, so a fast DeviceConnected is not missed. Each call
			// adds one subscription.
			m_ble.DeviceConnected += HandleDeviceConnected;

			// Seconds are converted to milliseconds here: the default of 10 becomes 10000.
			m_watchdog?.StartWatchdog(timeoutSecs * 1000);

			m_ble.ConnectToDevice (device, needPairing);
		}

		/// <summary>
		/// Device connected callback.
		/// </summary>
		/// <param name="sender">el. sender</param>
		/// <param name="e">args</param>
		private void HandleDeviceConnected(object sender, DeviceConnectedEventArgs e)
		{
			// Also forwards failed connects, with e.Success false.
			SignalProcessFinished (e.Success, e.ConnectedDevice);
		}

		private void ShowFeedback(string text)
		{
			Feedback (this, new FeedbackEventArgs (FeedbackEventType.Dbg, text));
		}

		/// <summary>
		/// All done.
		/// </summary>
		/// <param name="success">success</param>
		/// <param name="device">added device</param>
		private void SignalProcessFinished(bool success, BNDevice device)
		{
			// Unsubscribes and disarms before raising Completed, so a later DeviceConnected is no
			// longer handled by this agent.
			if (m_ble != null)
				m_ble.DeviceConnected -= HandleDeviceConnected;
			m_watchdog?.Disarm ();
			Completed (this, new ConnectEventArgs (success, device));
		}
	}
}

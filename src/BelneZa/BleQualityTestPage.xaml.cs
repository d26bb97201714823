/*
 * Runs a Bluetooth reception test. It scans repeatedly, counts how often a device whose name
 * starts with "bnp" is heard in each scan, and rates the result. OnAppearing subscribes the
 * scanner events and starts the first scan. Each ScanComplete closes one cycle in TestState and
 * then either starts the next scan or shows the final rating once the test cycles are used up.
 * While scanning, the discovery handler keeps the active probe's temperature and battery current
 * and collects probe addresses for the Probe button. TriggerFinishedEvent stops scanning, leaves
 * the page and reports the last reading through Complete.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using EldeLio.Utils;
using EldeLio.Models.RptObjects;
using EldeLio.TempProbe;
using EldeLio.Events;
using System.Text;

namespace BelneZa
{
	public partial class BleQualityTestPage : ContentPage
	{
		/// <summary>
		/// Starts with an empty handler, so Complete can be raised without a null check.
		/// </summary>
		public event EventHandler<TempProbeResultEventArgs> Complete = ( a, b ) => { };

		private readonly IBTCentralInterface m_ble = BTFactory.GetBtCentralInterface();

		private float m_temperature;
		private SPSampleTemperature.ESampleSourceType m_sampleSourceType = SPSampleTemperature.ESampleSourceType.ProbeBLE;
		/// <summary>
		/// Zero means no probe is selected; the discovery handler then adopts the first "bnp"
		/// device it hears.
		/// </summary>
		private long m_activeProbe;
		private readonly List<long> m_discoveredProbes = new List<long>();
		private int m_activeProbeBattery = 0;
		private readonly TempProbeParameters m_parameters;
		/// <summary>
		/// Gates the scan loop: once it is false, a scan that completes later does not start
		/// another one.
		/// </summary>
		private bool m_canScan = false;
		private readonly TestState m_testState = new TestState();
		/// <summary>
		/// Stays Cancelled unless AcceptButtonClicked sets it, so Cancel and a plain Ok on the
		/// result dialog both report Cancelled.
		/// </summary>
		private TempProbeResultEventArgs.EProbeResult m_accepted = TempProbeResultEventArgs.EProbeResult.Cancelled;

		public BleQualityTestPage( TempProbeParameters parameters )
		{
			InitializeComponent();
			// A null argument falls back to default parameters, so the rest of the page can read
			// m_parameters without null checks.
			m_parameters = parameters ?? new TempProbeParameters();
			m_testState.Clear();

			ProductNameLabel.Text = Xlt.M( "BLETEST_TITLE", "Bluetooth quality" );

            TemperatureLabel.TextColor = m_parameters.ColorTempOk;

            // Force init of the reading, Not to see "0.0" before.
            m_temperature = -999f;
			m_sampleSourceType = SPSampleTemperature.ESampleSourceType.ProbeBLE;
			m_discoveredProbes.Clear();
            // The last used probe is preselected, so its readings are taken from the first scan
            // and the discovery handler does not replace it.
            m_activeProbe = m_parameters.LastUsedProbe;

			CancelButton.Clicked += ( s, e ) => TriggerFinishedEvent();
			ToggleUnitOption.Clicked += ToggleTempUnitsOptionClicked;
			ProbeButton.Clicked += SelectNextProbeClicked;
			TestStatusLabel.Text = Xlt.M( "BLETEST_WAITING", "Waiting for probe" ) + "...";
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			TranslateUi();
			if ( null != m_ble )
			{
				// Every scan ends after this timeout and raises ScanComplete, which drives the
				// next test cycle.
				m_ble.DiscoveryTimeoutMSecs = 1100;
				m_ble.Feedback += BleFeedbackHandler;
				m_ble.DeviceDiscovered += BleDeviceDiscoveredHandler;
				m_ble.ScanComplete += BleScanCompleteHandler;
				m_ble.ScanFailed += BleScanFailed;

				ShowSettings();
				ShowTemperatureInfo();
                UpdateProbeInfo();
                UpdateProbeButtonLabel();
                // Must be true before the first scan, or BleScanCompleteHandler would stop the
                // loop after one cycle.
                m_canScan = true;
				m_testState.CycleStarting();
				_ = m_ble.BeginScanningForDevices();
			}
			else
			{
				const string strErrNoBt = "ERROR - Bluetooth not accessible";
				ShowStatus( strErrNoBt );
				ShowTestStatus( strErrNoBt );
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if ( null != m_ble )
			{
				// Only the handlers are detached here; the scan loop is stopped in
				// TriggerFinishedEvent.
				m_ble.Feedback -= BleFeedbackHandler;
				m_ble.DeviceDiscovered -= BleDeviceDiscoveredHandler;
				m_ble.ScanComplete -= BleScanCompleteHandler;
				m_ble.ScanFailed -= BleScanFailed;
			}
		}

		private void TranslateUi()
		{
			Title = Xlt.M( "PROBE_TITLE", "Temperature" );
			CancelButton.Text = Xlt.M( "WORD_CANCEL", "Cancel" );
			StatusLabel.Text = Xlt.M( "WORD_READY", "Ready" );	// Own custom.
			ProbeButton.Text = Xlt.M( "PROBE_SELPROBE", "Probe" );	// Small custom.
			UIUtils.Buttonize( ProbeButton, 2, 2 );
			UIUtils.Buttonize( CancelButton, 2, 2 );
		}

		private void ToggleTempUnitsOptionClicked( object sender, EventArgs e )
		{
			m_parameters.ViewCelsius = !m_parameters.ViewCelsius;
			ShowSettings();
			ShowTemperatureInfo();
		}

		/// <summary>
		/// Cycles the active probe through the discovered list. With [A,B,C] and B active, index 1
		/// becomes 2 and C is selected; with C active it wraps to A. If the active probe is not in
		/// the list, the position stays 0 and index 1 is picked. With one entry, 0 wraps back to 0
		/// and selects it. An empty list does nothing.
		/// </summary>
		private void SelectNextProbeClicked( object sender, EventArgs e )
		{
			int iCurrentPos = -1;
			if ( m_discoveredProbes.Count > 1 )
			{
				// Scan the list
				iCurrentPos = 0;
				for ( int i = 0; i < m_discoveredProbes.Count; i++ )
				{
					if ( m_discoveredProbes[ i ] == m_activeProbe )
					{
						iCurrentPos = i;
						break;
					}
				}
			}
			else if ( 1 == m_discoveredProbes.Count )
			{
				// Auto select the single one!
				iCurrentPos = 0;
			}

			if ( iCurrentPos >= 0 )
			{
				// select next, wrap around at end of list
				iCurrentPos++;
				if ( iCurrentPos >= m_discoveredProbes.Count ) iCurrentPos = 0;
				ActivateProbe( m_discoveredProbes[ iCurrentPos ] );
			}
		}

		/// <summary>
		/// Clears battery and temperature so the previous probe's values are not shown until the
		/// new probe is heard.
		/// </summary>
		private void ActivateProbe( long address )
		{
			m_activeProbe = address;
			m_activeProbeBattery = 0;
			m_temperature = -999f;
			ShowTemperatureInfo();
			UpdateProbeInfo();
		}

		private void TriggerFinishedEvent()
		{
			// Cleared first so that a ScanComplete arriving after this point does not restart
			// scanning.
			m_canScan = false;
			if ( null != m_ble ) m_ble.StopScanningForDevices();
			Navigation.PopAsync();
			Complete( this, new TempProbeResultEventArgs( m_accepted,
					m_temperature, m_sampleSourceType, m_activeProbe, m_activeProbeBattery,
					m_parameters.ViewCelsius ) );
		}

		private void BleFeedbackHandler( object sender, FeedbackEventArgs e )
		{
			ShowStatus( e.Message );
		}

		private void BleDeviceDiscoveredHandler( object sender, DeviceDiscoveredEventArgs e )
		{
			// The case-insensitive name prefix is the only test that decides whether a device
			// counts as a probe.
			if ( e.Device.Name.StartsWith( "bnp", StringComparison.InvariantCultureIgnoreCase ) )
			{
				// Counts toward the current cycle; the first such sighting also starts the test
				// window in TestState.
				m_testState.DeviceFound( true );
				if ( 0 == m_activeProbe )
				{
					ActivateProbe( e.Device.Address );
				}
				if ( m_activeProbe == e.Device.Address )
				{
					// Refresh values because the user selected this as the current one!
					m_temperature = (float)NumUtils.RoundDouble( e.Device.Temperature, 1 );
					m_sampleSourceType = SPSampleTemperature.ESampleSourceType.ProbeBLE;
					m_activeProbeBattery = e.Device.Battery;
					ShowTemperatureInfo();
					UpdateProbeInfo();
				}
				// Each address is added once, and the Probe button label shows how many are known.
				if ( !m_discoveredProbes.Contains( e.Device.Address ) )
				{
					m_discoveredProbes.Add( e.Device.Address );
					UpdateProbeButtonLabel();
					UpdateProbeInfo();
				}
			}
			else
			{
				// Pick the non BNP one, not much help
				m_testState.DeviceFound( false );
				ShowStatus( e.Device.Name );
				return;
			}
		}

		private void AcceptButtonClicked( object sender, EventArgs e )
		{
			m_accepted = TempProbeResultEventArgs.EProbeResult.Accepted;
			TriggerFinishedEvent();
		}

		private void BleScanCompleteHandler( object sender, EventArgs e )
		{
			// The cycle is counted even when m_canScan is false; only the follow-up scan and the
			// status display depend on it.
			m_testState.CycleEnded();
			if ( m_canScan )
			{
				ShowTestStatus( m_testState.GetStatusText() );
				// After the first probe sighting, this runs MaxTestCycles more scans before the
				// rating is shown.
				if ( m_testState.GetRemainingTestCycles() > 0 )
				{
					m_testState.CycleStarting();
					_ = m_ble.BeginScanningForDevices();
				}
				else
				{
					ShowFinalTestResult();
				}
			}
		}

		private void BleScanFailed( object sender, GenericEventArgs<string> e )
		{
			ShowStatus( e.EventData );
		}

		private void ShowSettings()
		{
			Device.BeginInvokeOnMainThread( () =>
			{
				ToggleUnitOption.Text = TemperatureUtils.GetUnitsLabel( m_parameters.ViewCelsius );
			} );
		}

		private void ShowTemperatureInfo()
		{
			Device.BeginInvokeOnMainThread( () =>
			{
				if ( !TemperatureUtils.IsTempValid( m_temperature ) )
				{
					// A reading that IsTempValid rejects shows "--" with the units label instead
					// of a number.
					TemperatureLabel.Text = "-- " + TemperatureUtils.GetUnitsLabel( m_parameters.ViewCelsius );
				}
				else
				{
					TemperatureLabel.Text = CommonXltTexts.GetTemperatureLabel( m_temperature, m_parameters.ViewCelsius );
				}
			} );
		}

		private void UpdateProbeInfo()
		{
			Device.BeginInvokeOnMainThread( () =>
			{
				if ( 0 == m_activeProbe )
				{
					if ( m_parameters.DemoMode )
					{
						ProbeInfoLabel.Text = Xlt.M( "PROBE_DEMO_TAP", "Demo, tap temperature" );
					}
					else
					{
						ProbeInfoLabel.Text = "--";
					}
				}
				else
				{
					ProbeInfoLabel.Text = AddressUtils.LongToHex( m_activeProbe, AddressUtils.HexAddressSyntax.Smart );
					// A battery level of 0 is hidden, and ActivateProbe resets it to 0 until the
					// probe reports a level; values above 100 are clamped.
					if ( m_parameters.ShowBattery && m_activeProbeBattery > 0 )
					{
						int iBat = m_activeProbeBattery;
						if ( iBat > 100 ) iBat = 100; // Just in case
						ProbeInfoLabel.Text += " (" + Xlt.M( "WORD_BATTERY", "battery" )
								+ ": " + iBat + "%)";
					}
				}
			} );
		}

		private void UpdateProbeButtonLabel()
		{
			Device.BeginInvokeOnMainThread( () =>
			{
				if ( m_discoveredProbes.Count <= 0 )
				{
					ProbeButton.Text = Xlt.M( "PROBE_SELPROBE", "Probe" );
				}
				else
				{
					ProbeButton.Text = String.Format( Xlt.M("PROBE_WITH_COUNT", "Probe ({0})"), m_discoveredProbes.Count );
					// Enabled only here, once at least one probe is known; nothing disables it
					// again.
					ProbeButton.IsEnabled = true;
				}
				UIUtils.Buttonize( ProbeButton, 2, 2 );
			} );
		}

		private void ShowStatus( string text )
		{
			Device.BeginInvokeOnMainThread( () =>
			{
				// Prefixes each message with the number of scans finished since the last Clear.
				StatusLabel.Text = "[" + m_testState.TotalCycles + "] " + text;
			} );
		}

		// Small db for test
		private class TestState
		{
			/// <summary>
			/// Number of scans counted after the first probe sighting before the test ends.
			/// </summary>
			public const int MaxTestCycles = 25;
			private bool m_probeFound = false;
			private int m_countProbes = 0;
			private int m_countNonProbes = 0;

			/// <summary>
			/// // How many scan ended since OnAppear in the current loop
			/// </summary>
			public int TotalCycles { get; private set; }
			/// <summary>
			/// How many scan ended since the first probe discovered.
			/// </summary>
			public int TestCycles { get; private set; }
			/// <summary>
			/// How many test scans ended without the probe being seen
			/// </summary>
			public int MissedCycles { get; private set; }

			public void Clear()
			{
				TotalCycles = 0;
				TestCycles = 0;
				m_probeFound = false;
				m_countProbes = 0;
				m_countNonProbes = 0;
				MissedCycles = 0;
			}

			/// <summary>
			/// Resets the per-scan counts; it must be called before each scan, or sightings from
			/// earlier scans would hide a missed cycle.
			/// </summary>
			public void CycleStarting()
			{
				m_countProbes = 0;
				m_countNonProbes = 0;
			}

			/// <summary>
			/// A cycle counts toward the test only after a probe has been seen, and it is a miss
			/// when no probe was reported during it.
			/// </summary>
			public void CycleEnded()
			{
				++TotalCycles;
				if ( m_probeFound )
				{
					++TestCycles;
					if ( 0 == m_countProbes )
					{
						++MissedCycles;
					}
				}
			}

			public void DeviceFound( bool isProbe )
			{
				if ( isProbe )
				{
					if ( !m_probeFound )
					{
						// The test window restarts at the first probe sighting, so the scans spent
						// waiting for a probe are not scored.
						TestCycles = 0;
						m_probeFound = true;
					}
					++m_countProbes;
				}
				else
				{
					++m_countNonProbes;
				}
			}

			public int GetRemainingTestCycles()
			{
				// Clamped at zero because TestCycles can reach the maximum while the page keeps
				// scanning.
				int remain = MaxTestCycles - TestCycles;
				if ( remain < 0 ) remain = 0;
				return remain;
			}

			public float GetQualityPercent()
			{
				// Returns zero when there are no test cycles, which avoids a division by zero.
				if ( 0 == TestCycles ) return 0.0f;

				// Example: 25 cycles with 3 misses gives 22 * 100 / 25 = 88.0, which ranks GOOD
				// because it is below 89.
				float fPercent = (float)( TestCycles - MissedCycles ) * 100.0f / TestCycles;
				fPercent = NumUtils.RoundFloat( fPercent, 1 );

				return fPercent;
			}

			public string GetStatusText()
			{
				StringBuilder sb = new StringBuilder();
				// Shows the remaining test cycles once a probe has been seen; until then it shows
				// the total scans waited.
				if ( m_probeFound )
				{
					sb.Append( Xlt.M( "BLETEST_PROGRESS", "Test in progress, remaining:" ) ).Append( " " ).Append( GetRemainingTestCycles() );
				}
				else
				{
					sb.Append( Xlt.M( "BLETEST_WAITING", "Waiting for probe" ) ).Append( " [" ).Append( TotalCycles ).Append( "]" );
				}
				return sb.ToString();
			}
		}

		private async void ShowFinalTestResult()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( Xlt.M( "BLETEST_TOT_CYCLES", "Total cycles" ) ).Append( ": " ).Append( m_testState.TestCycles );
			sb.Append( "\n" ).Append( Xlt.M( "BLETEST_TOT_MISSES", "Probe missed" ) ).Append( ": " ).Append( m_testState.MissedCycles );
			float quality = m_testState.GetQualityPercent();
			sb.Append( "\n\n" ).Append( Xlt.M( "BLETEST_QUALITY", "Quality" ) ).Append( ": " );
			// The ranks are checked from the highest threshold down, so the first match wins.
			if ( quality >= 89.0f )
			{
				sb.Append( Xlt.M( "BLETEST_RANK_A", "EXCELLENT" ) );
			}
			else if ( quality >= 50.0f )
			{
				sb.Append( Xlt.M( "BLETEST_RANK_B", "GOOD" ) );
			}
			else if ( quality >= 25.0f )
			{
				sb.Append( Xlt.M( "BLETEST_RANK_C", "SATISFACTORY" ) );
			}
			else
			{
				sb.Append( Xlt.M( "BLETEST_RANK_D", "POOR" ) );
			}
			sb.Append( "  (" ).Append( quality ).Append( "%)" );

			// DisplayAlert returns true for "Test again". Clear also resets the probe-found flag,
			// so the new test again waits for a first sighting, while m_canScan stays true so the
			// loop continues.
			if ( await DisplayAlert( Xlt.M( "BLETEST_TITLE", "Bluetooth quality" ), sb.ToString(), "Test again", Xlt.M( "WORD_OK", "Ok" ) ) )
			{
				m_testState.Clear();
				m_testState.CycleStarting();
				_ = m_ble.BeginScanningForDevices();
			}
			else
			{
				// Choosing Ok leaves the page and reports the result as Cancelled unless it was
				// accepted earlier.
				TriggerFinishedEvent();
			}
		}

		private void ShowTestStatus( string text )
		{
			Device.BeginInvokeOnMainThread( () =>
			{
				TestStatusLabel.Text = text;
			} );
		}
	}
}

/*
 * Runs the probe pages and the location prompt on a phone with no Bluetooth and checks that each
 * one ends in a shown message rather than an exception. Both classes join the NoBluetooth
 * collection, so xUnit never runs them in parallel with each other.
 */
using BelneZa;
using EldeLio.TempProbe;
using Xamarin.Forms;
using Xunit;

namespace Tests.BelneZa
{
    /// <summary>
    /// Gives the collection name that both test classes below join.
    /// </summary>
    [CollectionDefinition("NoBluetooth")]
    public class NoBluetoothCollection
    {
    }

    /// <summary>
    /// A phone whose platform has no Bluetooth: these run before any test sets up the simulated
    /// stack.
    /// </summary>
    [Collection("NoBluetooth")]
    public class NoBluetoothTests
    {
        [Fact]
        public void ProbePagesReportMissingBluetoothInsteadOfThrowing()
        {
            var root = Ui.Open(new ContentPage { Title = "Log" });
            Assert.Null(BTFactory.GetBtCentralInterface());
            TempProbeResultEventArgs result = null;
            // AllowManualInput adds the pencil button, and the 65 typed into its prompt comes back
            // as the result's temperature.
            var probe = new TempProbeBnPage(new TempProbeParameters { ProductName = "Soup", AllowManualInput = true });
            probe.Complete += (s, e) => result = e;
            Ui.Screen.Invoke(() => root.Navigation.PushAsync(probe));
            Ui.WaitFor("Bluetooth is not available");
            Ui.Tap("btn_pencil_128.png");
            Ui.Do("65");
            Ui.WaitFor("==== Log ====");
            Assert.Equal(65f, result.Temperature);

            // A connect-mode probe type on this phone stops at the connection failure.
            Ui.Screen.Invoke(() => root.Navigation.PushAsync(new TempProbeBnPage(new TempProbeParameters { ProbeType = ETempProbeType.SmartKType })));
            Ui.WaitFor("Failed to connect");
            Ui.Do("back");
            Ui.Screen.Invoke(() => root.Navigation.PushAsync(new BleQualityTestPage(new TempProbeParameters())));
            Ui.WaitFor("ERROR - Bluetooth not accessible");
            Ui.Tap("(Cancel)");
            Ui.WaitFor("==== Log ====");
            // An empty Errors list means that every path above reported its problem on screen
            // instead of throwing.
            Assert.Empty(Ui.Screen.Errors);
        }
    }
}

namespace Tests.ValvoTec
{
    /// <summary>
    /// The location permission is kept once answered: this runs first, when it has not been.
    /// </summary>
    [Collection("NoBluetooth")]
    public class LocationPermissionTests : System.IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and calls Dispose after it, so each run starts
        /// and stops its own app.
        /// </summary>
        private readonly AppRun m_app = new AppRun();

        public void Dispose()
        {
            m_app.Dispose();
        }

        [Fact]
        public void TheLocationPermissionIsAskedAndARefusalIsReported()
        {
            // The location request is refused at start, and answering 1 to the denial leads on to
            // the Bluetooth/Location message.
            m_app.Start(allowLocation: false);
            Ui.WaitFor("Location Permission Denied");
            Ui.Do("1");
            Ui.WaitFor("App permission to use Bluetooth/Location not granted");
        }
    }
}

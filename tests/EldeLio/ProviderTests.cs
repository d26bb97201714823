/*
 * Runs each portal provider against the shared server fixture. The constructor points LibSettings
 * at the fixture and signs in before every test, so each test starts with a session token. Ok
 * wraps ProviderRun.Call and asserts a 200 status, no error and a non-null response; each call
 * gets its own provider instance. The last two tests point the base URL at a closed port and at a
 * raw socket that returns HTML. Both failures must come back as a status and an error rather than
 * an exception, and the URL is restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Models.FsmObjects;
using EldeLio.Models.RptObjects;
using EldeLio.Models.SrcObjects;
using EldeLio.Models.Tdl;
using EldeLio.Providers;
using Xunit;
using static Tests.ProviderRun;

namespace Tests.EldeLio
{
    [Collection("StandIn")]
    public class ProviderTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this login runs before every test and a
        /// failed login fails that test here.
        /// </summary>
        public ProviderTests(StandInFixture fixture)
        {
            LibSettings.PortalBaseUrl = fixture.Server.BaseUrl;
            var login = new LoginUserProvider();
            Assert.Equal(LoginUserResponseData.ResponseCodes.Success,
                Call(login, () => login.RunAsync("manager@kitchen.test", "portal-pass")).Response.ResponseCode);
        }

        private static T Ok<T>(ProviderBase<T> provider, Action start)
        {
            var r = Call(provider, start);
            Assert.Equal(200, r.StatusCode);
            Assert.Null(r.Error);
            Assert.NotNull(r.Response);
            return r.Response;
        }

        [Fact]
        public void SignInReadTheUserAndSignOut()
        {
            var user = new UserReadProvider();
            // Reading user 3 succeeds only because the constructor left a valid session.
            Assert.Equal("Reyes", Ok(user, () => user.RunAsync(3)).LastName);

            var wrong = new LoginUserProvider();
            // A wrong password returns InvalidPassword and must leave the earlier token unchanged.
            Guid? token = LibCache.SessionToken;
            Assert.Equal(LoginUserResponseData.ResponseCodes.InvalidPassword,
                Call(wrong, () => wrong.RunAsync("manager@kitchen.test", "bad")).Response.ResponseCode);
            Assert.Equal(token, LibCache.SessionToken);

            var logout = new LogoutProvider();
            Assert.Equal(200, Call(logout, () => logout.RunAsync()).StatusCode);
            // Logout clears the token, so the next read gets 401 and no response. The next test's
            // constructor signs in again.
            Assert.Null(LibCache.SessionToken);
            var after = new UserReadProvider();
            var refused = Call(after, () => after.RunAsync(3));
            Assert.Equal(401, refused.StatusCode);
            Assert.Null(refused.Response);
        }

        [Fact]
        public void AccountContainerAndEntityTreesAreRead()
        {
            var tree = new AccountTreeProvider();
            // Account 42's tree gives the container description and the first set point of its
            // first sub-container.
            var root = Ok(tree, () => tree.RunAsync(42));
            Assert.Equal("Riverside Kitchens", root.HBContainer.DescriptionID);
            Assert.Equal("Walk-in freezer", root.HBSubContainerTreesList[0].SPointDetailsList[0].SP.Description);
            var container = new ContainerReadProvider();
            Assert.Equal("Riverside Kitchens", Ok(container, () => container.RunAsync(42)).DescriptionID);
            var second = new ContainerReadProvider();
            Assert.Equal("10", Ok(second, () => second.RunAsync(43)).DescriptionID);
            var unknown = new ContainerReadProvider();
            // An unknown container id returns a null response; only the status differs from a
            // successful read.
            Assert.Null(Call(unknown, () => unknown.RunAsync(99)).Response);
            var subs = new SubContainersReadProvider();
            Assert.Single(Ok(subs, () => subs.RunAsync(42)));
            var entities = new EntityContainersProvider();
            Assert.Single(Ok(entities, () => entities.RunAsync()));
            var details = new EntityDetailsProvider();
            Ok(details, () => details.RunAsync(42));
            var flat = new EntityFlatTreeProvider();
            Ok(flat, () => flat.RunAsync(new EntityFlatTreeRequestData()));
            var profiles = new AccountSPointProfilesProvider();
            // The first profile's upper normal temperature is -18 as a decimal.
            Assert.Equal(-18m, Ok(profiles, () => profiles.RunAsync(42))[0].TempNormalTo);
            var devices = new AccountDevicesProvider();
            Assert.Equal(2, Ok(devices, () => devices.RunAsync(new AccountDeviceRequestData())).Count);
        }

        [Fact]
        public void SetPointStateUpdateImagesAndSampleTemperatures()
        {
            var state = new SPointStateProvider();
            Assert.Equal(SPointState.ETempState.Warning, Ok(state, () => state.RunAsync(8)).TempState);
            var missing = new SPointStateProvider();
            // An unknown set point gets a 404 status.
            Assert.Equal(404, Call(missing, () => missing.RunAsync(99)).StatusCode);
            var tree = new AccountTreeProvider();
            // This is a read-modify-write: the second set point's description is changed, sent
            // back, and read again through a new tree call to show the server kept it.
            SPoint fridge = Ok(tree, () => tree.RunAsync(42)).HBSubContainerTreesList[0].SPointDetailsList[1].SP;
            fridge.Description = "Salad fridge";
            var update = new SPointUpdateProvider();
            Ok(update, () => update.RunAsync(fridge));
            var reread = new AccountTreeProvider();
            Assert.Equal("Salad fridge", Ok(reread, () => reread.RunAsync(42)).HBSubContainerTreesList[0].SPointDetailsList[1].SP.Description);
            var updates = new SPointsUpdateProvider();
            // Empty request objects are enough here, because Ok checks only the status, the
            // absence of an error and a non-null response.
            Ok(updates, () => updates.RunAsync(new SPointsUpdateRequestData()));
            var images = new SPointImagesReadProvider();
            Ok(images, () => images.RunAsync(new SPointImagesReadRequest()));
            var create = new SampleTemperatureCreateProvider();
            Ok(create, () => create.RunAsync(new SPSampleTemperatureCreateRequest()));
            var read = new SampleTemperatureReadProvider();
            Ok(read, () => read.RunAsync(new SPSampleTemperatureReadRequest()));
        }

        [Fact]
        public void DataRangesSourceDataAndCannedNotes()
        {
            var ranges = new DataRangesProvider();
            Ok(ranges, () => ranges.RunAsync(new DataRangesReadRequest()));
            var source = new SourceDataReadProvider();
            Ok(source, () => source.RunAsync(new SourceDataRequest()));
            var notes = new CannedNotesReadProvider();
            Ok(notes, () => notes.RunAsync(new CannedNotesReadRequest()));
        }

        [Fact]
        public void MonitoringSessionsAndTrips()
        {
            // The calls follow a session's life in order: create, start, read, update, add a note,
            // read notes, graph, profiles and list, then end.
            var create = new SmiCreateProvider();
            Ok(create, () => create.RunAsync(new SmiCreateRequestData()));
            var start = new TripStartProvider();
            Ok(start, () => start.RunAsync(new SmiStartRequestData()));
            var read = new SmiReadProvider();
            Ok(read, () => read.RunAsync(new SmiReadRequestData()));
            var update = new SmiUpdateProvider();
            Ok(update, () => update.RunAsync(new SmiUpdateRequestData()));
            var note = new TripNoteCreateProvider();
            Ok(note, () => note.RunAsync(new SmiNoteCreateRequestData()));
            var notes = new SmiNotesReadProvider();
            Ok(notes, () => notes.RunAsync(new SmiNotesReadRequestData()));
            var graph = new SmiGraphProvider();
            Ok(graph, () => graph.RunAsync(new SmiGraphRequestData()));
            var profiles = new SmiProfilesProvider();
            Assert.Single(Ok(profiles, () => profiles.RunAsync(new SmiProfilesRequestData())));
            var list = new SmisReadProvider();
            Ok(list, () => list.RunAsync(new SmisReadRequestData()));
            var end = new SmiEndProvider();
            Ok(end, () => end.RunAsync(new SmiEndRequestData()));
        }

        [Fact]
        public void TemperatureGraphAuditAndHistory()
        {
            var graph = new TempGraphProvider();
            Ok(graph, () => graph.RunAsync(new TempGraphRequestData()));
            var audit = new TempAuditBySPointProvider();
            // The audit for today on set point 8 has one entry.
            Assert.Single(Ok(audit, () => audit.RunAsync(DateTime.UtcNow.Date, new List<long> { 8 })));
            var hist = new TempHistBySPointProvider();
            var day = new DateTime(2026, 12, 14, 0, 0, 0, DateTimeKind.Utc);
            // History for set point 7 between hours three and seven of the day returns two
            // entries.
            Assert.Equal(2, Ok(hist, () => hist.RunAsync(7, day.AddHours(3), day.AddHours(7))).Count);
        }

        [Fact]
        public void AlertUpdatesAreStoredAndReportedBack()
        {
            var report = new AlertsReportProvider();
            // Tests in one xUnit collection do not run in parallel, so the count rises by exactly
            // one after a single update.
            int before = Ok(report, () => report.RunAsync(new AlertsFilter())).Count;
            var update = new AlertUpdateProvider();
            Ok(update, () => update.RunAsync(new AlertUpdateRequestData()));
            var again = new AlertsReportProvider();
            Assert.Equal(before + 1, Ok(again, () => again.RunAsync(new AlertsFilter())).Count);
        }

        [Fact]
        public void FsmSchedulesAdminListsAndActionableHistory()
        {
            var items = new FsmScheduleItemsProvider();
            Ok(items, () => items.RunAsync(new FsmScheduleItemsReadRequest()));
            var tasks = new FsmScheduleTasksReadProvider();
            Ok(tasks, () => tasks.RunAsync(new FsmScheduleTasksReadRequest()));
            var taskGroups = new FsmScheduleTasksUserGroupsProvider();
            Ok(taskGroups, () => taskGroups.RunAsync(new FsmScheduleTasksUserGroupReadRequest()));
            var units = new FsmScheduleUnitsReadProvider();
            Ok(units, () => units.RunAsync(new FsmScheduleUnitsReadRequest()));
            var groups = new FsmAdminUserGroupsReadProvider();
            Ok(groups, () => groups.RunAsync(new FsmAdminUserGroupReadRequest()));
            var actionables = new FsmAdminActionablesReadProvider();
            Ok(actionables, () => actionables.RunAsync(new FsmAdminActionablesReadRequest()));
            var actions = new FsmAdminCorrectiveActionReadProvider();
            Ok(actions, () => actions.RunAsync(new FsmAdminCorrectiveActionReadRequest()));
            var history = new FsmActionableHistoryCreateProvider();
            Ok(history, () => history.RunAsync(new FsmActionableHistoryCreateRequest()));
        }

        [Fact]
        public void TdlAutomatedPointsAndTemperatureLog()
        {
            var points = new TdlAutomatedSPointsReadProvider();
            Ok(points, () => points.RunAsync(new TdlAutomatedSPointsReadRequest()));
            var write = new TdlTempLogWriteProvider();
            Ok(write, () => write.RunAsync(new TdlLogWriteRequestData()));
            var read = new TdlTempLogReadProvider();
            Ok(read, () => read.RunAsync(new TdlLogReadRequestData()));
        }

        [Fact]
        public void ImagesDeviceConfigLogSystemStateAndOrgStatus()
        {
            var hb = new HBImageReadProvider();
            Assert.Single(Ok(hb, () => hb.RunAsync(new HBImageReadRequest())));
            var install = new InstallImageReadProvider();
            // Install image 5 refers to a set point and names its file.
            var image = Ok(install, () => install.RunAsync(5));
            Assert.Equal(InstallImage.RefObjectType.SPoint, image.ReferenceObjectType);
            Assert.Equal("freezer.jpg", image.FileName);
            var log = new DeviceConfigLogCreateProvider();
            Ok(log, () => log.RunAsync(new DeviceConfigLogCreateRequestData()));
            var system = new HBSystemStateProvider();
            Ok(system, () => system.RunAsync());
            var org = new OrgStatusProvider();
            Ok(org, () => org.RunAsync(42));
        }

        [Fact]
        public void NoConnectionGivesMinusOneAndAnErrorFeedback()
        {
            string saved = LibSettings.PortalBaseUrl;
            // Binding to port 0 lets the system choose a free port. Stopping the listener at once
            // leaves a port with nothing listening, so the connect fails.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            try
            {
                LibSettings.PortalBaseUrl = "http://127.0.0.1:" + port + "/";
                var tree = new AccountTreeProvider();
                var r = Call(tree, () => tree.RunAsync(42));
                // A failed connection is reported as status -1 with an error instead of an
                // exception.
                Assert.Equal(-1, r.StatusCode);
                Assert.NotNull(r.Error);
                Assert.Null(r.Response);
            }
            finally
            {
                // Restoring the URL keeps the other tests in the collection on the fixture.
                LibSettings.PortalBaseUrl = saved;
            }
        }

        [Fact]
        public void ReplyThatIsNotJsonIsReportedNotThrown()
        {
            string saved = LibSettings.PortalBaseUrl;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A one-shot HTTP server reads the request once, up to 4096 bytes, answers 200 with a
            // 15-byte HTML body that is not JSON, and closes.
            var server = new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    stream.Read(new byte[4096], 0, 4096);
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 15\r\nConnection: close\r\n\r\n<html>oops</ht>");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            server.Start();
            try
            {
                LibSettings.PortalBaseUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
                var state = new SPointStateProvider();
                var r = Call(state, () => state.RunAsync(7));
                // The HTTP status is 200, but the unparsable body shows up as an error with a null
                // response.
                Assert.Equal(200, r.StatusCode);
                Assert.NotNull(r.Error);
                Assert.Null(r.Response);
            }
            finally
            {
                LibSettings.PortalBaseUrl = saved;
                // Stopping the listener frees the port once the test ends.
                listener.Stop();
            }
        }
    }
}

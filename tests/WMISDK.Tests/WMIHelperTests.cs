/*
 * Drives each public WMIHelper call end to end against StandInWMIService, which the static
 * constructor starts once and every test shares. Results are read back through WMIHelper itself or
 * through RaiseBiosEvent. Tests that change settings or start listening undo it before returning,
 * because later tests see the same service. Listening starts asynchronously, so WaitFor polls
 * until the service accepts an event before a test goes on.
 */
using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Client.Exceptions;
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Ixvevo.Bridge.Stubs.WMIService;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Xunit;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.Tests
{
    /// <summary>
    /// Each job through WMIHelper against the stand-in service, which this class starts in the test
    /// process; the tests run one after another since they share the service and the connection.
    /// </summary>
    public class WMIHelperTests
    {
        private static readonly StandInWMIService Service = new StandInWMIService();

        static WMIHelperTests()
        {
            Service.Start();
        }

        /// <summary>
        /// Polls every 20 ms for up to ten seconds, then asserts once more, so a timeout fails the
        /// test instead of passing silently.
        /// </summary>
        private static async Task WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                await Task.Delay(20);
            }
            Assert.True(condition());
        }

        private static Task<string> ReadSetting(string name)
        {
            return WMIHelper.GetWmiPropertyValueAsync<string>("CurrentValue", "BIOSSetting", "Name = '" + name + "'", "ROOT\\WMI");
        }

        [Fact]
        public async Task ExecuteBiosWmiCommand_ReturnsDataComputedFromInput()
        {
            // The expected bytes repeat the input until the requested four are filled: 1,2,3
            // becomes 1,2,3,1, and a single 7 becomes 7,7,7,7.
            JObject result = await WMIHelper.ExecuteBiosWmiCommandAsync(1, 1, 3, new byte[] { 1, 2, 3 }, 4);
            Assert.Equal(0, (int)result["returnCode"]);
            Assert.Equal(new byte[] { 1, 2, 3, 1 }, result["returnData"].ToObject<byte[]>());

            Assert.Equal(new byte[] { 7, 7, 7, 7 }, WMIHelper.ExecuteBiosWmiCommand(1, 1, 1, new byte[] { 7 }, 4)["returnData"].ToObject<byte[]>());
        }

        [Fact]
        public async Task StartBiosEventListening_HandsEventsToCallback_UntilStopped()
        {
            ConcurrentQueue<string> events = new ConcurrentQueue<string>();
            // Not awaited: this task stays pending through the whole listening session and
            // completes only when listening stops.
            Task<int> listening = WMIHelper.StartBiosEventListeningAsync<int>(events.Enqueue);

            // RaiseBiosEvent returns false until the listener is registered, so this retries until
            // the service accepts the event.
            await WaitFor(() => Service.RaiseBiosEvent(7));
            await WaitFor(() => events.Count > 0);

            Assert.Equal(7, (int)JObject.Parse(events.ToArray()[0])["eventId"]);
            Assert.Equal(BiosWmiEventNotificationResult.RequestedStopEventListening, await WMIHelper.StopBiosEventListeningAsync<int>());
            // Stopping answers at once with RequestedStopEventListening, and the original start
            // task then finishes with EventListeningStopped.
            Assert.Equal(BiosWmiEventNotificationResult.EventListeningStopped, await listening);
        }

        [Fact]
        public async Task StopBiosEventListening_DropsOneEventId()
        {
            Task<int> listening = WMIHelper.StartBiosEventListeningAsync<int>(_ => { }, 5);
            await WaitFor(() => Service.RaiseBiosEvent(5));
            // A second start while a session is open adds id 6 to it and returns
            // SpecifiedEventIdWasAdded right away, instead of opening another session.
            Assert.Equal(BiosWmiEventNotificationResult.SpecifiedEventIdWasAdded, await WMIHelper.StartBiosEventListeningAsync<int>(_ => { }, 6));

            Assert.Equal(BiosWmiEventNotificationResult.SpecifiedEventIdWasRemoved, await WMIHelper.StopBiosEventListeningAsync<int>(5));
            // After 5 is removed the service no longer takes that id, yet 6 still goes through.
            Assert.False(Service.RaiseBiosEvent(5));
            Assert.True(Service.RaiseBiosEvent(6));

            // Stop everything so the pending start task ends and the next test finds no listener.
            await WMIHelper.StopBiosEventListeningAsync<int>();
            await listening;
        }

        [Fact]
        public async Task GetWmiPropertyValue_ReadsFirstFilteredInstance()
        {
            Assert.Equal("FAT32", await WMIHelper.GetWmiPropertyValueAsync<string>("FileSystem", "Win32_LogicalDisk", "DeviceID = 'E:'"));
        }

        [Fact]
        public async Task GetWmiPropertyMultiValues_ReadsEveryInstance()
        {
            // Every instance comes back in one JArray, in the order C:, D:, E:.
            JArray values = await WMIHelper.GetWmiPropertyMultiValuesAsync<JArray>("DeviceID", "Win32_LogicalDisk");
            Assert.Equal(new[] { "C:", "D:", "E:" }, values.ToObject<string[]>());
        }

        [Fact]
        public async Task SetBiosSetting_OneAndSeveral_AreReadBack()
        {
            Assert.Equal(0, await WMIHelper.SetBiosSettingAsync("Fan Always On", "Enable", "Setup123"));
            Assert.Equal("Enable", await ReadSetting("Fan Always On"));

            List<string> results = await WMIHelper.SetBiosSettingAsync(new Dictionary<string, string> { ["Boot Mode"] = "Legacy", ["Secure Boot"] = "Disable" }, "Setup123");
            // The dictionary overload returns one line per pair, formatted as name, value : Return
            // code = n.
            Assert.Equal(new[] { "Boot Mode, Legacy : Return code = 0", "Secure Boot, Disable : Return code = 0" }, results);
            Assert.Equal("Legacy", await ReadSetting("Boot Mode"));

            // Put every setting back so that later tests reading them see the defaults.
            await WMIHelper.SetBiosSystemDefaultsAsync("Setup123");
        }

        [Fact]
        public async Task SetBiosSystemDefaults_RestoresEverySetting()
        {
            await WMIHelper.SetBiosSettingAsync("Wake On LAN", "Boot to Network", "Setup123");
            Assert.Equal(0, await WMIHelper.SetBiosSystemDefaultsAsync("Setup123"));
            Assert.Equal("Disable", await ReadSetting("Wake On LAN"));
        }

        [Fact]
        public async Task GetWmiClassObjectText_SendsEachInstanceToCallback()
        {
            ConcurrentQueue<string> texts = new ConcurrentQueue<string>();
            // The filter matches two instances; each reaches the callback as text, and the call
            // itself returns Success.
            RpcClientResult result = await WMIHelper.GetWmiClassObjectTextAsync(texts.Enqueue, "Win32_LogicalDisk", "DriveType = '3'");

            Assert.Equal((int)HsaClientErrors.Success, result.Status);
            Assert.Equal(2, texts.Count);
            Assert.Contains("DeviceID = \"D:\";", texts.ToArray()[1]);
        }

        [Fact]
        public async Task CloseWMIConnection_EndsListening_AndNextCallConnectsAgain()
        {
            Task<int> listening = WMIHelper.StartBiosEventListeningAsync<int>(_ => { });
            await WaitFor(() => Service.RaiseBiosEvent(1));

            // Closing the connection fails the pending listening task with NotConnected, and the
            // next call connects again.
            WMIHelper.CloseWMIConnection();

            HsaClientException ended = await Assert.ThrowsAsync<HsaClientException>(() => listening);
            Assert.Equal((int)HsaClientErrors.NotConnected, ended.Status);
            Assert.Equal("Stand-in Operating System", await WMIHelper.GetWmiPropertyValueAsync<string>("Caption", "Win32_OperatingSystem"));
        }

        [Fact]
        public async Task ServiceError_ComesBackWithItsCodeAndText()
        {
            // The service does not know Win32_NoSuchClass; its error code and table text come back
            // as the exception's Status and Message.
            HsaClientException exception = await Assert.ThrowsAsync<HsaClientException>(() => WMIHelper.GetWmiPropertyValueAsync<string>("Caption", "Win32_NoSuchClass"));

            Assert.Equal(WMIServiceErrors.GetWmiClassInvalidError, exception.Status);
            Assert.Equal(WMIServiceErrors.ErrorMessages[WMIServiceErrors.GetWmiClassInvalidError], exception.Message);
        }

#pragma warning disable CS0618
        [Fact]
        public async Task ObsoleteRegisterAndUnregister_ReturnRawResults()
        {
            // The obsolete calls return the raw RpcClientResult instead of a parsed number.
            Task<RpcClientResult> listening = WMIHelper.RegisterBiosWmiEventNotificationAsync(_ => { });
            await WaitFor(() => Service.RaiseBiosEvent(2));

            RpcClientResult again = await WMIHelper.RegisterBiosWmiEventNotificationAsync(_ => { });
            // A second registration is not merged into the first; it comes back at once with the
            // already-registered status.
            Assert.Equal(WMIServiceErrors.BiosWmiEventNotificationAlreadyRegisteredError, again.Status);

            RpcClientResult stop = await WMIHelper.UnregisterBiosWmiEventNotificationAsync();
            // The unregister reply carries the stop result as JSON under result, and the first
            // registration then ends with Success.
            Assert.Equal(BiosWmiEventNotificationResult.RequestedStopEventListening, (int)JObject.Parse(stop.Message)["result"]);
            Assert.Equal((int)HsaClientErrors.Success, (await listening).Status);
        }
#pragma warning restore CS0618
    }
}

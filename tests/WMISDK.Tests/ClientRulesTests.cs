/*
 * Checks client-side validation and reply parsing, with no running service apart from the last
 * test, which points a client at an endpoint nothing serves. Request constructors must throw
 * HsaClientException for bad input. Requests are serialized through Newtonsoft to inspect their
 * JSON. JsonUtils.GetResultFromResponse gets hand-built replies, and LogCapture records what
 * SystemInformationEventSource writes so the tests can check the log.
 */
using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Client.Exceptions;
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Ixvevo.Bridge.Client.SDKs.WMISDK.JsonObjects;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.Tracing;
using System.Threading.Tasks;
using Xunit;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.Tests
{
    /// <summary>
    /// The rules that hold before anything reaches a service.
    /// </summary>
    public class ClientRulesTests
    {
        [Fact]
        public void ExecuteBiosWmiCommandRequest_RefusesBadSizes()
        {
            // The last argument is 5 here, while the helper tests pass 4. The exception carries
            // the return-size error code as Status and its table text as Message.
            HsaClientException badSize = Assert.Throws<HsaClientException>(() => new ExecuteBiosWmiCommandRequest(1, 1, 0, null, 5));
            Assert.Equal(WMIServiceErrors.ReturnDataSizeInvalidError, badSize.Status);
            Assert.Equal(WMIServiceErrors.ErrorMessages[WMIServiceErrors.ReturnDataSizeInvalidError], badSize.Message);

            // A third argument of 3 with null data is refused, and the ArgumentNullException
            // behind it is kept as the inner exception.
            HsaClientException noData = Assert.Throws<HsaClientException>(() => new ExecuteBiosWmiCommandRequest(1, 1, 3, null, 4));
            Assert.IsType<ArgumentNullException>(noData.InnerException);
        }

        [Fact]
        public void Requests_RefuseEmptyRequiredValues_NamingTheirOwnClass()
        {
            using LogCapture log = new LogCapture();
            Assert.Throws<HsaClientException>(() => new SetBiosSettingRequest("", "Enable", ""));
            Assert.Throws<HsaClientException>(() => new SetBiosSettingRequest("Boot Mode", "", ""));
            Assert.Throws<HsaClientException>(() => new GetWmiPropertyValueRequest("Caption", "", null, "ROOT\\CIMV2"));
            Assert.Throws<HsaClientException>(() => new GetWmiClassObjectTextRequest("Win32_BIOS", null, ""));

            // Only the namespace refusal is checked in the log: the event's first payload must be
            // the request class name, and its third must mention WmiNamespace.
            Assert.Contains(log.Events, e => (string)e.Payload[0] == nameof(GetWmiClassObjectTextRequest) && ((string)e.Payload[2]).Contains("WmiNamespace"));
        }

        [Fact]
        public void Requests_SendEmptyFilterAsNull_AndAcAsPassword()
        {
            // An empty filter is sent as JSON null rather than as an empty string.
            JObject property = JObject.FromObject(new GetWmiPropertyValueRequest("Caption", "Win32_OperatingSystem", "", "ROOT\\CIMV2"));
            Assert.Equal(JTokenType.Null, property["filter"].Type);

            // This goes through JsonConvert as well as JObject.FromObject, so both serializer
            // paths are covered; a null password becomes an empty string.
            JObject setting = JObject.Parse(JsonConvert.SerializeObject(new SetBiosSettingRequest("Boot Mode", "UEFI", null)));
            Assert.Equal("", (string)setting["password"]);
            Assert.Equal("secret", (string)JObject.FromObject(new SetBiosSystemDefaultsRequest("secret"))["password"]);
        }

        [Fact]
        public void GetResultFromResponse_RefusesEmptyUnreadableAndKeylessReplies()
        {
            // Each pair is a reply and its expected message: no text, text that is not JSON, JSON
            // without the result key, and a result that cannot be read as int, which reuses the
            // deserialize message.
            foreach ((string reply, string text) in new[] { ("", WMIServiceErrors.ResultEmptyErrorMessage), ("{no json", WMIServiceErrors.ResultDeserializeErrorMessage), ("{\"other\":1}", WMIServiceErrors.ResultBadFormatMessage), ("{\"result\":\"x\"}", WMIServiceErrors.ResultDeserializeErrorMessage) })
            {
                RpcClientResult response = new RpcClientResult { Status = 0, Message = reply };
                // Status is 0 in every reply, so each failure must come from the reply text alone,
                // and all four share the InvalidReply status.
                HsaClientException exception = Assert.Throws<HsaClientException>(() => JsonUtils.GetResultFromResponse<int>(SystemInformationEventSource.Log, "test", response, "result"));
                Assert.Equal(text, exception.Message);
                Assert.Equal((int)HsaClientErrors.InvalidReply, exception.Status);
            }
        }

        [Fact]
        public async Task RunCustomCapabilityCommand_WithNoService_ThrowsNotConnectedAtErrorLevel()
        {
            using LogCapture log = new LogCapture();
            // Nothing serves this endpoint name, so the command fails before any reply exists.
            RpcClient client = RpcClient.GetClientForEndpoint("NothingServesThisEndpoint");
            UtilHelper utilHelper = new UtilHelper(SystemInformationEventSource.Log, WMIServiceErrors.ErrorMessages);

            HsaClientException exception = await Assert.ThrowsAsync<HsaClientException>(() => RpcClientUtil.RunCustomCapabilityCommandAsync<int>(client, utilHelper, SystemInformationEventSource.Log, "WMIService", "{}", 0x10));

            Assert.Equal((int)HsaClientErrors.NotConnected, exception.Status);
            // The failure must also be logged at Error level, with the method name and the same
            // status code.
            Assert.Contains(log.Events, e => e.Level == EventLevel.Error && (string)e.Payload[0] == "RunCustomCapabilityCommandAsync" && (int)e.Payload[1] == exception.Status);
        }
    }
}

/*
 * Wraps the event filter value sent when registering or unregistering BIOS event notification; it
 * is serialized as given, without checks.
 */
using Newtonsoft.Json;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.JsonObjects
{
    public sealed class FilterBiosEventRequest
    {
        [JsonProperty(PropertyName = Constants.FilterEventJsonName)]
        public int FilterEvent { get; set; }

        public FilterBiosEventRequest(int filterEvent)
        {
            FilterEvent = filterEvent;
        }
    }
}

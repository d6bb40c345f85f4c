/*
 * Carries the AC string for the SetBiosSystemDefaults command, replacing null with an empty string
 * so the field is never serialized as null.
 */
using Newtonsoft.Json;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.JsonObjects
{
    public sealed class SetBiosSystemDefaultsRequest
    {
        [JsonProperty(PropertyName = Constants.ACJsonName)]
        public string AC { get; set; }

        public SetBiosSystemDefaultsRequest(string inAC)
        {
            if (inAC == null)
            {
                inAC = "";
            }

            AC = inAC;
        }
    }
}

/*
 * Carries one BIOS setting name, its value and an AC string to the WMI service. The constructor
 * requires a non-empty name and value and turns a null AC into an empty string, so AC is
 * serialized as an empty string rather than null. A finalizer replaces AC when the garbage
 * collector finalizes the object.
 */
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.JsonObjects
{
    public sealed class SetBiosSettingRequest
    {
        [JsonProperty(PropertyName = Constants.NameJsonName)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = Constants.ValueJsonName)]
        public string Value { get; set; }

        [JsonProperty(PropertyName = Constants.ACJsonName)]
        public string AC { get; set; }

        public SetBiosSettingRequest(string inName, string inValue, string inAC)
        {
            string methodName = nameof(SetBiosSettingRequest);
            UtilHelper utilHelper = new UtilHelper(SystemInformationEventSource.Log, WMIServiceErrors.ErrorMessages);

            if (string.IsNullOrEmpty(inName))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(Name));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            if (string.IsNullOrEmpty(inValue))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(Value));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            // Only null is replaced; unlike the name and value, an empty AC is accepted.
            if (inAC == null)
            {
                inAC = "";
            }

            Name = inName;
            Value = inValue;
            AC = inAC;
        }

        /// <summary>
        /// Runs at a time the garbage collector chooses, not when WMIHelper finishes with the
        /// request.
        /// </summary>
        ~SetBiosSettingRequest()
        {
            if (AC != null)
            {
                // Overwrites AC memory for security.
                char[] overwriteString = AC.ToCharArray();
                // Builds a run of '#' of the same length; for example, a 4-character AC becomes
                // "####".
                for (int i = 0; i < overwriteString.Count(); i++)
                {
                    overwriteString[i] = '#';
                }
                AC = new string(overwriteString);
            }
        }
    }
}

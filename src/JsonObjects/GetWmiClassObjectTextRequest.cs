/*
 * Builds the JSON body that asks the WMI service for a class object's text. It checks that the
 * class and namespace are non-empty before WMIHelper sends the request; the filter is optional.
 */
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.JsonObjects
{
    public sealed class GetWmiClassObjectTextRequest
    {
        [JsonProperty(PropertyName = Constants.WmiClassJsonName)]
        public string WmiClass { get; set; }

        [JsonProperty(PropertyName = Constants.FilterJsonName)]
        public string Filter { get; set; }

        [JsonProperty(PropertyName = Constants.WmiNamespaceJsonName)]
        public string WmiNamespace { get; set; }

        public GetWmiClassObjectTextRequest(string inWmiClass, string inFilter, string inWmiNamespace)
        {
            string methodName = nameof(GetWmiClassObjectTextRequest);
            UtilHelper utilHelper = new UtilHelper(SystemInformationEventSource.Log, WMIServiceErrors.ErrorMessages);

            // The checks run in the order class, then namespace, so when both are empty the class
            // error is the one thrown, with code 0.
            if (string.IsNullOrEmpty(inWmiClass))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(WmiClass));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            // An empty filter becomes null, so the request never carries an empty string for it;
            // callers may pass either one to mean no filter.
            if (string.IsNullOrEmpty(inFilter))
            {
                inFilter = null;
            }

            if (string.IsNullOrEmpty(inWmiNamespace))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(WmiNamespace));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            WmiClass = inWmiClass;
            Filter = inFilter;
            WmiNamespace = inWmiNamespace;
        }
    }
}

/*
 * Builds the JSON body shared by the single-value and multi-value WMI property queries; WMIHelper
 * sends the same request with a different command id. The constructor throws before any property
 * is set if the property, class or namespace is null or empty. It turns an empty filter into null.
 */
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.JsonObjects
{
    public sealed class GetWmiPropertyValueRequest
    {
        [JsonProperty(PropertyName = Constants.PropertyJsonName)]
        public string Property { get; set; }

        [JsonProperty(PropertyName = Constants.WmiClassJsonName)]
        public string WmiClass { get; set; }

        [JsonProperty(PropertyName = Constants.FilterJsonName)]
        public string Filter { get; set; }

        [JsonProperty(PropertyName = Constants.WmiNamespaceJsonName)]
        public string WmiNamespace { get; set; }

        public GetWmiPropertyValueRequest(string inProperty, string inWmiClass, string inFilter, string inWmiNamespace)
        {
            string methodName = nameof(GetWmiPropertyValueRequest);
            UtilHelper utilHelper = new UtilHelper(SystemInformationEventSource.Log, WMIServiceErrors.ErrorMessages);

            // The checks run in the order property, class, namespace. The first empty one decides
            // which exception is thrown, and each carries code 0 rather than a WMIServiceErrors
            // code.
            if (string.IsNullOrEmpty(inProperty))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(Property));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            if (string.IsNullOrEmpty(inWmiClass))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(WmiClass));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            // An empty string and null both come to mean no filter. This step runs before the
            // namespace check but has no effect if that check throws.
            if (string.IsNullOrEmpty(inFilter))
            {
                inFilter = null;
            }

            if (string.IsNullOrEmpty(inWmiNamespace))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(WmiNamespace));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            Property = inProperty;
            WmiClass = inWmiClass;
            Filter = inFilter;
            WmiNamespace = inWmiNamespace;
        }
    }
}

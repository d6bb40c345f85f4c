/*
 * Extracts one named value from a service's reply message, a JSON object, for callers that have
 * already checked the status. Each failure is logged at Warning through a UtilHelper built on
 * WMIService's table of error texts and thrown as an HsaClientException with the client's
 * InvalidReply status.
 */
using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Client.Utils
{
    public static class JsonUtils
    {
        /// <summary>
        /// Reads the reply message as a JSON object and converts the value under resultJsonName to
        /// T; an empty, unreadable or keyless reply throws with the client's InvalidReply status.
        /// </summary>
        public static T GetResultFromResponse<T>(IHsaEventSource logger, string methodName, RpcClientResult response, string resultJsonName)
        {
            UtilHelper utilHelper = new UtilHelper(logger, WMIServiceErrors.ErrorMessages);
            int status = (int)HsaClientErrors.InvalidReply;

            if (string.IsNullOrEmpty(response.Message))
            {
                throw utilHelper.GenerateException(methodName, WMIServiceErrors.ResultEmptyErrorMessage, null, status, EventLevel.Warning);
            }

            JToken result;
            try
            {
                // A message that is not a JSON object, such as an array, makes JObject.Parse throw
                // a JsonException; the HsaClientException thrown for a missing key is not a
                // JsonException, so the catch below does not rewrap it.
                if (!JObject.Parse(response.Message).TryGetValue(resultJsonName, out result))
                {
                    throw utilHelper.GenerateException(methodName, WMIServiceErrors.ResultBadFormatMessage, null, status, EventLevel.Warning);
                }
            }
            catch (JsonException e)
            {
                throw utilHelper.GenerateException(methodName, WMIServiceErrors.ResultDeserializeErrorMessage, e, status, EventLevel.Warning);
            }

            try
            {
                // A JSON null under the key gives null for a reference T; {"result":"abc"} read as
                // int throws FormatException and {"result":5000000000} throws OverflowException,
                // and both become InvalidReply.
                return result.ToObject<T>();
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                throw utilHelper.GenerateException(methodName, WMIServiceErrors.ResultDeserializeErrorMessage, e, status, EventLevel.Warning);
            }
        }
    }
}

/*
 * Exposes the WMI service to callers as static methods over one shared RPC client. The static
 * constructor builds that client for a fixed endpoint, along with the logger and UtilHelper that
 * every call reuses. Each method first builds a request object, whose constructor validates the
 * arguments and may throw before anything is sent. It then serializes the request with JsonConvert
 * and sends it to WMIService with a WMIServiceCommands id. The private RunCustomCapabilityCommand
 * turns a failed status into a thrown exception, while the obsolete event methods and
 * GetWmiClassObjectTextAsync hand back the raw RpcClientResult.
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
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK
{
    public static class WMIHelper
    {
        private const string WMIServiceName = "WMIService";
        private const string RpcClientEndPointName = "MelveVikRpcEndpoint";
        /// <summary>
        /// The default filterEvent for the event methods; it is sent unchanged in
        /// FilterBiosEventRequest like any other value.
        /// </summary>
        private const int NotFilterBiosEvent = 0;

        /// <summary>
        /// Static and shared by every call and thread; assigned once in the static constructor and
        /// never replaced.
        /// </summary>
        private static RpcClient client;
        private static RpcErrorHelper errorHelper;
        private static SystemInformationEventSource logger;
        private static UtilHelper utilHelper;

        /// <summary>
        /// logger is assigned before utilHelper because UtilHelper takes it. If
        /// GetClientForEndpoint throws, the type initializer fails and every later use of WMIHelper
        /// throws TypeInitializationException.
        /// </summary>
        static WMIHelper()
        {
            errorHelper = new RpcErrorHelper(WMIServiceErrors.ErrorMessages);
            logger = SystemInformationEventSource.Log;
            utilHelper = new UtilHelper(logger, WMIServiceErrors.ErrorMessages);
            client = RpcClient.GetClientForEndpoint(RpcClientEndPointName);
        }

        /// <summary>
        /// Closes the shared client without replacing it. RunCustomCapabilityCommand and the
        /// methods that use client directly call OpenConnection again before each command.
        /// </summary>
        public static void CloseWMIConnection()
        {
            client.CloseConnection();
        }

        /// <summary>
        /// The request constructor runs first, so invalid arguments throw before any connection
        /// attempt; the synchronous overload below sends the same message.
        /// </summary>
        public static async Task<JObject> ExecuteBiosWmiCommandAsync(int command, int commandType, int inputDataSize, byte[] inputData, int returnDataSize)
        {
            string message = JsonConvert.SerializeObject(new ExecuteBiosWmiCommandRequest(command, commandType, inputDataSize, inputData, returnDataSize));
            return await RpcClientUtil.RunCustomCapabilityCommandAsync<JObject>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.ExecuteBiosWmiCommand);
        }

        public static JObject ExecuteBiosWmiCommand(int command, int commandType, int inputDataSize, byte[] inputData, int returnDataSize)
        {
            string message = JsonConvert.SerializeObject(new ExecuteBiosWmiCommandRequest(command, commandType, inputDataSize, inputData, returnDataSize));
            return RunCustomCapabilityCommand<JObject>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.ExecuteBiosWmiCommand);
        }

        /// <summary>
        /// Reads the response value under the "result" key, the same key that
        /// StartBiosEventListeningAsync uses.
        /// </summary>
        private static T RunCustomCapabilityCommand<T>(RpcClient client, UtilHelper utilHelper, IHsaEventSource logger, string serviceName, string message, uint command)
        {
            return RunCustomCapabilityCommand<T>(client, utilHelper, logger, serviceName, message, command, "result");
        }

        /// <summary>
        /// Its parameters shadow the static fields of the same names, and its one caller passes
        /// those fields. A null client is checked before a null utilHelper; then the connection is
        /// opened and the command sent. Each failure branch here only records an exception, and the
        /// single check at the end throws it.
        /// </summary>
        private static T RunCustomCapabilityCommand<T>(RpcClient client, UtilHelper utilHelper, IHsaEventSource logger, string serviceName, string message, uint command, string resultJsonName)
        {
            T result = default;

            string methodName = "RunCustomCapabilityCommand";

            HsaClientException exception = null;

            if (client != null)
            {
                if (utilHelper != null)
                {
                    int statusInt = client.OpenConnection();
                    if (statusInt == (int)HsaClientErrors.Success)
                    {
                        //Set up a default RpcClientResult in case of failure.
                        RpcClientResult outputResult = new RpcClientResult();
                        // Message is passed by ref so the client writes the response text straight
                        // into the result, and Status is replaced by the returned code.
                        outputResult.Status = client.ExecuteCommand(serviceName, command, message, null, ref outputResult.Message);

                        if (outputResult.Status == (int)HsaClientErrors.Success)
                        {
                            // On success, JsonUtils pulls the value of T from the response text
                            // under resultJsonName.
                            result = JsonUtils.GetResultFromResponse<T>(logger, methodName, outputResult, resultJsonName);
                        }
                        else
                        {
                            // A failed command is reported at Warning level, with the text
                            // UtilHelper finds for that status code.
                            string stackError = utilHelper.GetErrorText(outputResult.Status);
                            exception = utilHelper.GenerateException(methodName, stackError, null, outputResult.Status, System.Diagnostics.Tracing.EventLevel.Warning);
                        }
                    }
                    else
                    {
                        // A failed connection is reported at Error level with no message, carrying
                        // the status that OpenConnection returned.
                        exception = utilHelper.GenerateException(methodName, null, null, statusInt, System.Diagnostics.Tracing.EventLevel.Error);
                    }
                }
                else
                {
                    ArgumentNullException innerException = new ArgumentNullException(nameof(utilHelper));
                    // The static generator is used because the instance that would normally build
                    // the exception is the null one; both null cases use code 0.
                    exception = UtilHelper.GenerateExceptionStatic(methodName, innerException.Message, innerException, 0, System.Diagnostics.Tracing.EventLevel.Warning);
                }
            }
            else
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(client));
                exception = UtilHelper.GenerateExceptionStatic(methodName, innerException.Message, innerException, 0, System.Diagnostics.Tracing.EventLevel.Warning);
            }

            // If an exception is found through an error-related route, throw it here.  Otherwise, return our results.
            if (exception != null)
            {
                throw exception;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// If OpenConnection fails, this returns the freshly constructed RpcClientResult without
        /// throwing, so the caller must inspect Status. The callback is passed through to
        /// ExecuteCommandAsync.
        /// </summary>
        [Obsolete("Recommend to use StartBiosEventListeningAsync instead of RegisterBiosWmiEventNotificationAsync")]
        public static async Task<RpcClientResult> RegisterBiosWmiEventNotificationAsync(RpcProgressCallback callback, int filterEvent = NotFilterBiosEvent)
        {
            string message = JsonConvert.SerializeObject(new FilterBiosEventRequest(filterEvent));
            RpcClientResult result = new RpcClientResult();
            int status = client.OpenConnection();
            if (status == (int)HsaClientErrors.Success)
            {
                result = await client.ExecuteCommandAsync(WMIServiceName, (uint)WMIServiceCommands.RegisterBiosWmiEventNotification, message, callback);
            }
            return result;
        }

        /// <summary>
        /// Follows the same steps as RunCustomCapabilityCommand, but asynchronously and with the
        /// callback passed to ExecuteCommandAsync. A failed connection throws at Error level and a
        /// failed command at Warning level; on success the "result" value is returned as T.
        /// </summary>
        public static async Task<T> StartBiosEventListeningAsync<T>(RpcProgressCallback callback, int filterEvent = NotFilterBiosEvent)
        {
            T resultStatus = default;

            string methodName = "StartBiosEventListeningAsync";

            HsaClientException exception = null;
            string message = JsonConvert.SerializeObject(new FilterBiosEventRequest(filterEvent));

            int statusInt = client.OpenConnection();
            if (statusInt == (int)HsaClientErrors.Success)
            {
                RpcClientResult response = await client.ExecuteCommandAsync(WMIServiceName, (uint)WMIServiceCommands.RegisterBiosWmiEventNotification, message, callback);
                if (response.Status == (int)HsaClientErrors.Success)
                {
                    resultStatus = JsonUtils.GetResultFromResponse<T>(logger, methodName, response, "result");
                }
                else
                {
                    string stackError = utilHelper.GetErrorText(response.Status);
                    exception = utilHelper.GenerateException(methodName, stackError, null, response.Status, System.Diagnostics.Tracing.EventLevel.Warning);
                }
            }
            else
            {
                exception = utilHelper.GenerateException(methodName, null, null, statusInt, System.Diagnostics.Tracing.EventLevel.Error);
            }

            // If an exception is found through an error-related route, throw it here.  Otherwise, return our result.
            if (exception != null)
            {
                throw exception;
            }
            else
            {
                return resultStatus;
            }
        }

        /// <summary>
        /// Like the obsolete register call, it returns the freshly constructed result without
        /// throwing when the connection fails, but it takes no callback.
        /// </summary>
        [Obsolete("Recommend to use StopBiosEventListeningAsync instead of UnregisterBiosWmiEventNotificationAsync")]
        public static async Task<RpcClientResult> UnregisterBiosWmiEventNotificationAsync(int filterEvent = NotFilterBiosEvent)
        {
            string message = JsonConvert.SerializeObject(new FilterBiosEventRequest(filterEvent));
            RpcClientResult result = new RpcClientResult();
            int status = client.OpenConnection();
            if (status == (int)HsaClientErrors.Success)
            {
                result = await client.ExecuteCommandAsync(WMIServiceName, (uint)WMIServiceCommands.UnregisterBiosWmiEventNotification, message);
            }
            return result;
        }

        /// <summary>
        /// Uses the same request type as registration; only the command id selects unregistering.
        /// </summary>
        public static async Task<T> StopBiosEventListeningAsync<T>(int filterEvent = NotFilterBiosEvent)
        {
            string message = JsonConvert.SerializeObject(new FilterBiosEventRequest(filterEvent));
            return await RpcClientUtil.RunCustomCapabilityCommandAsync<T>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.UnregisterBiosWmiEventNotification);
        }

        /// <summary>
        /// filter may be null or empty. wmiNamespace defaults to ROOT\CIMV2, but passing null or
        /// empty for it throws in the request constructor rather than falling back to that default.
        /// </summary>
        public static async Task<T> GetWmiPropertyValueAsync<T>(string property, string wmiClass, string filter = null, string wmiNamespace = "ROOT\\CIMV2")
        {
            string message = JsonConvert.SerializeObject(new GetWmiPropertyValueRequest(property, wmiClass, filter, wmiNamespace));
            return await RpcClientUtil.RunCustomCapabilityCommandAsync<T>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.GetWmiPropertyValue);
        }

        /// <summary>
        /// Gets multi values of specified WMI property of specified class of WMI
        /// </summary>
        /// <param name="property">property name</param>
        /// <param name="wmiClass"> WMI class name</param>
        /// <param name="filter"> filter (can be null)</param>
        /// <param name="wmiNamespace"> namespace</param>
        /// <returns>JArray value object or throws an exception</returns>
        public static async Task<T> GetWmiPropertyMultiValuesAsync<T>(string property, string wmiClass, string filter = null, string wmiNamespace = "ROOT\\CIMV2")
        {
            // Sends the same request body as GetWmiPropertyValueAsync; only the command id
            // differs.
            string message = JsonConvert.SerializeObject(new GetWmiPropertyValueRequest(property, wmiClass, filter, wmiNamespace));
            return await RpcClientUtil.RunCustomCapabilityCommandAsync<T>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.GetWmiPropertyMultiValues);
        }

        /// <summary>
        /// ac defaults to empty, and a null ac also becomes empty in the request. The name and
        /// value must be non-empty, or the request constructor throws before anything is sent.
        /// </summary>
        public static async Task<int> SetBiosSettingAsync(string name, string value, string ac = "")
        {
            string message = JsonConvert.SerializeObject(new SetBiosSettingRequest(name, value, ac));
            int result = await RpcClientUtil.RunCustomCapabilityCommandAsync<int>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.SetBiosSetting);
            ac = string.Empty;
            return result;
        }

        /// <summary>
        /// Sends one request per entry in the dictionary's enumeration order, awaiting each before
        /// the next. An empty name or value throws partway through, after the earlier entries were
        /// already sent. An empty dictionary returns an empty list without contacting the service.
        /// </summary>
        public static async Task<List<string>> SetBiosSettingAsync(Dictionary<string, string> settingList, string ac = "")
        {
            List<string> returnString = new List<string>();
            foreach (var setting in settingList)
            {
                string message = JsonConvert.SerializeObject(new SetBiosSettingRequest(setting.Key, setting.Value, ac));
                int result = await RpcClientUtil.RunCustomCapabilityCommandAsync<int>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.SetBiosSetting);
                // Each line holds the key, the value and the code; for example, key A, value B and
                // result 0 give "A, B : Return code = 0".
                returnString.Add(setting.Key + ", " + setting.Value + " : Return code = " + result);
            }
            ac = string.Empty;

            return returnString;
        }

        /// <summary>
        /// Sends only the AC string; the request turns a null ac into an empty one.
        /// </summary>
        public static async Task<int> SetBiosSystemDefaultsAsync(string ac = "")
        {
            string message = JsonConvert.SerializeObject(new SetBiosSystemDefaultsRequest(ac));
            int result = await RpcClientUtil.RunCustomCapabilityCommandAsync<int>(client, utilHelper, logger, WMIServiceName, message, (uint)WMIServiceCommands.SetBiosSystemDefaults);
            ac = string.Empty;
            return result;
        }

        /// <summary>
        /// Unlike the obsolete event methods, a failed connection throws HsaClientException with
        /// the status instead of returning the freshly constructed result. On success the raw
        /// RpcClientResult is returned, and the callback is passed through.
        /// </summary>
        public static async Task<RpcClientResult> GetWmiClassObjectTextAsync(RpcProgressCallback callback, string wmiClass, string filter = null, string wmiNamespace = "ROOT\\CIMV2")
        {
            string message = JsonConvert.SerializeObject(new GetWmiClassObjectTextRequest(wmiClass, filter, wmiNamespace));
            RpcClientResult result = new RpcClientResult();
            int status = client.OpenConnection();
            if (status == (int)HsaClientErrors.Success)
            {
                result = await client.ExecuteCommandAsync(WMIServiceName, (uint)WMIServiceCommands.GetWmiClassObjectText, message, callback);
            }
            else
            {
                throw new HsaClientException(status, "Unable to connect to Server");
            }
            return result;
        }
    }
}

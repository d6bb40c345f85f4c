/*
 * Runs one command through an RpcClient and returns the value under "result" in its reply, turning
 * each failure into a logged HsaClientException. Null arguments carry status 0, a failed open
 * carries the client's status, a failed command carries the service's status and its text from
 * utilHelper's table, and an unusable reply carries InvalidReply through JsonUtils. OpenConnection
 * is called on every run, and it reuses an open connection.
 */
using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Client.Exceptions;
using Ixvevo.Bridge.Logging;
using System;
using System.Diagnostics.Tracing;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Client.Utils
{
    public static class RpcClientUtil
    {
        /// <summary>
        /// Checks run in order: client, helper, connection open, command status. A failed open is
        /// logged at Error level, a failed command at Warning; the result is read from "result".
        /// </summary>
        public static async Task<T> RunCustomCapabilityCommandAsync<T>(RpcClient client, UtilHelper utilHelper, IHsaEventSource logger, string serviceName, string message, uint command)
        {
            string methodName = "RunCustomCapabilityCommandAsync";

            if (client == null)
            {
                throw NullArgument(methodName, nameof(client));
            }

            if (utilHelper == null)
            {
                throw NullArgument(methodName, nameof(utilHelper));
            }

            int statusInt = client.OpenConnection();
            if (statusInt != (int)HsaClientErrors.Success)
            {
                // The message is null, so GenerateException takes the text from GetErrorText for
                // this status.
                throw utilHelper.GenerateException(methodName, null, null, statusInt, EventLevel.Error);
            }

            // No progress callback is passed, so any progress lines the service sends are dropped.
            RpcClientResult outputResult = await client.ExecuteCommandAsync(serviceName, command, message);
            if (outputResult.Status != (int)HsaClientErrors.Success)
            {
                // A connection closed mid-command also lands here with status 1, which the table
                // lacks, giving the text "client error NotConnected".
                throw utilHelper.GenerateException(methodName, utilHelper.GetErrorText(outputResult.Status), null, outputResult.Status, EventLevel.Warning);
            }

            // The logger passed in here, not the one inside utilHelper, logs a reply that cannot
            // be read.
            return JsonUtils.GetResultFromResponse<T>(logger, methodName, outputResult, "result");
        }

        private static HsaClientException NullArgument(string methodName, string argumentName)
        {
            ArgumentNullException innerException = new ArgumentNullException(argumentName);
            // The status is 0, the value of Success, and the exception is logged through
            // SystemInformationEventSource.Log rather than through the caller's logger.
            return UtilHelper.GenerateExceptionStatic(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
        }
    }
}

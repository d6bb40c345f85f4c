using Ixvevo.Bridge.Client.Error;
using Ixvevo.Bridge.Client.Exceptions;
using Ixvevo.Bridge.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Client.Utils
{
    /// <summary>
    /// Turns a failure into a logged HsaClientException, taking the text from a service's table of
    /// error texts when none is given.
    /// </summary>
    public sealed class UtilHelper
    {
        private readonly IHsaEventSource logger;
        private readonly Dictionary<int, string> errorMessages;

        public UtilHelper(IHsaEventSource logger, Dictionary<int, string> errorMessages)
        {
            this.logger = logger;
            this.errorMessages = errorMessages;
        }

        public HsaClientException GenerateException(string methodName, string message, Exception innerException, int status, EventLevel level)
        {
            return GenerateException(logger, methodName, message ?? GetErrorText(status), innerException, status, level);
        }

        public static HsaClientException GenerateExceptionStatic(string methodName, string message, Exception innerException, int status, EventLevel level)
        {
            return GenerateException(SystemInformationEventSource.Log, methodName, message, innerException, status, level);
        }

        /// <summary>
        /// A code that the table lacks is one of the client's own statuses, named by its enum.
        /// </summary>
        public string GetErrorText(int status)
        {
            return errorMessages.TryGetValue(status, out string text) ? text : "client error " + (HsaClientErrors)status;
        }

        private static HsaClientException GenerateException(IHsaEventSource logger, string methodName, string message, Exception innerException, int status, EventLevel level)
        {
            logger.LogMessage(level, methodName, status, message);
            return new HsaClientException(status, message, innerException);
        }
    }
}

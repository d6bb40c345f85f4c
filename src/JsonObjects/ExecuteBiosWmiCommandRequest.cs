/*
 * Builds and validates the JSON body for the raw BIOS WMI command that WMIHelper serializes and
 * sends. The constructor rejects the input it can check locally, throwing an exception built by
 * UtilHelper before any connection is opened. Only a fully valid request gets its properties set.
 */
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Ixvevo.Bridge.Client.Utils;
using Ixvevo.Bridge.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.JsonObjects
{
    public sealed class ExecuteBiosWmiCommandRequest
    {
        [JsonProperty(PropertyName = Constants.CommandJsonName)]
        public int Command { get; set; }

        [JsonProperty(PropertyName = Constants.CommandTypeJsonName)]
        public int CommandType { get; set; }

        [JsonProperty(PropertyName = Constants.InputDataSizeJsonName)]
        public int InputDataSize { get; set; }

        [JsonProperty(PropertyName = Constants.InputDataJsonName)]
        public byte[] InputData { get; set; }

        [JsonProperty(PropertyName = Constants.ReturnDataSizeJsonName)]
        public int ReturnDataSize { get; set; }

        public ExecuteBiosWmiCommandRequest(int inCommand, int inCommandType, int inInputDataSize, byte[] inInputData, int inReturnDataSize)
        {
            string methodName = nameof(ExecuteBiosWmiCommandRequest);
            UtilHelper utilHelper = new UtilHelper(SystemInformationEventSource.Log, WMIServiceErrors.ErrorMessages);

            // Null data is allowed only when the size is 0. A non-zero size with data of a
            // different length is not checked here. The exception carries code 0 rather than a
            // WMIServiceErrors code.
            if ((inInputDataSize != 0) && (inInputData == null))
            {
                ArgumentNullException innerException = new ArgumentNullException(nameof(InputData));
                throw utilHelper.GenerateException(methodName, innerException.Message, innerException, 0, EventLevel.Warning);
            }

            // Return data size should be either 0, 4, 128, 1024, or 4096

            switch (inReturnDataSize)
            {
                // Properties are set only in this branch; for example, a size of 256 falls to
                // default and throws with none of them assigned.
                case 0:
                case 4:
                case 128:
                case 1024:
                case 4096:
                    Command = inCommand;
                    CommandType = inCommandType;
                    InputDataSize = inInputDataSize;
                    InputData = inInputData;
                    ReturnDataSize = inReturnDataSize;
                    break;

                default:
                    throw utilHelper.GenerateException(methodName, WMIServiceErrors.ErrorMessages[WMIServiceErrors.ReturnDataSizeInvalidError], null, WMIServiceErrors.ReturnDataSizeInvalidError, EventLevel.Warning);
            }
        }
    }
}

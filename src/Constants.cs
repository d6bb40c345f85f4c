/*
 * Holds the JSON property names that the request objects put on their JsonProperty attributes, so
 * each key sent to the WMI service is spelled in one place. Changing a value here changes the wire
 * format of every request that uses it.
 */
namespace Ixvevo.Bridge.Client.SDKs.WMISDK
{
    internal class Constants
    {
        public const string CommandJsonName = "command";
        public const string CommandTypeJsonName = "commandType";
        public const string InputDataSizeJsonName = "inputDataSize";
        public const string InputDataJsonName = "inputData";
        public const string ReturnDataSizeJsonName = "returnDataSize";
        public const string ReturnDataJsonName = "returnData";
        public const string ReturnCodeJsonName = "returnCode";
        public const string PropertyJsonName = "property";
        public const string WmiClassJsonName = "wmiClass";
        public const string FilterJsonName = "filter";
        public const string WmiNamespaceJsonName = "wmiNamespace";
        public const string FilterEventJsonName = "filterEvent";
        public const string NameJsonName = "name";
        public const string ValueJsonName = "value";
        /// <summary>
        /// Both SetBiosSettingRequest.AC and SetBiosSystemDefaultsRequest.AC serialize under this
        /// key.
        /// </summary>
        public const string ACJsonName = "password";
    }
}

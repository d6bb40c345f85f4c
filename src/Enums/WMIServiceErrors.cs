/*
 * Defines the error codes the WMI service reports and the text for each. Every code is computed
 * once, during type initialization, by ErrorParser.ServiceApplicationErrorCode from a small index.
 * ErrorMessages maps those computed codes to messages. The request constructors and WMIHelper hand
 * ErrorMessages to UtilHelper to build exceptions, and ExecuteBiosWmiCommandRequest reads one
 * message from it directly. Because the dictionary is keyed by the computed values, it must be
 * declared after the code fields so that they are set before it is built.
 */
using Ixvevo.Bridge.Client.Error;
using System.Collections.Generic;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.Enums
{
    /// <summary>
    /// Holds only static members; the public constructor below creates an instance with no state of
    /// its own.
    /// </summary>
    public sealed class WMIServiceErrors
    {
        #region SUCCESS RESPONSES
        /// <summary>
        /// Index 0, the success code, is the one code that has no text in ErrorMessages.
        /// </summary>
        public static int HpHsaSuccess = ErrorParser.ServiceApplicationErrorCode(0);
        #endregion

        #region ERROR RESPONSES
        /// <summary>
        /// Each error takes the next index from 1 to 28; two fields given the same index would
        /// produce the same key in ErrorMessages.
        /// </summary>
        public static int FunctionNotFoundError = ErrorParser.ServiceApplicationErrorCode(1);
        public static int InternalError = ErrorParser.ServiceApplicationErrorCode(2);
        public static int CommandNullError = ErrorParser.ServiceApplicationErrorCode(3);
        public static int CommandTypeNullError = ErrorParser.ServiceApplicationErrorCode(4);
        public static int InputDataSizeNullError = ErrorParser.ServiceApplicationErrorCode(5);
        public static int InputDataNullError = ErrorParser.ServiceApplicationErrorCode(6);
        public static int InputDataInvalidError = ErrorParser.ServiceApplicationErrorCode(7);
        public static int ReturnDataSizeNullError = ErrorParser.ServiceApplicationErrorCode(8);
        /// <summary>
        /// ExecuteBiosWmiCommandRequest raises this code when the return size is not 0, 4, 128,
        /// 1024 or 4096. Its message text below lists the same sizes, so the two must change
        /// together.
        /// </summary>
        public static int ReturnDataSizeInvalidError = ErrorParser.ServiceApplicationErrorCode(9);
        public static int BiosWmiEventNotificationAlreadyRegisteredError = ErrorParser.ServiceApplicationErrorCode(10);
        public static int BiosWmiEventNotificationNotRegisteredError = ErrorParser.ServiceApplicationErrorCode(11);
        public static int GetWmiPropertyNullError = ErrorParser.ServiceApplicationErrorCode(12);
        public static int GetWmiPropertyInvalidError = ErrorParser.ServiceApplicationErrorCode(13);
        public static int GetWmiClassNullError = ErrorParser.ServiceApplicationErrorCode(14);
        public static int GetWmiClassInvalidError = ErrorParser.ServiceApplicationErrorCode(15);
        public static int GetWmiFilterInvalidError = ErrorParser.ServiceApplicationErrorCode(16);
        public static int GetWmiNamespaceNullError = ErrorParser.ServiceApplicationErrorCode(17);
        public static int GetWmiNamespaceInvalidError = ErrorParser.ServiceApplicationErrorCode(18);
        public static int BiosWmiFilterEventInvalidError = ErrorParser.ServiceApplicationErrorCode(19);
        public static int SetBiosSettingNameNullError = ErrorParser.ServiceApplicationErrorCode(20);
        public static int SetBiosSettingValueNullError = ErrorParser.ServiceApplicationErrorCode(21);
        public static int FailedToParseJsonError = ErrorParser.ServiceApplicationErrorCode(22);
        public static int OverMaxOutputMessageSizeError = ErrorParser.ServiceApplicationErrorCode(23);
        public static int NotImplementedOnThisOS = ErrorParser.ServiceApplicationErrorCode(24);
        public static int SMBiosRequestTypeUnknownError = ErrorParser.ServiceApplicationErrorCode(25);
        public static int SMBiosRequestIndexNotSupportError = ErrorParser.ServiceApplicationErrorCode(26);
        public static int HpAcpiCreateFileError = ErrorParser.ServiceApplicationErrorCode(27);
        public static int HpAcpiDeviceIoControlError = ErrorParser.ServiceApplicationErrorCode(28);
        #endregion

        #region ERROR MESSAGES
        /// <summary>
        /// The collection initializer calls Dictionary.Add for each pair. If any two computed codes
        /// were equal, Add would throw and the type initializer would fail, so every later use of
        /// WMIServiceErrors would throw TypeInitializationException. A lookup with the indexer
        /// throws KeyNotFoundException for any code not listed here, including HpHsaSuccess.
        /// </summary>
        public static Dictionary<int, string> ErrorMessages = new Dictionary<int, string>
        {
            {FunctionNotFoundError, "function is not supported"},
            {InternalError, "internal service error"},
            {CommandNullError, "unable to do operation with null command"},
            {CommandTypeNullError, "unable to do operation with null command type"},
            {InputDataSizeNullError, "unable to do operation with null input data size"},
            {InputDataNullError, "unable to do operation with null input data"},
            {InputDataInvalidError, "input data is invalid, such input data and input data size are inconsistent"},
            {ReturnDataSizeNullError, "unable to do operation with null return data size"},
            {ReturnDataSizeInvalidError, "return data size is invalid, the size must be 0, 4, 128, 1024, or 4096"},
            {BiosWmiEventNotificationAlreadyRegisteredError, "BIOS event notification is already registered"},
            {BiosWmiEventNotificationNotRegisteredError, "BIOS event notification is not registered"},
            {GetWmiPropertyNullError, "unable to do operation with null property name"},
            {GetWmiPropertyInvalidError, "property name is invalid"},
            {GetWmiClassNullError, "unable to do operation with null WMI class name"},
            {GetWmiClassInvalidError, "WMI class name is invalid"},
            {GetWmiFilterInvalidError, "filter for querying WMI is invalid"},
            {GetWmiNamespaceNullError, "unable to do operation with null WMI namespace"},
            {GetWmiNamespaceInvalidError, "WMI namespace is invalid"},
            {BiosWmiFilterEventInvalidError, "specified BIOS event id for filtering is invalid"},
            {SetBiosSettingNameNullError, "unable to do operation with null name"},
            {SetBiosSettingValueNullError, "unable to do operation with null value"},
            {FailedToParseJsonError, "The sent JSON message was invalid or had an unexpected format"},
            {OverMaxOutputMessageSizeError, "Output message is larger than max output message size"},
            {NotImplementedOnThisOS, "Not implementednon this OS"},
            {SMBiosRequestTypeUnknownError, "Requested SMBios structure type is unknown"},
            {SMBiosRequestIndexNotSupportError, "Requested index of the SMBios structure is not supported"},
            {HpAcpiCreateFileError, "HP ACPI Create File Error"},
            {HpAcpiDeviceIoControlError, "HP ACPI Device IO Control Error"}
        };
        #endregion

        #region MISCELLANEOUS RESPONSES
        public WMIServiceErrors() { }
        #endregion
        #region MISCELLANEOUS ERROR MESSAGES
        /// <summary>
        /// These are plain message strings kept apart from ErrorMessages; they have no numeric code
        /// and are not keys in that dictionary.
        /// </summary>
        public const string ResultEmptyErrorMessage = "result message is empty";
        public const string ResultDeserializeErrorMessage = "unable to deserialize result object";
        public const string ResultBadFormatMessage = "unable to retrieve result";
        #endregion
    }
}

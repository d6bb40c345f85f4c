/*
 * Maps the integer results of registering and unregistering BIOS WMI event notification to
 * readable text. Both operations report codes 0 through 3, so the register and unregister codes
 * overlap and each set gets its own dictionary. A caller must pick the dictionary that matches the
 * call it made.
 */
using System.Collections.Generic;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.Enums
{
    public sealed class BiosWmiEventNotificationResult
    {
        #region REGISTER RESPONSES
        /// <summary>
        /// These are static fields rather than constants, so the dictionaries below read their
        /// values during type initialization.
        /// </summary>
        public static int EventListeningStopped = 0;
        public static int SpecifiedEventIdWasAdded = 1;
        public static int ChangedToAllEventsListening = 2;
        public static int SpecifiedEventIdIsAlreadyRegistered = 3;
        #endregion

        #region UNREGISTER RESPONSES
        public static int RequestedStopEventListening = 0;
        public static int SpecifiedEventIdWasRemoved = 1;
        public static int BiosEventNotificationNotRegistered = 2;
        public static int SpecifiedEventIdIsNotRegistered = 3;
        #endregion

        #region COMBINED-RESULT RESPONSES
        /// <summary>
        /// Texts for the register codes; the unregister codes reuse 0 to 3, so their texts stand in
        /// UnregisterResultMessages.
        /// </summary>
        public static Dictionary<int, string> ResultMessages = new Dictionary<int, string>
        {
            [EventListeningStopped] = "Event Listening Stopped",
            [SpecifiedEventIdWasAdded] = "Specified Event Id Was Added",
            [ChangedToAllEventsListening] = "Changed To All Events Listening",
            [SpecifiedEventIdIsAlreadyRegistered] = "Specified Event Id Is Already Registered"
        };

        /// <summary>
        /// Static fields initialize in text order, so the code fields above already hold 0 to 3
        /// when this indexer initializer runs. If it were placed before them, every key would read
        /// 0 and each assignment would overwrite the last, leaving one entry.
        /// </summary>
        public static Dictionary<int, string> UnregisterResultMessages = new Dictionary<int, string>
        {
            [RequestedStopEventListening] = "Requested Stop Event Listening",
            [SpecifiedEventIdWasRemoved] = "Specified Event Id Was Removed",
            [BiosEventNotificationNotRegistered] = "Bios Event Notification Not Registered",
            [SpecifiedEventIdIsNotRegistered] = "Specified Event Id Is Not Registered"
        };
        #endregion
    }
}

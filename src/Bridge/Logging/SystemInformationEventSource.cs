using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Logging
{
    /// <summary>
    /// The client's event source; an EventListener or a trace tool sees each message at the level
    /// that it was logged at.
    /// </summary>
    [EventSource(Name = "Ixvevo-Bridge-SystemInformation")]
    public sealed class SystemInformationEventSource : EventSource, IHsaEventSource
    {
        public static SystemInformationEventSource Log { get; } = new SystemInformationEventSource();

        private SystemInformationEventSource()
        {
        }

        [NonEvent]
        public void LogMessage(EventLevel level, string methodName, int status, string message)
        {
            if (IsEnabled(level, EventKeywords.All))
            {
                Write("ClientMessage", new EventSourceOptions { Level = level }, new { MethodName = methodName, Status = status, Message = message });
            }
        }
    }
}

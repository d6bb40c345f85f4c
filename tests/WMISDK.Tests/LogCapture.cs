/*
 * Records every event, at all levels, from the Ixvevo-Bridge-SystemInformation source into a
 * thread-safe queue that tests read after acting; disposing the listener ends the recording.
 */
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Client.SDKs.WMISDK.Tests
{
    /// <summary>
    /// Collects what the client logs while it lives.
    /// </summary>
    internal sealed class LogCapture : EventListener
    {
        public ConcurrentQueue<EventWrittenEventArgs> Events { get; } = new ConcurrentQueue<EventWrittenEventArgs>();

        protected override void OnEventSourceCreated(EventSource eventSource)
        {
            // Other sources are never enabled, so Events holds only this source's events.
            if (eventSource.Name == "Ixvevo-Bridge-SystemInformation")
            {
                EnableEvents(eventSource, EventLevel.Verbose);
            }
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            Events.Enqueue(eventData);
        }
    }
}

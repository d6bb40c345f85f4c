using System.Diagnostics.Tracing;

namespace Ixvevo.Bridge.Logging
{
    /// <summary>
    /// Where the client's helpers log the failures that they turn into exceptions.
    /// </summary>
    public interface IHsaEventSource
    {
        void LogMessage(EventLevel level, string methodName, int status, string message);
    }
}

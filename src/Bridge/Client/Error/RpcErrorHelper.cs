using System.Collections.Generic;

namespace Ixvevo.Bridge.Client.Error
{
    /// <summary>
    /// Holds a service's table of error texts, keyed by the codes that ErrorParser builds.
    /// </summary>
    public sealed class RpcErrorHelper
    {
        private readonly Dictionary<int, string> errorMessages;

        public RpcErrorHelper(Dictionary<int, string> errorMessages)
        {
            this.errorMessages = errorMessages;
        }
    }
}

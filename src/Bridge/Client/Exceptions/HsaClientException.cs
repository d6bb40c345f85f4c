using System;

namespace Ixvevo.Bridge.Client.Exceptions
{
    /// <summary>
    /// A failed client call; Status holds the client's or the service's code.
    /// </summary>
    public class HsaClientException : Exception
    {
        public int Status { get; }

        public HsaClientException(int status, string message, Exception innerException = null) : base(message, innerException)
        {
            Status = status;
        }
    }
}

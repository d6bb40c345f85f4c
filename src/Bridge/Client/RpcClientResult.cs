using Ixvevo.Bridge.Client.Error;

namespace Ixvevo.Bridge.Client
{
    /// <summary>
    /// A command's final status and reply message; a new one stands for a command that never
    /// reached the service.
    /// </summary>
    public class RpcClientResult
    {
        public int Status = (int)HsaClientErrors.NotConnected;
        public string Message;
    }
}

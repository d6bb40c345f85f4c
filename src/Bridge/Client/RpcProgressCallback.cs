namespace Ixvevo.Bridge.Client
{
    /// <summary>
    /// Gets each message that the service sends while a command runs.
    /// </summary>
    public delegate void RpcProgressCallback(string message);
}

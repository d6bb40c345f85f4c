namespace Ixvevo.Bridge.Client.Error
{
    /// <summary>
    /// Statuses that the client reports itself; service codes come from ErrorParser and never
    /// clash with these.
    /// </summary>
    public enum HsaClientErrors
    {
        Success = 0,
        NotConnected = 1,
        InvalidReply = 2
    }
}

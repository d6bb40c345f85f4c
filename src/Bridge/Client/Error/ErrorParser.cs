namespace Ixvevo.Bridge.Client.Error
{
    /// <summary>
    /// Builds a service's codes from small indices: index 0 is success, the others lie above the
    /// client's own statuses.
    /// </summary>
    public static class ErrorParser
    {
        private const int ServiceApplicationErrorBase = 0x1000;

        public static int ServiceApplicationErrorCode(int index)
        {
            if (index == 0)
            {
                return (int)HsaClientErrors.Success;
            }

            return ServiceApplicationErrorBase + index;
        }
    }
}

/*
 * Numbers each WMI service operation; WMIHelper casts a member to uint and sends it as the command
 * id with the request.
 */
namespace Ixvevo.Bridge.Client.SDKs.WMISDK.Enums
{
    internal enum WMIServiceCommands
    {
        ExecuteBiosWmiCommand = 0x00000002,
        RegisterBiosWmiEventNotification = 0x00000004,
        UnregisterBiosWmiEventNotification = 0x00000008,
        GetWmiPropertyValue = 0x00000010,
        GetWmiPropertyMultiValues = 0x00000020,
        SetBiosSetting = 0x00000040,
        SetBiosSystemDefaults = 0x00000080,
        GetWmiClassObjectText = 0x00000100
    }
}

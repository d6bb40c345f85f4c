/*
 * Drives the WMIHelper calls in order, printing each result: it reads WMI properties, prints a
 * class's object text through a callback, changes BIOS settings one at a time and as a batch with
 * the password from the first argument, and restores the defaults. It then runs a raw BIOS command
 * both awaited and blocking, and listens for BIOS events until Enter is pressed.
 * CloseWMIConnection is called once, after all other calls.
 */
using Ixvevo.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

// Uses WMIHelper as a caller would. The first argument is the BIOS setup password.
string password = args.Length > 0 ? args[0] : "";

Console.WriteLine("OS caption: " + await WMIHelper.GetWmiPropertyValueAsync<string>("Caption", "Win32_OperatingSystem"));
Console.WriteLine("Disk sizes: " + (await WMIHelper.GetWmiPropertyMultiValuesAsync<JArray>("Size", "Win32_LogicalDisk", "DriveType = '3'")).ToString(Newtonsoft.Json.Formatting.None));

// The callback prints the text as it is delivered; the returned result is read only for its Status
// and Message.
var textResult = await WMIHelper.GetWmiClassObjectTextAsync(text => Console.WriteLine(text), "Win32_LogicalDisk");
Console.WriteLine("Class object text: status " + textResult.Status + ", " + textResult.Message);

Console.WriteLine("Set Boot Mode to Legacy: return code " + await WMIHelper.SetBiosSettingAsync("Boot Mode", "Legacy", password));
var settings = new Dictionary<string, string> { ["Secure Boot"] = "Disable", ["Wake On LAN"] = "Boot to Network" };
foreach (string line in await WMIHelper.SetBiosSettingAsync(settings, password))
{
    Console.WriteLine("Set " + line);
}
// The same query runs before and after the restore, so the two lines show what the defaults
// changed.
Console.WriteLine("Boot Mode now: " + await WMIHelper.GetWmiPropertyValueAsync<string>("CurrentValue", "BIOSSetting", "Name = 'Boot Mode'", "ROOT\\WMI"));
Console.WriteLine("Restore defaults: return code " + await WMIHelper.SetBiosSystemDefaultsAsync(password));
Console.WriteLine("Boot Mode now: " + await WMIHelper.GetWmiPropertyValueAsync<string>("CurrentValue", "BIOSSetting", "Name = 'Boot Mode'", "ROOT\\WMI"));

byte[] input = { 1, 2, 3 };
// The third argument is the input's length, here 3; the blocking call below passes 0 with null
// data.
Console.WriteLine("BIOS command (async): " + (await WMIHelper.ExecuteBiosWmiCommandAsync(0x20008, 1, input.Length, input, 4)).ToString(Newtonsoft.Json.Formatting.None));
Console.WriteLine("BIOS command (blocking): " + WMIHelper.ExecuteBiosWmiCommand(0x20008, 1, 0, null, 4).ToString(Newtonsoft.Json.Formatting.None));

// Not awaited here: the task stays open while events arrive and is awaited only after the stop
// request, so its result prints last.
var listening = WMIHelper.StartBiosEventListeningAsync<int>(message => Console.WriteLine("BIOS event: " + message));
Console.WriteLine("Listening for BIOS events; type an event id into the stand-in. Press Enter here to stop.");
Console.ReadLine();
Console.WriteLine("Stop listening: result " + await WMIHelper.StopBiosEventListeningAsync<int>());
Console.WriteLine("Listening ended: result " + await listening);

WMIHelper.CloseWMIConnection();
Console.WriteLine("Connection closed.");

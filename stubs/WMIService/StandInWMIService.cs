// Stand-in for the real host's WMIService, which reads WMI and drives the BIOS: this one serves the
// pipe MelveVikRpcEndpoint from the data in wmi-data.json, and raises a BIOS event for each id typed
// into its console. It is not the real service.
using Ixvevo.Bridge.Client.SDKs.WMISDK.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Stubs.WMIService
{
    public sealed class StandInWMIService
    {
        public const string EndpointName = "MelveVikRpcEndpoint";
        private const string ServiceName = "WMIService";
        private const string SettingNamespace = "ROOT\\WMI";
        private const string SettingClass = "BIOSSetting";
        private const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;

        // Return codes of a BIOS setting change.
        private const int Applied = 0;
        private const int NotSupported = 1;
        private const int InvalidParameter = 5;
        private const int AccessDenied = 6;

        // The status of a register that stays in flight: nothing is answered yet.
        private const int Pending = -1;

        /// <summary>
        /// Accepts a single Property = 'value' test, matched as exact text; a WQL where clause in a
        /// WMI query also allows AND, OR and other comparison operators.
        /// </summary>
        private static readonly Regex FilterPattern = new Regex(@"^\s*(\w+)\s*=\s*'([^']*)'\s*$");

        private readonly JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "wmi-data.json")));
        private readonly object sync = new object();
        private (StreamWriter Writer, int Id) listener;
        private HashSet<int> eventFilter;

        public static void Main()
        {
            StandInWMIService service = new StandInWMIService();
            service.Start();
            Console.WriteLine("Stand-in WMIService serving " + EndpointName + ". Type a BIOS event id and Enter to raise that event.");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (int.TryParse(line, out int eventId))
                {
                    Console.WriteLine(service.RaiseBiosEvent(eventId) ? "BIOS event " + eventId + " sent" : "nobody listens for BIOS event " + eventId);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on the pipe before it returns, then serves each connection in the background.
        /// </summary>
        public void Start()
        {
            NamedPipeServerStream pipe = NewPipe();
            Task.Run(async () =>
            {
                while (true)
                {
                    await pipe.WaitForConnectionAsync();
                    NamedPipeServerStream connected = pipe;
                    _ = Task.Run(() => ServeAsync(connected));
                    pipe = NewPipe();
                }
            });
        }

        /// <summary>
        /// Sends the event to the listening register, when it listens for that id.
        /// </summary>
        public bool RaiseBiosEvent(int eventId)
        {
            lock (sync)
            {
                if (listener.Writer == null || (eventFilter != null && !eventFilter.Contains(eventId)))
                {
                    return false;
                }
                Send(listener.Writer, new JObject { ["id"] = listener.Id, ["progress"] = new JObject { ["eventId"] = eventId }.ToString(Formatting.None) });
                return true;
            }
        }

        private static NamedPipeServerStream NewPipe()
        {
            return new NamedPipeServerStream(EndpointName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private async Task ServeAsync(NamedPipeServerStream pipe)
        {
            StreamWriter writer = new StreamWriter(pipe) { AutoFlush = true };
            try
            {
                StreamReader reader = new StreamReader(pipe);
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    Handle(writer, JObject.Parse(line));
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
            }

            lock (sync)
            {
                if (listener.Writer == writer)
                {
                    listener = default;
                }
            }
            pipe.Dispose();
        }

        private void Handle(StreamWriter writer, JObject request)
        {
            int id = (int)request["id"];
            int command = (int)request["command"];
            int status = WMIServiceErrors.FunctionNotFoundError;
            JToken result = null;

            if ((string)request["service"] == ServiceName && Enum.IsDefined(typeof(WMIServiceCommands), command))
            {
                try
                {
                    JObject message = JObject.Parse((string)request["message"]);
                    lock (sync)
                    {
                        status = Run((WMIServiceCommands)command, message, writer, id, out result);
                    }
                }
                catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException)
                {
                    status = WMIServiceErrors.FailedToParseJsonError;
                }
            }

            if (status != Pending)
            {
                Reply(writer, id, status, result);
            }
        }

        private int Run(WMIServiceCommands command, JObject message, StreamWriter writer, int id, out JToken result)
        {
            result = null;
            int status;
            switch (command)
            {
                case WMIServiceCommands.GetWmiPropertyValue:
                case WMIServiceCommands.GetWmiPropertyMultiValues:
                    status = FindInstances(message, out JArray instances, out List<JObject> passing);
                    string property = (string)message["property"];
                    if (status == 0 && !instances.Children<JObject>().Any(instance => instance.GetValue(property, IgnoreCase) != null))
                    {
                        return WMIServiceErrors.GetWmiPropertyInvalidError;
                    }
                    JToken[] values = passing.Select(instance => instance.GetValue(property, IgnoreCase)).ToArray();
                    result = command == WMIServiceCommands.GetWmiPropertyMultiValues ? new JArray(values) : values.FirstOrDefault();
                    return status;

                case WMIServiceCommands.GetWmiClassObjectText:
                    status = FindInstances(message, out _, out passing);
                    foreach (JObject instance in passing)
                    {
                        string text = "instance of " + message["wmiClass"] + "\n{\n" + string.Concat(instance.Properties().Select(p => "\t" + p.Name + " = " + p.Value.ToString(Formatting.None) + ";\n")) + "};";
                        Send(writer, new JObject { ["id"] = id, ["progress"] = text });
                    }
                    result = passing.Count;
                    return status;

                case WMIServiceCommands.SetBiosSetting:
                    result = SetSetting((string)message["name"], (string)message["value"], (string)message["password"]);
                    return 0;

                case WMIServiceCommands.SetBiosSystemDefaults:
                    result = AccessDenied;
                    if ((string)message["password"] == (string)data["password"])
                    {
                        foreach (JObject setting in Settings())
                        {
                            setting["CurrentValue"] = setting["DefaultValue"];
                        }
                        result = Applied;
                    }
                    return 0;

                case WMIServiceCommands.ExecuteBiosWmiCommand:
                    byte[] input = message["inputData"]?.ToObject<byte[]>() ?? Array.Empty<byte>();
                    if ((int)message["inputDataSize"] != input.Length)
                    {
                        return WMIServiceErrors.InputDataInvalidError;
                    }
                    // The stand-in's BIOS echoes the input data, repeated or cut to the return size.
                    byte[] returnData = new byte[(int)message["returnDataSize"]];
                    for (int i = 0; i < returnData.Length && input.Length > 0; i++)
                    {
                        returnData[i] = input[i % input.Length];
                    }
                    result = new JObject { ["returnCode"] = 0, ["returnData"] = returnData };
                    return 0;

                case WMIServiceCommands.RegisterBiosWmiEventNotification:
                    return Register((int)message["filterEvent"], writer, id, out result);

                default:
                    result = Unregister((int)message["filterEvent"]);
                    return 0;
            }
        }

        /// <summary>
        /// The class's instances, and those that pass a filter of the form Property = 'value'.
        /// </summary>
        private int FindInstances(JObject message, out JArray instances, out List<JObject> passing)
        {
            instances = null;
            passing = new List<JObject>();
            if (!(((JObject)data["namespaces"]).GetValue((string)message["wmiNamespace"], IgnoreCase) is JObject wmiNamespace))
            {
                return WMIServiceErrors.GetWmiNamespaceInvalidError;
            }

            instances = wmiNamespace.GetValue((string)message["wmiClass"], IgnoreCase) as JArray;
            if (instances == null)
            {
                return WMIServiceErrors.GetWmiClassInvalidError;
            }

            string filter = (string)message["filter"];
            Match match = FilterPattern.Match(filter ?? "");
            if (filter != null && !match.Success)
            {
                return WMIServiceErrors.GetWmiFilterInvalidError;
            }

            passing = instances.Children<JObject>().Where(instance => filter == null || (string)instance.GetValue(match.Groups[1].Value, IgnoreCase) == match.Groups[2].Value).ToList();
            return 0;
        }

        private IEnumerable<JObject> Settings()
        {
            return data["namespaces"][SettingNamespace][SettingClass].Children<JObject>();
        }

        private int SetSetting(string name, string value, string password)
        {
            if (password != (string)data["password"])
            {
                return AccessDenied;
            }

            JObject setting = Settings().FirstOrDefault(s => string.Equals((string)s["Name"], name, IgnoreCase));
            if (setting == null)
            {
                return NotSupported;
            }

            if (!setting["PossibleValues"].Values<string>().Contains(value))
            {
                return InvalidParameter;
            }

            setting["CurrentValue"] = value;
            return Applied;
        }

        /// <summary>
        /// The first register stays in flight while listening; later ones change the event filter
        /// (null: every event) and are answered at once.
        /// </summary>
        private int Register(int eventId, StreamWriter writer, int id, out JToken result)
        {
            result = null;
            if (listener.Writer == null)
            {
                listener = (writer, id);
                eventFilter = eventId == 0 ? null : new HashSet<int> { eventId };
                return Pending;
            }

            if (eventId == 0)
            {
                if (eventFilter == null)
                {
                    return WMIServiceErrors.BiosWmiEventNotificationAlreadyRegisteredError;
                }
                eventFilter = null;
                result = BiosWmiEventNotificationResult.ChangedToAllEventsListening;
            }
            else
            {
                result = eventFilter != null && eventFilter.Add(eventId) ? BiosWmiEventNotificationResult.SpecifiedEventIdWasAdded : BiosWmiEventNotificationResult.SpecifiedEventIdIsAlreadyRegistered;
            }
            return 0;
        }

        private int Unregister(int eventId)
        {
            if (listener.Writer == null)
            {
                return BiosWmiEventNotificationResult.BiosEventNotificationNotRegistered;
            }

            if (eventId == 0)
            {
                Reply(listener.Writer, listener.Id, 0, BiosWmiEventNotificationResult.EventListeningStopped);
                listener = default;
                return BiosWmiEventNotificationResult.RequestedStopEventListening;
            }

            return eventFilter != null && eventFilter.Remove(eventId) ? BiosWmiEventNotificationResult.SpecifiedEventIdWasRemoved : BiosWmiEventNotificationResult.SpecifiedEventIdIsNotRegistered;
        }

        private static void Reply(StreamWriter writer, int id, int status, JToken result)
        {
            string message = status == 0 ? new JObject { ["result"] = result ?? JValue.CreateNull() }.ToString(Formatting.None) : null;
            Send(writer, new JObject { ["id"] = id, ["status"] = status, ["message"] = message });
        }

        private static void Send(StreamWriter writer, JObject line)
        {
            lock (writer)
            {
                try
                {
                    writer.WriteLine(line.ToString(Formatting.None));
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }
        }
    }
}

/*
 * Sends JSON-line requests over one named pipe and matches the replies to their callers by id.
 * OpenConnection creates a Connection and starts its read loop in the background.
 * ExecuteCommandAsync numbers each request, registers it with the current Connection and awaits a
 * reply task, which the read loop completes when a line without progress arrives; progress lines
 * go to that request's callback and leave it pending. The client's lock guards which connection is
 * current, and each Connection's own lock guards its table of calls and its Closed flag; closing
 * completes every pending call with NotConnected.
 */
using Ixvevo.Bridge.Client.Error;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Ixvevo.Bridge.Client
{
    /// <summary>
    /// Client of one endpoint, a local named pipe. One connection carries many commands at once:
    /// each request is a JSON line {id, service, command, message}; the service answers with
    /// {id, progress} lines while the command runs and one {id, status, message} line at its end.
    /// </summary>
    public sealed class RpcClient
    {
        /// <summary>
        /// When no server instance accepts within this time, Connect throws TimeoutException and
        /// OpenConnection returns NotConnected.
        /// </summary>
        private const int ConnectTimeoutMilliseconds = 1000;

        private readonly string endpointName;
        private readonly object sync = new object();
        private Connection connection;
        /// <summary>
        /// Counts across connections, so a reconnect does not restart the ids;
        /// Interlocked.Increment wraps to int.MinValue after int.MaxValue.
        /// </summary>
        private int lastId;

        private RpcClient(string endpointName)
        {
            this.endpointName = endpointName;
        }

        /// <summary>
        /// Only creates the client; nothing connects until OpenConnection.
        /// </summary>
        public static RpcClient GetClientForEndpoint(string endpointName)
        {
            return new RpcClient(endpointName);
        }

        /// <summary>
        /// Connects unless a connection is open; NotConnected when nothing serves the endpoint.
        /// </summary>
        public int OpenConnection()
        {
            lock (sync)
            {
                // A connection whose read loop has ended is Closed and gets replaced; an open one
                // is reused, so callers may call this before every command.
                if (connection != null && !connection.Closed)
                {
                    return (int)HsaClientErrors.Success;
                }

                NamedPipeClientStream pipe = new NamedPipeClientStream(".", endpointName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    pipe.Connect(ConnectTimeoutMilliseconds);
                }
                catch (Exception e) when (e is TimeoutException || e is IOException)
                {
                    pipe.Dispose();
                    return (int)HsaClientErrors.NotConnected;
                }

                Connection opened = new Connection(pipe);
                // The field is set under the lock before the read loop starts; the loop's task is
                // not observed because it catches every exception itself and then closes.
                connection = opened;
                Task.Run(() => opened.ReadRepliesAsync());
                return (int)HsaClientErrors.Success;
            }
        }

        /// <summary>
        /// Closes the pipe; the commands still in flight end with NotConnected.
        /// </summary>
        public void CloseConnection()
        {
            Connection closing;
            lock (sync)
            {
                closing = connection;
                connection = null;
            }
            // Close runs outside the lock, so a new OpenConnection may already create the next
            // connection while this one is still failing its pending calls.
            closing?.Close();
        }

        /// <summary>
        /// Blocks the calling thread until the reply or the close; the awaits inside use
        /// ConfigureAwait(false), so they do not need the caller's context to finish.
        /// </summary>
        public int ExecuteCommand(string serviceName, uint command, string message, RpcProgressCallback callback, ref string outputMessage)
        {
            RpcClientResult result = ExecuteCommandAsync(serviceName, command, message, callback).GetAwaiter().GetResult();
            outputMessage = result.Message;
            return result.Status;
        }

        public async Task<RpcClientResult> ExecuteCommandAsync(string serviceName, uint command, string message, RpcProgressCallback callback = null)
        {
            Connection current;
            lock (sync)
            {
                // A snapshot: with no connection, or one that closes before Send registers the
                // call, the result below is a new RpcClientResult, NotConnected with a null
                // Message.
                current = connection;
            }

            int id = Interlocked.Increment(ref lastId);
            string request = new JObject { ["id"] = id, ["service"] = serviceName, ["command"] = command, ["message"] = message }.ToString(Formatting.None);
            Task<RpcClientResult> reply = current?.Send(id, request, callback);
            return reply == null ? new RpcClientResult() : await reply.ConfigureAwait(false);
        }

        private sealed class Connection
        {
            private readonly NamedPipeClientStream pipe;
            private readonly StreamWriter writer;
            /// <summary>
            /// One entry per request awaiting its final reply; it is removed when that reply
            /// arrives, or cleared with all others on Close.
            /// </summary>
            private readonly Dictionary<int, (TaskCompletionSource<RpcClientResult> Reply, RpcProgressCallback Callback)> calls = new Dictionary<int, (TaskCompletionSource<RpcClientResult>, RpcProgressCallback)>();

            public bool Closed { get; private set; }

            public Connection(NamedPipeClientStream pipe)
            {
                this.pipe = pipe;
                writer = new StreamWriter(pipe) { AutoFlush = true };
            }

            /// <summary>
            /// Writes the request and returns the task of its reply, or null when the connection is
            /// already closed.
            /// </summary>
            public Task<RpcClientResult> Send(int id, string request, RpcProgressCallback callback)
            {
                // Completion runs continuations asynchronously, so a caller's code never runs
                // inline on the read loop or inside Close, where it would hold up the next line.
                TaskCompletionSource<RpcClientResult> reply = new TaskCompletionSource<RpcClientResult>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (this)
                {
                    // The Closed check and the registration share Close's lock: a call is either
                    // registered before Close collects the pending ones, and so gets NotConnected,
                    // or sees Closed and returns null; none is left waiting.
                    if (Closed)
                    {
                        return null;
                    }
                    calls[id] = (reply, callback);
                }

                try
                {
                    // Requests from concurrent callers share one writer; the lock keeps their
                    // lines from interleaving.
                    lock (writer)
                    {
                        writer.WriteLine(request);
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // A failed write ends the whole connection, and Close completes this call's
                    // task too, so returning it still yields NotConnected.
                    Close();
                }
                return reply.Task;
            }

            public async Task ReadRepliesAsync()
            {
                try
                {
                    StreamReader reader = new StreamReader(pipe);
                    string line;
                    while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                    {
                        JObject reply = JObject.Parse(line);
                        int id = (int)reply["id"];
                        JToken progress = reply["progress"];
                        (TaskCompletionSource<RpcClientResult> Reply, RpcProgressCallback Callback) call;
                        lock (this)
                        {
                            // A line for an id with no entry, for example one already answered, is
                            // skipped.
                            if (!calls.TryGetValue(id, out call))
                            {
                                continue;
                            }
                            if (progress == null)
                            {
                                calls.Remove(id);
                            }
                        }

                        // The callback runs outside the lock on the read loop, so a slow callback
                        // delays every later reply on this connection.
                        if (progress != null)
                        {
                            call.Callback?.Invoke((string)progress);
                        }
                        else
                        {
                            call.Reply.TrySetResult(new RpcClientResult { Status = (int)reply["status"], Message = (string)reply["message"] });
                        }
                    }
                }
                catch (Exception)
                {
                    // A broken pipe, an unreadable line or a throwing callback ends the connection.
                }
                Close();
            }

            public void Close()
            {
                List<TaskCompletionSource<RpcClientResult>> pending = new List<TaskCompletionSource<RpcClientResult>>();
                lock (this)
                {
                    // Close can be reached from a failed Send and from the read loop; only the
                    // first call does the work.
                    if (Closed)
                    {
                        return;
                    }
                    Closed = true;
                    foreach (var call in calls.Values)
                    {
                        pending.Add(call.Reply);
                    }
                    calls.Clear();
                }

                // Disposing the pipe ends the read loop's pending read, and that loop's own Close
                // call then returns early.
                pipe.Dispose();
                foreach (TaskCompletionSource<RpcClientResult> reply in pending)
                {
                    reply.TrySetResult(new RpcClientResult());
                }
            }
        }
    }
}

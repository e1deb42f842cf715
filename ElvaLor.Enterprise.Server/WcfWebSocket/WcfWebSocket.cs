using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

using NLog;

namespace ElvaLor.Enterprise.Server.WcfWebSocket
{
    /// <summary>
    /// Real-time channel to the agents: a WebSocket listener (Kestrel) on one port of all local
    /// addresses, over TLS with the server certificate when there is one, plain otherwise. Any
    /// request path is accepted; a request that is not a WebSocket upgrade gets 400.
    /// <para>
    /// Framing: every WebSocket data message (binary; a text message is read the same way, as its
    /// bytes) is one client message. Its first byte is the <see cref="ClientMessageType"/> value,
    /// the remaining bytes are the payload:
    /// <list type="bullet">
    /// <item><c>SendGuid</c> (1): the agent's Guid, either as its 16 bytes
    /// (<see cref="Guid.ToByteArray"/> order) or as UTF-8 text in any format
    /// <see cref="Guid.TryParse(string, out Guid)"/> reads, e.g.
    /// <c>0f8fad5b-d9cb-469f-a165-70867728950e</c>. It must come first; it registers the connection
    /// under that Guid with an empty buffer.</item>
    /// <item><c>SetBuffer</c> (2): the payload replaces the agent's buffer.</item>
    /// <item><c>AppendBuffer</c> (3): the payload is appended to the agent's buffer.</item>
    /// </list>
    /// Buffer messages before <c>SendGuid</c>, unknown types and empty messages are logged and
    /// ignored. A message or a buffer above <see cref="MaxMessageSize"/> bytes closes the connection
    /// with <see cref="WebSocketCloseStatus.MessageTooBig"/>.
    /// </para>
    /// The registration ends when the connection closes; a new connection that sends the Guid of a
    /// registered agent replaces (and aborts) the older one.
    /// </summary>
    public static class WcfWebSocket
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Largest accepted message, and largest buffer an agent can build with AppendBuffer.
        /// </summary>
        private const int MaxMessageSize = 16 * 1024 * 1024;

        private const int ReceiveChunkSize = 16 * 1024;

        /// <summary>
        /// Connected agents by their Guid.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, AgentConnection> Agents = new ConcurrentDictionary<Guid, AgentConnection>();

        private static readonly object LockObj = new object();

        private static WebApplication webApp;

        /// <summary>
        /// One registered agent: its connection and the data it last sent with SetBuffer and
        /// AppendBuffer.
        /// </summary>
        private sealed class AgentConnection
        {
            private readonly MemoryStream buffer = new MemoryStream();

            public AgentConnection(Guid guid, WebSocket socket, IPAddress remoteAddress)
            {
                Guid = guid;
                Socket = socket;
                RemoteAddress = remoteAddress;
            }

            public Guid Guid { get; }

            public WebSocket Socket { get; }

            public IPAddress RemoteAddress { get; }

            /// <summary>
            /// Replaces (append == false) or extends the buffer. Returns false, leaving the buffer
            /// as it was, when the result would exceed MaxMessageSize.
            /// </summary>
            public bool WriteBuffer(ReadOnlySpan<byte> data, bool append)
            {
                lock (buffer)
                {
                    if ((append ? buffer.Length : 0) + data.Length > MaxMessageSize)
                    {
                        return false;
                    }

                    if (!append)
                    {
                        buffer.SetLength(0);
                    }

                    buffer.Write(data);
                    return true;
                }
            }
        }

        /// <summary>
        /// Starts the listener in the background and returns once the port is bound. Errors
        /// (e.g. the port is in use) are logged, not thrown. A second call does nothing.
        /// </summary>
        /// <param name="serverCertificate">Certificate (with private key) for TLS; null listens
        /// without TLS.</param>
        /// <param name="port">TCP port, bound on all local IPv4 and IPv6 addresses.</param>
        public static void Start(X509Certificate2 serverCertificate, int port)
        {
            lock (LockObj)
            {
                if (webApp != null)
                {
                    Logger.Warn("WebSocket listener is already started");
                    return;
                }

                try
                {
                    var certificate = serverCertificate;
                    if (certificate != null && OperatingSystem.IsWindows())
                    {
                        // SslStream on Windows cannot use an ephemeral key loaded from PEM, as in
                        // Program.CreateHostBuilder.
                        certificate = X509CertificateLoader.LoadPkcs12(serverCertificate.Export(X509ContentType.Pfx), null);
                    }

                    // The empty builder reads no configuration files or environment URLs and adds
                    // no logging providers, so it touches nothing of the main host.
                    var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
                    builder.WebHost.UseKestrel(options =>
                    {
                        options.ListenAnyIP(port, listenOptions =>
                        {
                            if (certificate != null)
                            {
                                listenOptions.UseHttps(certificate);
                            }
                        });
                    });

                    var app = builder.Build();
                    app.UseWebSockets();
                    app.Run(HandleRequestAsync);

                    app.StartAsync().GetAwaiter().GetResult();
                    webApp = app;

                    Logger.Info("WebSocket listener started on port {0} ({1})", port, certificate != null ? "TLS" : "no TLS");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to start WebSocket listener on port {0}", port);
                }
            }
        }

        private static async Task HandleRequestAsync(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            var remoteAddress = context.Connection.RemoteIpAddress;
            AgentConnection agent = null;

            try
            {
                using var socket = await context.WebSockets.AcceptWebSocketAsync();
                Logger.Debug("WebSocket connection from {0}", remoteAddress);

                var chunk = new byte[ReceiveChunkSize];
                using var message = new MemoryStream();

                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(chunk), context.RequestAborted);

                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        break;
                    }

                    if (message.Length + result.Count > MaxMessageSize)
                    {
                        Logger.Warn("WebSocket message from {0} exceeds {1} bytes, closing", remoteAddress, MaxMessageSize);
                        await socket.CloseOutputAsync(WebSocketCloseStatus.MessageTooBig, null, CancellationToken.None);
                        break;
                    }

                    message.Write(chunk, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }

                    var data = new ReadOnlyMemory<byte>(message.GetBuffer(), 0, (int)message.Length);
                    if (!HandleMessage(socket, remoteAddress, data.Span, ref agent))
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.MessageTooBig, null, CancellationToken.None);
                        break;
                    }

                    message.SetLength(0);
                }
            }
            catch (Exception ex) when (ex is WebSocketException || ex is OperationCanceledException || ex is IOException)
            {
                // The agent went away without a close handshake, or the listener is stopping.
                Logger.Debug("WebSocket connection from {0} ended: {1}", remoteAddress, ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "WebSocket connection from {0} failed", remoteAddress);
            }
            finally
            {
                Unregister(agent);
            }
        }

        /// <summary>
        /// Handles one complete client message. Returns false when the connection must be closed
        /// because the agent's buffer would grow above MaxMessageSize.
        /// </summary>
        private static bool HandleMessage(WebSocket socket, IPAddress remoteAddress, ReadOnlySpan<byte> data, ref AgentConnection agent)
        {
            if (data.Length == 0)
            {
                Logger.Warn("Empty WebSocket message from {0} ignored", remoteAddress);
                return true;
            }

            var type = (ClientMessageType)data[0];
            var payload = data.Slice(1);

            switch (type)
            {
                case ClientMessageType.SendGuid:
                    if (!TryReadGuid(payload, out var guid))
                    {
                        Logger.Warn("WebSocket SendGuid from {0} holds no valid Guid", remoteAddress);
                        return true;
                    }

                    if (agent != null && agent.Guid == guid)
                    {
                        return true;
                    }

                    Unregister(agent);
                    var connection = new AgentConnection(guid, socket, remoteAddress);
                    agent = connection;
                    Agents.AddOrUpdate(guid, connection, (_, previous) =>
                    {
                        Logger.Info("Agent {0} connected again from {1}, previous WebSocket connection from {2} aborted",
                            guid, remoteAddress, previous.RemoteAddress);
                        previous.Socket.Abort();
                        return connection;
                    });
                    Logger.Info("Agent {0} registered on WebSocket from {1}", guid, remoteAddress);
                    return true;

                case ClientMessageType.SetBuffer:
                case ClientMessageType.AppendBuffer:
                    if (agent == null)
                    {
                        Logger.Warn("WebSocket {0} from {1} before SendGuid ignored", type, remoteAddress);
                        return true;
                    }

                    if (!agent.WriteBuffer(payload, type == ClientMessageType.AppendBuffer))
                    {
                        Logger.Warn("WebSocket buffer of agent {0} would exceed {1} bytes, closing", agent.Guid, MaxMessageSize);
                        return false;
                    }

                    return true;

                default:
                    Logger.Warn("Unknown WebSocket message type {0} from {1} ignored", (int)type, remoteAddress);
                    return true;
            }
        }

        /// <summary>
        /// Reads a Guid sent as its 16 bytes or as UTF-8 text.
        /// </summary>
        private static bool TryReadGuid(ReadOnlySpan<byte> payload, out Guid guid)
        {
            if (payload.Length == 16)
            {
                guid = new Guid(payload);
                return true;
            }

            return Guid.TryParse(Encoding.UTF8.GetString(payload).Trim().Trim('\0'), out guid);
        }

        /// <summary>
        /// Removes the agent's registration, unless a newer connection has taken its Guid.
        /// </summary>
        private static void Unregister(AgentConnection agent)
        {
            if (agent != null && Agents.TryRemove(new KeyValuePair<Guid, AgentConnection>(agent.Guid, agent)))
            {
                Logger.Info("Agent {0} unregistered from WebSocket", agent.Guid);
            }
        }
    }
}

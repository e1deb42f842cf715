using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// Just enough SMTP on 127.0.0.1 (no AUTH, no TLS) to take mails: each is kept as its RCPT lines
    /// and data. The port is below 32768, as SMTPServers keeps it as a short.
    /// </summary>
    public sealed class LoopbackSmtp : IDisposable
    {
        private readonly TcpListener listener;
        public ConcurrentQueue<string> Mails { get; } = new ConcurrentQueue<string>();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public LoopbackSmtp()
        {
            while (true)
            {
                try { listener = new TcpListener(IPAddress.Loopback, Random.Shared.Next(20000, 32000)); listener.Start(); break; }
                catch (SocketException) { }
            }
            _ = Task.Run(async () =>
            {
                while (true)
                    _ = Task.Run(Serve(await listener.AcceptTcpClientAsync()));
            });
        }

        private Action Serve(TcpClient client) => () =>
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 loopback");
                var mail = new StringBuilder();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "QUIT") { writer.WriteLine("221 bye"); return; }
                    if (verb == "RCPT") mail.AppendLine(line);
                    if (verb != "DATA") { writer.WriteLine("250 ok"); continue; }
                    writer.WriteLine("354 go on");
                    while ((line = reader.ReadLine()) != null && line != ".")
                        mail.AppendLine(line);
                    Mails.Enqueue(mail.ToString());
                    mail.Clear();
                    writer.WriteLine("250 queued");
                }
            }
        };

        public void Dispose() => listener.Stop();
    }

    /// <summary>
    /// A syslog collector on UDP 127.0.0.1: every datagram is one message.
    /// </summary>
    public sealed class LoopbackSyslog : IDisposable
    {
        private readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        public int Port => ((IPEndPoint)udp.Client.LocalEndPoint).Port;

        /// <summary>The next message, or null when none comes in time.</summary>
        public async Task<string> Receive(int milliseconds = 5000)
        {
            using var cancel = new CancellationTokenSource(milliseconds);
            try { return Encoding.UTF8.GetString((await udp.ReceiveAsync(cancel.Token)).Buffer); }
            catch (OperationCanceledException) { return null; }
        }

        public void Dispose() => udp.Dispose();
    }

    /// <summary>
    /// Just enough HTTP on 127.0.0.1 to serve files: each GET is kept as its path and answered with
    /// the file of that name, or 404, on a connection closed after the answer.
    /// </summary>
    public sealed class LoopbackHttp : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public ConcurrentDictionary<string, byte[]> Files { get; } = new ConcurrentDictionary<string, byte[]>();
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();
        public string Url => $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";

        public LoopbackHttp()
        {
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                    _ = Task.Run(Serve(await listener.AcceptTcpClientAsync()));
            });
        }

        /// <summary>An update server: a LastVersion file naming two module files.</summary>
        public static LoopbackHttp UpdateServer()
        {
            var http = new LoopbackHttp();
            http.Files["LastVersion.xml"] = Encoding.UTF8.GetBytes("<Updater><Modules><Module ProductId=\"2\" Version=\"2.1.0\" Name=\"a.bin\" />"
                + "<Module ProductId=\"3\" Version=\"2.0.0\" Name=\"b.bin\" /></Modules></Updater>");
            http.Files["a.bin"] = Guid.NewGuid().ToByteArray();
            http.Files["b.bin"] = new byte[3000];
            return http;
        }

        private Func<Task> Serve(TcpClient client) => async () =>
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string path = (await reader.ReadLineAsync()).Split(' ')[1].TrimStart('/');
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                Requests.Enqueue(path);
                bool found = Files.TryGetValue(path, out byte[] body);
                body ??= Array.Empty<byte>();
                await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n"));
                await stream.WriteAsync(body);
            }
        };

        public void Dispose() => listener.Stop();
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace ElvaLor.Enterprise.Tests
{
    /// <summary>
    /// A mail received by <see cref="SmtpReceiver"/>: the envelope and the message text as sent
    /// after DATA (headers and body, dot-stuffing undone).
    /// </summary>
    public class ReceivedMail
    {
        public string From { get; set; }
        public List<string> To { get; } = new List<string>();
        public string Data { get; set; }
    }

    /// <summary>
    /// An SMTP server on 127.0.0.1 that speaks just enough of the protocol for SmtpClient (no
    /// extensions, so no AUTH and no STARTTLS) and records every message it accepts. Its port is
    /// below 32768, because the program keeps SMTP ports as short.
    /// </summary>
    public sealed class SmtpReceiver : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Channel<ReceivedMail> mails = Channel.CreateUnbounded<ReceivedMail>();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        public int Port { get; }

        public SmtpReceiver()
        {
            var random = new Random();
            while (true)
            {
                try
                {
                    listener = new TcpListener(IPAddress.Loopback, random.Next(20000, 32767));
                    listener.Start();
                    break;
                }
                catch (SocketException)
                {
                }
            }
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _ = AcceptAll();
        }

        /// <summary>
        /// The next accepted mail that matches, or null when none comes in time.
        /// </summary>
        public async Task<ReceivedMail> Next(TimeSpan timeout, Func<ReceivedMail, bool> match = null)
        {
            using var cancel = new CancellationTokenSource(timeout);
            try
            {
                while (true)
                {
                    var mail = await mails.Reader.ReadAsync(cancel.Token);
                    if (match == null || match(mail))
                        return mail;
                }
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        private async Task AcceptAll()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(stop.Token);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.UTF8);
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    await writer.WriteLineAsync("220 127.0.0.1 SMTP receiver");
                    var mail = new ReceivedMail();
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                        switch (verb)
                        {
                            case "EHLO":
                            case "HELO":
                            case "RSET":
                            case "NOOP":
                                await writer.WriteLineAsync("250 OK");
                                break;
                            case "MAIL":
                                mail.From = Address(line);
                                await writer.WriteLineAsync("250 OK");
                                break;
                            case "RCPT":
                                mail.To.Add(Address(line));
                                await writer.WriteLineAsync("250 OK");
                                break;
                            case "DATA":
                                await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                                var data = new StringBuilder();
                                while ((line = await reader.ReadLineAsync()) != null && line != ".")
                                    data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                                mail.Data = data.ToString();
                                mails.Writer.TryWrite(mail);
                                mail = new ReceivedMail();
                                await writer.WriteLineAsync("250 OK");
                                break;
                            case "QUIT":
                                await writer.WriteLineAsync("221 Bye");
                                return;
                            default:
                                await writer.WriteLineAsync("502 Command not implemented");
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static string Address(string line)
        {
            int start = line.IndexOf('<'), end = line.IndexOf('>');
            return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        public void Dispose()
        {
            stop.Cancel();
            listener.Stop();
        }
    }
}

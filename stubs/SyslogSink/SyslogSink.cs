// Stand-in for the syslog sink package the server calls (not served by the registry): the Serilog
// sink and the UDP and TCP transports it sends the RFC 5424 messages with.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using Serilog.Core;
using Serilog.Events;

namespace Serilog.Sinks.Syslog
{
    internal interface ISyslogTransport : IDisposable
    {
        void Send(byte[] message);
    }

    internal class SyslogSink : ILogEventSink, IDisposable
    {
        private readonly Rfc5424Formatter formatter;
        private readonly ISyslogTransport transport;
        private readonly object sync = new object();

        public SyslogSink(Rfc5424Formatter formatter, ISyslogTransport transport)
        {
            this.formatter = formatter;
            this.transport = transport;
        }

        public void Emit(LogEvent logEvent)
        {
            byte[] message = Encoding.UTF8.GetBytes(formatter.Format(logEvent));
            lock (sync)
            {
                transport.Send(message);
            }
        }

        public void Dispose()
        {
            transport.Dispose();
        }
    }

    internal class UdpSyslogTransport : ISyslogTransport
    {
        private readonly UdpClient client = new UdpClient();
        private readonly string host;
        private readonly int port;

        public UdpSyslogTransport(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public void Send(byte[] message)
        {
            client.Send(message, message.Length, host, port);
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }

    /// <summary>
    /// Octet-counting framing (RFC 6587): each message goes out as "LENGTH SP MESSAGE". The
    /// connection is opened on first use and again after a failed send.
    /// </summary>
    internal class TcpSyslogTransport : ISyslogTransport
    {
        private readonly string host;
        private readonly int port;
        private readonly SslProtocols secureProtocols;
        private readonly RemoteCertificateValidationCallback certValidationCallback;
        private TcpClient client;
        private Stream stream;

        public TcpSyslogTransport(string host, int port, SslProtocols secureProtocols, RemoteCertificateValidationCallback certValidationCallback)
        {
            this.host = host;
            this.port = port;
            this.secureProtocols = secureProtocols;
            this.certValidationCallback = certValidationCallback;
        }

        public void Send(byte[] message)
        {
            byte[] frame = Encoding.ASCII.GetBytes(message.Length + " ");
            try
            {
                if (stream == null)
                    Connect();
                stream.Write(frame, 0, frame.Length);
                stream.Write(message, 0, message.Length);
                stream.Flush();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private void Connect()
        {
            client = new TcpClient();
            client.Connect(host, port);
            stream = client.GetStream();
            if (secureProtocols != SslProtocols.None)
            {
                var ssl = new SslStream(stream, false, certValidationCallback);
                ssl.AuthenticateAsClient(host, null, secureProtocols, false);
                stream = ssl;
            }
        }

        public void Dispose()
        {
            stream?.Dispose();
            client?.Dispose();
            stream = null;
            client = null;
        }
    }
}

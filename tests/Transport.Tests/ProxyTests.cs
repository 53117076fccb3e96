/*
 * Tests ClientSocket's proxy setup against a single-connection peer on 127.0.0.1. Peer accepts one
 * client, runs a handshake function from Proxies for HTTP CONNECT, SOCKS4, SOCKS4a or SOCKS5, and
 * returns a summary of the request it saw. It then echoes the following data, or only drains it
 * when the handshake returned null. The first test checks each summary and that the data after the
 * handshake arrives unchanged. The second feeds fixed refusing or malformed replies and expects
 * ProxyClientException with the connection closed quickly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using RALRIRO.Proxy;
using RALRIRO.Proxy.Client;
using RALRIRO.Proxy.Exceptions;
using RALRIRO.Sockets.Clnt;
using RALRIRO.Sockets.Connection;
using Xunit;

namespace Transport.Tests
{
    /// <summary>Job "connect through a proxy": ClientSocket against an in-test proxy peer on 127.0.0.1.</summary>
    public class ProxyTests
    {
        /// <summary>
        /// Reads exactly n bytes, looping over short reads, and throws if the stream ends first.
        /// </summary>
        static byte[] Read(Stream s, int n)
        {
            var b = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = s.Read(b, got, n - got)) == 0) throw new EndOfStreamException();
            return b;
        }

        static string Ascii(byte[] b) => Encoding.ASCII.GetString(b);

        /// <summary>
        /// Reads a zero-terminated string. The loop stops at the 0 byte and also at end of stream
        /// (-1).
        /// </summary>
        static string ReadZ(Stream s)
        {
            var sb = new StringBuilder();
            for (int c; (c = s.ReadByte()) > 0;) sb.Append((char)c);
            return sb.ToString();
        }

        static void Write(Stream s, params byte[] b) => s.Write(b, 0, b.Length);

        // One-connection proxy: runs the handshake (returns what it saw, or null when it refused), then echoes bytes.
        static Task<string> Peer(out int port, Func<Stream, string> handshake)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // Port 0 let the system pick a free port. The caller reads it through the out
            // parameter before the task starts.
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            return Task.Run(() =>
            {
                using (TcpClient c = l.AcceptTcpClient())
                {
                    // Stops listening once the single client is accepted.
                    l.Stop();
                    NetworkStream s = c.GetStream();
                    // The 5 s read timeout ends the echo loop with an IOException when the client
                    // goes quiet.
                    s.ReadTimeout = 5000;
                    string seen = handshake(s);
                    var buf = new byte[256];
                    // Bytes are echoed only when the handshake accepted the client. After a
                    // refusal they are just read until the client closes.
                    try { for (int n; (n = s.Read(buf, 0, buf.Length)) > 0;) if (seen != null) s.Write(buf, 0, n); }
                    catch (IOException) { }
                    return seen;
                }
            });
        }

        static readonly Dictionary<ProxyType, Func<Stream, string>> Proxies = new Dictionary<ProxyType, Func<Stream, string>>
        {
            [ProxyType.Http] = s =>
            {
                string req = "";
                while (!req.EndsWith("\r\n\r\n")) req += (char)s.ReadByte();
                Write(s, Encoding.ASCII.GetBytes("HTTP/1.0 200 Connection established\r\nProxy-agent: test\r\n\r\n"));
                return req.Substring(0, req.IndexOf('\r'));
            },
            [ProxyType.Socks4] = s => Socks4(s),
            [ProxyType.Socks4a] = s => Socks4(s),
            [ProxyType.Socks5] = s =>
            {
                // The greeting's second byte is the number of method bytes that follow it.
                byte[] greeting = Read(s, 2), methods = Read(s, greeting[1]);
                Write(s, 5, 2); // username/password
                // Sub-negotiation header: the version, then the user name length.
                byte[] ver = Read(s, 2);
                string user = Ascii(Read(s, ver[1])), pw = Ascii(Read(s, Read(s, 1)[0]));
                // Version 1 with status 0 accepts the login.
                Write(s, 1, 0);
                // Request header: version, command, reserved byte and address type. Type 3 means a
                // length-prefixed name follows.
                byte[] req = Read(s, 4);
                string host = req[3] == 3 ? Ascii(Read(s, Read(s, 1)[0])) : new IPAddress(Read(s, 4)).ToString();
                byte[] port = Read(s, 2);
                // Replies success with the bound address given as a 4-character name and port
                // 0x1F90 (8080), so the client must read past a name-form address.
                Write(s, 5, 0, 0, 3, 4, (byte)'b', (byte)'n', (byte)'d', (byte)'1', 0x1F, 0x90); // bound address as a name
                // For the Socks5 case this gives "5" followed by "00-02" (methods 0 and 2), then
                // the target and credentials: "500-02 tracker.invalid:5555 bob/pw".
                return string.Format("{0}{1} {2}:{3} {4}/{5}", greeting[0], BitConverter.ToString(methods), host, port[0] * 256 + port[1], user, pw);
            },
        };

        static string Socks4(Stream s)
        {
            // Eight bytes: version, command, the two port bytes and the four address bytes.
            byte[] h = Read(s, 8);
            string user = ReadZ(s);
            // An address of 0.0.0.x with x not 0 is the SOCKS4a form, where a zero-terminated host
            // name follows the user id.
            string host = h[4] == 0 && h[5] == 0 && h[6] == 0 && h[7] != 0 ? ReadZ(s) : new IPAddress(new[] { h[4], h[5], h[6], h[7] }).ToString();
            // 0x5A is the SOCKS4 request-granted code.
            Write(s, 0, 0x5A, 0, 0, 0, 0, 0, 0);
            return string.Format("{0}/{1} {2}:{3} {4}", h[0], h[1], host, h[2] * 256 + h[3], user);
        }

        [Theory]
        [InlineData(ProxyType.Http, "127.0.0.1", "CONNECT 127.0.0.1:5555 HTTP/1.0")]
        [InlineData(ProxyType.Socks4, "127.0.0.1", "4/1 127.0.0.1:5555 bob")]
        [InlineData(ProxyType.Socks4a, "tracker.invalid", "4/1 tracker.invalid:5555 bob")]
        [InlineData(ProxyType.Socks5, "tracker.invalid", "500-02 tracker.invalid:5555 bob/pw")]
        public async Task ConnectsThroughEachProxyTypeThenCarriesData(ProxyType type, string host, string expected)
        {
            int port;
            Task<string> peer = Peer(out port, Proxies[type]);
            var client = new ClientSocket();
            var received = new BlockingCollection<byte>();
            // Drains every queued incoming buffer into received, byte by byte.
            client.IncomMessage += (o, c) => { for (byte[] b; (b = c.DeQueueIncomPack()) != null;) foreach (byte x in b) received.Add(x); };

            ConnectionInfo conn = client.SetupClientConnectionViaProxy(new ProxyCfg("127.0.0.1", port, "bob", "pw", 2), type, host, 5555);
            client.Send(conn, Encoding.ASCII.GetBytes("%AcS ping"));

            var echo = new StringBuilder();
            // Takes up to the 9 characters of "%AcS ping", waiting at most 5 s for each.
            for (byte x; echo.Length < 9 && received.TryTake(out x, 5000);) echo.Append((char)x);
            client.CloseClient();
            Assert.Equal("%AcS ping", echo.ToString()); // nothing of the handshake is left in the data
            // Awaited after CloseClient, because the peer's echo loop ends only when the client
            // closes.
            Assert.Equal(expected, await peer);
        }

        [Theory]
        [InlineData(ProxyType.Http, "HTTP/1.1 502 Bad Gateway\r\n\r\n")]
        [InlineData(ProxyType.Http, "SSH-2.0-OpenSSH\r\n")]
        [InlineData(ProxyType.Socks4, "\0\x5B\0\0\0\0\0\0")]
        [InlineData(ProxyType.Socks5, "\x05\xFF")]                 // no acceptable method
        [InlineData(ProxyType.Socks5, "\x05\x02\x01\x01")]         // login rejected
        [InlineData(ProxyType.Socks5, "\x05\x00\x05\x05\x00\x01")] // connection refused
        [InlineData(ProxyType.Socks5, "\x04\x00")]                 // not a SOCKS5 server
        [InlineData(ProxyType.Socks4, "")]                         // silent: answer timeout
        public void RefusingProxyGivesProxyClientException(ProxyType type, string reply)
        {
            int port;
            // Code page 28591 turns each char into one byte, so values such as 0xFF and 0x5B are
            // written exactly.
            Task<string> peer = Peer(out port, s => { Write(s, Encoding.GetEncoding(28591).GetBytes(reply)); return null; });
            var client = new ClientSocket();
            Assert.Throws<ProxyClientException>(() =>
                client.SetupClientConnectionViaProxy(new ProxyCfg("127.0.0.1", port, "bob", "pw", 1), type, "127.0.0.1", 5555));
            // the refused connection is closed at once, not left to the proxy's 5 s read timeout
            Assert.True(peer.Wait(2500), "the connection to the refusing proxy was left open");
        }
    }
}

// Stand-in for the Fleck WebSocket library (not served by the package source here): one accepted
// client, from the HTTP upgrade to the close.
using System;
using System.IO;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Fleck
{
    internal class WebSocketConnection : IWebSocketConnection, IWebSocketConnectionInfo
    {
        private const string HandshakeGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        private readonly TcpClient _client;
        private readonly SemaphoreSlim _sending = new SemaphoreSlim(1);
        private WebSocket _socket;
        private volatile bool _closed;

        public WebSocketConnection(TcpClient client)
        {
            _client = client;
        }

        public Action OnOpen { get; set; } = () => { };
        public Action OnClose { get; set; } = () => { };
        public Action<string> OnMessage { get; set; } = _ => { };
        public Action<Exception> OnError { get; set; } = _ => { };
        public IWebSocketConnectionInfo ConnectionInfo => this;
        public string Origin { get; private set; }

        /// <summary>
        /// Drops the connection; no message that arrives on it afterwards is handed on.
        /// </summary>
        public void Close()
        {
            // Close here only sets the flag and closes the TCP client, sending no WebSocket close
            // frame. Fleck's Close sends a close frame before it closes the socket. OnClose still
            // fires, from the finally block of Run, once the pending receive fails.
            _closed = true;
            _client.Close();
        }

        public async Task Send(string message)
        {
            await _sending.WaitAsync();
            try
            {
                var bytes = Encoding.UTF8.GetBytes(message);
                await _socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception e)
            {
                OnError(e);
            }
            finally
            {
                _sending.Release();
            }
        }

        internal async Task Run()
        {
            var opened = false;
            try
            {
                var stream = _client.GetStream();
                if (!await Handshake(stream)) return;

                _socket = WebSocketProtocol.CreateFromStream(stream, true, null, TimeSpan.FromSeconds(30));
                opened = true;
                OnOpen();

                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (true)
                {
                    var result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        return;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    // Complete binary messages are dropped here. Fleck hands them to an OnBinary
                    // callback, which this stub does not have.
                    if (result.MessageType == WebSocketMessageType.Text && !_closed)
                        OnMessage(Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
            catch (Exception e)
            {
                if (!_closed) OnError(e);
            }
            finally
            {
                if (opened) OnClose();
                _client.Close();
            }
        }

        /// <summary>
        /// Reads the HTTP upgrade request and answers it with the Sec-WebSocket-Accept of its key.
        /// </summary>
        private async Task<bool> Handshake(NetworkStream stream)
        {
            var request = new StringBuilder();
            var oneByte = new byte[1];
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                if (await stream.ReadAsync(oneByte, 0, 1) == 0) return false;
                request.Append((char)oneByte[0]);
            }

            var key = Regex.Match(request.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase);
            if (!key.Success) return false;
            var origin = Regex.Match(request.ToString(), @"^Origin:[ \t]*(.*?)\r$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Origin = origin.Success ? origin.Groups[1].Value : null;

            string accept;
            using (var sha1 = SHA1.Create())
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Groups[1].Value + HandshakeGuid)));

            var response = Encoding.ASCII.GetBytes(
                "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            await stream.WriteAsync(response, 0, response.Length);
            return true;
        }
    }
}

// Stand-in for the Fleck WebSocket library (not served by the package source here). It listens on
// the address of the ws:// location, answers the HTTP upgrade handshake and hands each connection
// to the caller; the framing is done by System.Net.WebSockets.WebSocketProtocol.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Fleck
{
    public class WebSocketServer : IDisposable
    {
        private readonly TcpListener _listener;
        private volatile bool _disposed;

        public WebSocketServer(string location, bool supportDualStack = true)
        {
            var uri = new Uri(location);
            var address = IPAddress.Parse(uri.Host);
            _listener = new TcpListener(address, uri.Port);
            if (supportDualStack && address.AddressFamily == AddressFamily.InterNetworkV6)
                _listener.Server.DualMode = true;
        }

        public void Start(Action<IWebSocketConnection> config)
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (!_disposed)
                {
                    TcpClient client;
                    try
                    {
                        client = await _listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    var connection = new WebSocketConnection(client);
                    config(connection);
                    _ = Task.Run(connection.Run);
                }
            });
        }

        public void Dispose()
        {
            _disposed = true;
            _listener.Stop();
        }
    }
}

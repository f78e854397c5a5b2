// Stand-in for the Fleck WebSocket library (not served by the package source here): one client
// connection, with only the members that MelveRex.Services.SocketServer uses.
using System;
using System.Threading.Tasks;

namespace Fleck
{
    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        Action<Exception> OnError { get; set; }
        Task Send(string message);
    }
}

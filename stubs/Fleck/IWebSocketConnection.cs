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
        void Close();
        IWebSocketConnectionInfo ConnectionInfo { get; }
    }

    public interface IWebSocketConnectionInfo
    {
        /// <summary>The Origin header of the upgrade request, or null when the client sent none.</summary>
        string Origin { get; }
    }
}

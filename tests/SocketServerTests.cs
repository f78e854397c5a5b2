using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using MelveRex.Services;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelveRex.Tests;

public class SocketServerTests
{
    private static readonly string ConfigSocketPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config-socket.json");

    private static int PortaLivre()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var porta = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return porta;
    }

    private static void GravarPorta(int porta)
    {
        File.WriteAllText(ConfigSocketPath, JsonConvert.SerializeObject(new[]
        {
            new { NomeMaquina = Environment.MachineName, Ip = "127.0.0.1", Porta = porta }
        }));
    }

    private static async Task<ClientWebSocket> Conectar(int porta)
    {
        var cliente = new ClientWebSocket();
        using var tempo = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        await cliente.ConnectAsync(new Uri($"ws://127.0.0.1:{porta}"), tempo.Token);
        return cliente;
    }

    [Fact]
    public async Task Executar_escuta_onde_a_configuracao_diz_e_Reiniciar_passa_para_a_nova_porta()
    {
        var porta = PortaLivre();
        GravarPorta(porta);
        SocketServer.Executar();

        using (var cliente = await Conectar(porta))
            Assert.Equal(WebSocketState.Open, cliente.State);

        var novaPorta = PortaLivre();
        GravarPorta(novaPorta);
        SocketServer.Reiniciar();

        using (var cliente = await Conectar(novaPorta))
            Assert.Equal(WebSocketState.Open, cliente.State);
        await Assert.ThrowsAnyAsync<Exception>(() => Conectar(porta));
    }
}

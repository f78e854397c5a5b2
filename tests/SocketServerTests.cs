/*
 * Runs SocketServer end to end over loopback with ClientWebSocket. Each test picks a free port,
 * writes it for this machine into config-socket.json, starts or restarts the server and then
 * connects. Enviar opens a fresh connection for each message and parses the first reply as JSON.
 * The assembly attribute turns off parallel runs, because all the test classes share the config
 * files and the static server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelveRex.ObjetosDeValor.Enums;
using MelveRex.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelveRex.Tests;

public class SocketServerTests
{
    /// <summary>
    /// Port 0 makes the OS choose a free port. Stopping the listener releases the port so the
    /// server can bind it.
    /// </summary>
    private static int PortaLivre()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var porta = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return porta;
    }

    /// <summary>
    /// With no origins, params gives an empty Origens array for this machine's entry.
    /// </summary>
    private static void GravarPorta(int porta, params string[] origens)
    {
        File.WriteAllText(ConfiguracaoServiceTests.ConfigSocketPath, JsonConvert.SerializeObject(new[]
        {
            new { NomeMaquina = Environment.MachineName, Ip = "127.0.0.1", Porta = porta, Origens = origens }
        }));
    }

    private static async Task<ClientWebSocket> Conectar(int porta, string origem = null)
    {
        var cliente = new ClientWebSocket();
        // With origem null, no Origin header is set here.
        if (origem != null) cliente.Options.SetRequestHeader("Origin", origem);
        using var tempo = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        await cliente.ConnectAsync(new Uri($"ws://127.0.0.1:{porta}"), tempo.Token);
        return cliente;
    }

    private static async Task<JObject> Enviar(int porta, string mensagem, string origem = null)
    {
        using var cliente = await Conectar(porta, origem);
        using var tempo = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        await cliente.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(mensagem)), WebSocketMessageType.Text, true, tempo.Token);
        // Only one ReceiveAsync is read, so the reply must arrive in one read of at most 65536
        // bytes.
        var buffer = new byte[65536];
        var recebido = await cliente.ReceiveAsync(new ArraySegment<byte>(buffer), tempo.Token);
        return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, recebido.Count));
    }

    private static void AssertResposta(bool sucesso, string mensagem, JObject resposta)
    {
        Assert.Equal((sucesso, mensagem), ((bool)resposta["Sucesso"], (string)resposta["Mensagem"]));
    }

    [Fact]
    public async Task As_mensagens_recebidas_pelo_socket_sao_respondidas_pelo_tipo()
    {
        var porta = PortaLivre();
        GravarPorta(porta);
        SocketServer.Reiniciar();
        // The printer mapping is saved after the restart, yet the tipo 6 reply below shows
        // ORCAMENTO, so it is read when each request is handled.
        ConfiguracaoService.SalvarConfiguracoes(new Dictionary<TipoImpressao, string> { [TipoImpressao.ORCAMENTO] = ImpressoraServiceTests.Fila });

        // Under Mono the handler's first run fails to load Program's WPF type, so this answer is not checked.
        try { await Enviar(porta, "{\"tipo\":4}"); } catch (Exception) { }

        // This second tipo 4 request is the one whose reply is checked.
        AssertResposta(true, "Plugin funcionando", await Enviar(porta, "{\"tipo\":4}"));
        var info = await Enviar(porta, "{\"tipo\":6}");
        Assert.Equal(Environment.MachineName, (string)info["Dados"]["nomeMaquina"]);
        Assert.Equal(ImpressoraServiceTests.Fila, (string)info["Dados"]["impressora"]["ORCAMENTO"]);
        AssertResposta(true, "Impressão de PDF enviada com sucesso", await Enviar(porta, "{\"tipo\":1,\"tipoImpressao\":11,\"base64\":\"" + ImpressoraServiceTests.Pdf + "\"}"));

        // A JSON array, a missing tipo, an unknown tipo, a missing base64 and a bad tipoImpressao
        // each give their own failure message.
        AssertResposta(false, "Mensagem inválida!", await Enviar(porta, "[1]"));
        AssertResposta(false, "Propriedade 'tipo' não encontrada na requisição!", await Enviar(porta, "{}"));
        AssertResposta(false, "Tipo de mensagem inválida!", await Enviar(porta, "{\"tipo\":99}"));
        AssertResposta(false, "Propriedade 'base64' não encontrada na requisição!", await Enviar(porta, "{\"tipo\":1,\"tipoImpressao\":11}"));
        AssertResposta(false, "Tipo de impressão inválido!", await Enviar(porta, "{\"tipo\":1,\"tipoImpressao\":7,\"base64\":\"" + ImpressoraServiceTests.Pdf + "\"}"));

        // With origins set for this machine, a page from any other origin is closed unanswered.
        GravarPorta(porta, "https://app.exemplo");
        // The restart makes the server read the new Origens list.
        SocketServer.Reiniciar();
        AssertResposta(true, "Plugin funcionando", await Enviar(porta, "{\"tipo\":4}", "https://app.exemplo"));
        // A page from another origin is closed without an answer, so connecting or receiving
        // throws.
        await Assert.ThrowsAnyAsync<Exception>(() => Enviar(porta, "{\"tipo\":4}", "https://outra.pagina"));
    }

    [Fact]
    public async Task Executar_escuta_onde_a_configuracao_diz_e_Reiniciar_passa_para_a_nova_porta()
    {
        var porta = PortaLivre();
        GravarPorta(porta);
        // Executar reads the port from the file just written.
        SocketServer.Executar();

        using (var cliente = await Conectar(porta))
            Assert.Equal(WebSocketState.Open, cliente.State);

        var novaPorta = PortaLivre();
        GravarPorta(novaPorta);
        // Reiniciar rereads the file and moves to the new port.
        SocketServer.Reiniciar();

        using (var cliente = await Conectar(novaPorta))
            Assert.Equal(WebSocketState.Open, cliente.State);
        // The old port must refuse connections once the server has restarted.
        await Assert.ThrowsAnyAsync<Exception>(() => Conectar(porta));
    }
}

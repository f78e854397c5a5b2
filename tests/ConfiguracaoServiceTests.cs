/*
 * Tests ConfiguracaoService against the real config.json and config-socket.json in the application
 * base directory. Each test first writes or deletes the file, calls the service, and then reads
 * the JSON back with Newtonsoft to see what was kept. Entries are keyed by machine name, so the
 * tests check that entries of other machines stay in the file and that only this machine's entries
 * are loaded or replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelveRex.ObjetosDeValor;
using MelveRex.ObjetosDeValor.Enums;
using MelveRex.Services;
using Newtonsoft.Json;
using Xunit;

namespace MelveRex.Tests;

public class ConfiguracaoServiceTests
{
    private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
    /// <summary>
    /// It is internal because SocketServerTests writes the same file to choose the port the server
    /// listens on.
    /// </summary>
    internal static readonly string ConfigSocketPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config-socket.json");

    [Fact]
    public void Sem_arquivo_a_configuracao_do_socket_e_127_0_0_1_8182_e_fica_gravada()
    {
        // File.Delete does not throw when the file is missing, so the test starts without the file
        // whatever ran before it.
        File.Delete(ConfigSocketPath);

        var config = ConfiguracaoService.CarregarConfiguracaoSocket();

        Assert.Equal((Environment.MachineName, "127.0.0.1", 8182), (config.NomeMaquina, config.Ip, config.Porta));
        var gravada = JsonConvert.DeserializeObject<List<ConfiguracaoSocket>>(File.ReadAllText(ConfigSocketPath));
        Assert.Equal(8182, Assert.Single(gravada).Porta);
    }

    [Fact]
    public void A_configuracao_do_socket_mantem_as_outras_maquinas()
    {
        // The file holds only another machine's entry. The service must therefore append a default
        // entry for this machine rather than reuse OUTRA's 9000, as the port 8182 and the order
        // OUTRA, then this machine, checked below show.
        File.WriteAllText(ConfigSocketPath, JsonConvert.SerializeObject(new[]
        {
            new ConfiguracaoSocket { NomeMaquina = "OUTRA", Ip = "127.0.0.2", Porta = 9000 }
        }));

        var config = ConfiguracaoService.CarregarConfiguracaoSocket();

        Assert.Equal(8182, config.Porta);
        var gravada = JsonConvert.DeserializeObject<List<ConfiguracaoSocket>>(File.ReadAllText(ConfigSocketPath));
        Assert.Equal(new[] { "OUTRA", Environment.MachineName }, gravada.Select(c => c.NomeMaquina));
        Assert.Equal(9000, gravada[0].Porta);
    }

    [Fact]
    public void As_impressoras_de_outras_maquinas_ficam_no_arquivo_e_so_as_desta_sao_carregadas()
    {
        File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(new[]
        {
            new ConfiguracaoImpressora { NomeMaquina = "OUTRA", TipoImpressao = TipoImpressao.NFE, NomeImpressora = "DA OUTRA" },
            new ConfiguracaoImpressora { NomeMaquina = Environment.MachineName, TipoImpressao = TipoImpressao.NFCE, NomeImpressora = "ANTIGA" }
        }));

        // Only ORCAMENTO is saved, so this machine's older NFCE entry ANTIGA has to disappear
        // rather than be merged. That leaves DA OUTRA and NOVA in the file, while loading returns
        // only NOVA.
        ConfiguracaoService.SalvarConfiguracoes(new Dictionary<TipoImpressao, string> { [TipoImpressao.ORCAMENTO] = "NOVA" });

        var gravadas = JsonConvert.DeserializeObject<List<ConfiguracaoImpressora>>(File.ReadAllText(ConfigPath));
        Assert.Equal(new[] { "DA OUTRA", "NOVA" }, gravadas.Select(c => c.NomeImpressora));
        Assert.Equal(new Dictionary<TipoImpressao, string> { [TipoImpressao.ORCAMENTO] = "NOVA" }, ConfiguracaoService.CarregarConfiguracoes());
    }

    [Fact]
    public void Um_config_json_danificado_carrega_como_nenhuma_configuracao()
    {
        // The JSON is cut off, so deserializing fails, and the service must give an empty
        // dictionary instead of throwing.
        File.WriteAllText(ConfigPath, "[{ danificado");

        Assert.Empty(ConfiguracaoService.CarregarConfiguracoes());
    }
}

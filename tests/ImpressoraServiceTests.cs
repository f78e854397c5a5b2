/*
 * Integration tests of ImpressoraService against a real CUPS queue, counted with lpstat. xUnit
 * builds a new instance for each test, so the constructor first maps NFE to the queue for this
 * machine, and NFCE is left unconfigured. The tests then check which printer name wins, that the
 * job reaches the queue, and the Sucesso and Mensagem of failing responses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MelveRex.ObjetosDeValor.Enums;
using MelveRex.ObjetosDeValor.Respostas;
using MelveRex.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelveRex.Tests;

/// <summary>
/// Needs the CUPS queue IMPRESSORA_TESTE, set as the default, that tests/run.sh adds.
/// </summary>
public class ImpressoraServiceTests
{
    internal const string Fila = "IMPRESSORA_TESTE";
    /// <summary>
    /// A minimal body that begins with the %PDF header, encoded as Base64 the way the socket
    /// requests carry it.
    /// </summary>
    internal static readonly string Pdf = Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n"));

    public ImpressoraServiceTests()
    {
        ConfiguracaoService.SalvarConfiguracoes(new Dictionary<TipoImpressao, string> { [TipoImpressao.NFE] = Fila });
    }

    private static int TrabalhosNaFila()
    {
        // With -W all, lpstat lists both completed and pending jobs of the queue, one per line.
        // The count therefore grows by one per print even after CUPS has finished the job.
        var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W all -o " + Fila) { UseShellExecute = false, RedirectStandardOutput = true });
        var saida = lpstat.StandardOutput.ReadToEnd();
        lpstat.WaitForExit();
        // RemoveEmptyEntries makes empty output count as zero jobs.
        return saida.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
    }

    private static void AssertErro(string trecho, RespostaBase resposta)
    {
        Assert.False(resposta.Sucesso);
        Assert.Contains(trecho, resposta.Mensagem);
    }

    [Fact]
    public void ListarImpressoras_traz_a_fila_em_caixa_alta_marcada_como_padrao()
    {
        var resposta = JObject.Parse(ImpressoraService.ListarImpressoras().ToJson());

        Assert.True((bool)resposta["Sucesso"]);
        var impressora = Assert.Single(resposta["Dados"], i => (string)i["nome"] == Fila);
        Assert.True((bool)impressora["padrao"]);
    }

    [Fact]
    public void Imprimir_um_tipo_configurado_manda_o_pdf_para_a_fila()
    {
        var antes = TrabalhosNaFila();
        // The PDFs already in the temp folder are noted so that Except can single out the one this
        // print creates.
        var pdfsAntes = Directory.GetFiles(Path.GetTempPath(), "*.pdf");

        var resposta = ImpressoraService.ImprimirBase64(TipoImpressao.NFE, Pdf);

        Assert.True(resposta.Sucesso, resposta.Mensagem);
        Assert.Equal(antes + 1, TrabalhosNaFila());
        // The temporary PDF and the .tmp file that reserved its name are both deleted about 8 s later.
        var pdf = Assert.Single(Directory.GetFiles(Path.GetTempPath(), "*.pdf").Except(pdfsAntes));
        var temporarios = new[] { pdf, Path.ChangeExtension(pdf, ".tmp") };
        // This waits at most 150 × 100 ms = 15 s, which covers the deletion that happens about 8 s
        // after printing.
        for (var i = 0; i < 150 && temporarios.Any(File.Exists); i++) Thread.Sleep(100);
        Assert.DoesNotContain(temporarios, File.Exists);
    }

    [Fact]
    public void A_impressora_do_pedido_so_vale_quando_o_tipo_nao_tem_configuracao()
    {
        // NFE is configured, so the requested NAO_INSTALADA is ignored and the print still
        // succeeds.
        Assert.True(ImpressoraService.ImprimirBase64(TipoImpressao.NFE, Pdf, "NAO_INSTALADA").Sucesso);
        // NFCE has no configuration, so the requested name is used. Given in lower case it still
        // succeeds, so the name matches the upper-case queue.
        Assert.True(ImpressoraService.ImprimirBase64(TipoImpressao.NFCE, Pdf, Fila.ToLower()).Sucesso);
        // A requested printer that is not installed fails with a message naming this machine.
        AssertErro($"na máquina ('{Environment.MachineName}')", ImpressoraService.ImprimirBase64(TipoImpressao.NFCE, Pdf, "NAO_INSTALADA"));
        AssertErro("Nenhuma configuração de impressora encontrada para o tipo de impressão 'NFCE'", ImpressoraService.ImprimirBase64(TipoImpressao.NFCE, Pdf));
    }

    [Fact]
    public void Conteudo_que_nao_e_pdf_ou_nao_e_base64_e_recusado()
    {
        // Valid Base64 of text that is not a PDF fails on the PDF check, while a string that is
        // not Base64 fails earlier, on decoding.
        AssertErro("Não é um arquivo PDF válido", ImpressoraService.ImprimirBase64(TipoImpressao.NFE, Convert.ToBase64String(Encoding.ASCII.GetBytes("texto"))));
        AssertErro("String Base64 inválida", ImpressoraService.ImprimirBase64(TipoImpressao.NFE, "não é base64!"));
    }
}

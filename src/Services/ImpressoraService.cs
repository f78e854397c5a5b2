using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using MelveRex.ObjetosDeValor;
using MelveRex.ObjetosDeValor.Enums;
using MelveRex.ObjetosDeValor.Respostas;

namespace MelveRex.Services
{
    /// <summary>
    /// Serviço de impressão integrado com a arquitetura MVVM atual
    /// </summary>
    public static class ImpressoraService
    {
        /// <summary>
        /// Verifica se os bytes representam um PDF válido
        /// </summary>
        /// <param name="fileBytes">Bytes do arquivo</param>
        /// <returns>True se for PDF, False caso contrário</returns>
        private static bool IsPdf(byte[] fileBytes)
        {
            // Anything under 4 bytes, including an empty decode, is rejected before the header is
            // indexed.
            if (fileBytes.Length < 4)
            {
                Log.Write($"Arquivo muito pequeno para ser PDF: {fileBytes.Length} bytes");
                return false;
            }

            var header = new byte[] { fileBytes[0], fileBytes[1], fileBytes[2], fileBytes[3] };

            // Converte para string ASCII para facilitar debug
            string headerString = Encoding.ASCII.GetString(header);
            // The header bytes are logged both as numbers and as text to help diagnose payloads
            // that are not PDF.
            Log.Write($"Primeiros 4 bytes do arquivo: [{fileBytes[0]}, {fileBytes[1]}, {fileBytes[2]}, {fileBytes[3]}] = '{headerString}'");

            // PDF deve começar com "%PDF" (0x25 0x50 0x44 0x46)
            bool isPdf = (fileBytes[0] == 0x25 && // %
                         fileBytes[1] == 0x50 && // P
                         fileBytes[2] == 0x44 && // D
                         fileBytes[3] == 0x46);  // F

            Log.Write($"É um PDF válido? {isPdf}");
            return isPdf;
        }

        /// <summary>
        /// Imprime um arquivo PDF a partir de uma string Base64
        /// </summary>
        /// <param name="tipoImpressao">Tipo da impressão (para buscar configuração)</param>
        /// <param name="base64">Arquivo em Base64</param>
        /// <param name="impressoraEspecifica">Impressora específica (opcional, usada quando não há configuração)</param>
        public static RespostaBase ImprimirBase64(TipoImpressao tipoImpressao, string base64, string impressoraEspecifica = null)
        {
            // The saved setting for the print type takes priority; impressoraEspecifica is used
            // only when this machine has no printer for that type, and only after checking that it
            // is installed.
            try
            {
                // Busca impressora configurada para o tipo de impressão
                string nomeImpressora = ConfiguracaoService.ObterImpressora(tipoImpressao);

                // Se não há configuração para o tipo, mas foi passada uma impressora específica
                if (string.IsNullOrEmpty(nomeImpressora) && !string.IsNullOrEmpty(impressoraEspecifica))
                {
                    // Verifica se a impressora específica existe na máquina atual
                    if (!ConfiguracaoService.ValidarImpressoraNaMaquina(impressoraEspecifica))
                    {
                        string nomeMaquina = ConfiguracaoService.ObterNomeMaquina();
                        Log.Write($"Impressora '{impressoraEspecifica}' não foi encontrada na máquina '{nomeMaquina}'");
                        // The error names the machine, because settings are per machine and the
                        // same request can work on another workstation.
                        return new ErroResposta($"Impressora '{impressoraEspecifica}' não foi encontrada na máquina ('{nomeMaquina}'). Verifique se a impressora está instalada no sistema.");
                    }

                    nomeImpressora = impressoraEspecifica;
                    Log.Write($"Usando impressora específica validada: {nomeImpressora}");
                }
                // Se há configuração para o tipo, usa ela (ignora impressora específica)
                else if (!string.IsNullOrEmpty(nomeImpressora))
                {
                    Log.Write($"Usando impressora configurada no Plugin: {nomeImpressora}");
                }
                else
                {
                    string nomeMaquina = ConfiguracaoService.ObterNomeMaquina();
                    return new ErroResposta($"Nenhuma configuração de impressora encontrada para o tipo de impressão '{tipoImpressao}' e nenhuma impressora específica informada na máquina '{nomeMaquina}'");
                }

                // Log do tamanho do arquivo recebido
                Log.Write($"Recebido base64 com tamanho: {base64.Length} caracteres");
                // Only a 50-character prefix is logged so large payloads do not flood the log; a
                // null base64 throws here and is turned into a generic error by the outer catch.
                Log.Write($"Primeiros 50 caracteres do base64: {base64.Substring(0, Math.Min(50, base64.Length))}");

                // Decodifica o Base64 para bytes do PDF
                var pdfBytes = Convert.FromBase64String(base64);

                // Log do tamanho dos bytes decodificados
                Log.Write($"Arquivo decodificado com {pdfBytes.Length} bytes");

                // Verifica se é realmente um PDF
                if (IsPdf(pdfBytes))
                {
                    // Salva os bytes como arquivo PDF temporário no diretório temp do sistema
                    string tempFilePath = null;
                    try
                    {
                        // GetTempFileName creates an empty .tmp file that reserves the name; the
                        // .pdf beside it is the file printed, and the cleanup below deletes both.
                        tempFilePath = Path.ChangeExtension(Path.GetTempFileName(), ".pdf");
                        File.WriteAllBytes(tempFilePath, pdfBytes);

                        // Tenta imprimir via PDFtoPrinter.exe
                        string pdfToPrinterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDFtoPrinter.exe");
                        if (File.Exists(pdfToPrinterPath))
                        {
                            try
                            {
                                // Escapes double quotes so a printer name with a quote cannot
                                // break the quoted second argument.
                                string impressoraArgumento = nomeImpressora.Replace("\"", "\\\"");
                                var pdftoPrinterStartInfo = new ProcessStartInfo
                                {
                                    FileName = pdfToPrinterPath,
                                    Arguments = $"\"{tempFilePath}\" \"{impressoraArgumento}\"",
                                    WindowStyle = ProcessWindowStyle.Hidden,
                                    CreateNoWindow = true,
                                    UseShellExecute = false,
                                    RedirectStandardError = true
                                };

                                using (var process = Process.Start(pdftoPrinterStartInfo))
                                {
                                    if (process != null)
                                    {
                                        // stderr is drained so a full pipe cannot block the tool.
                                        process.BeginErrorReadLine();

                                        // Aguarda até 30 segundos para o processo completar; depois
                                        // disso ele é encerrado e a impressão conta como falha
                                        if (!process.WaitForExit(30000))
                                        {
                                            process.Kill();
                                            process.WaitForExit();
                                        }

                                        // Only exit code 0 counts as success; any other code goes
                                        // on to the generic failure below.
                                        if (process.ExitCode == 0)
                                        {
                                            Log.Write($"Impressão PDF via PDFtoPrinter enviada para: {nomeImpressora} - Tipo: {tipoImpressao}");
                                            return new SucessoResposta("Impressão de PDF enviada com sucesso");
                                        }
                                    }
                                }
                            }
                            catch (Exception pdfToPrintEx)
                            {
                                Log.Write($"PDFtoPrinter falhou: {pdfToPrintEx.Message}");
                            }
                        }

                        // Falha se PDFtoPrinter.exe não estiver disponível ou a impressão não for concluída
                        return new ErroResposta("Falha na impressão PDF. Instale PDFtoPrinter.exe ou um visualizador PDF");
                    }
                    catch (Exception ex)
                    {
                        Log.Write($"Erro na impressão do PDF: {ex.Message}");
                        return new ErroResposta("Erro na impressão: " + ex.Message);
                    }
                    finally
                    {
                        // Limpeza do arquivo temporário com delay para evitar problemas de lock
                        if (!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
                        {
                            // The file, then the .tmp file that reserved its name, are deleted 8
                            // seconds later on a background task, because the printing process
                            // may still have the file open. If the app closes first, they stay.
                            Task.Delay(8000).ContinueWith(_ =>
                            {
                                try
                                {
                                    File.Delete(tempFilePath);
                                    File.Delete(Path.ChangeExtension(tempFilePath, ".tmp"));
                                }
                                catch { } // Ignora erros de limpeza
                            });
                        }
                    }
                }
                else
                {
                    return new ErroResposta("Falha na impressão PDF. Não é um arquivo PDF válido");
                }
            }
            catch (FormatException)
            {
                // Thrown by Convert.FromBase64String for bad length, bad characters or bad
                // padding.
                return new ErroResposta("String Base64 inválida");
            }
            catch (Exception ex)
            {
                Log.Write($"Erro na impressão: {ex.Message}");
                return new ErroResposta("Erro na impressão: " + ex.Message);
            }
        }

        /// <summary>
        /// Lista todas as impressoras disponíveis no sistema
        /// </summary>
        public static RespostaBase ListarImpressoras()
        {
            try
            {
                var impressoras = new List<object>();

                // Obtém a impressora padrão do sistema
                var settings = new PrinterSettings();
                // A new PrinterSettings holds the system default printer, which is used to set the
                // padrao flag.
                string impressoraPadrao = settings.PrinterName;

                // Lista todas as impressoras instaladas no sistema
                foreach (string nomeImpressora in PrinterSettings.InstalledPrinters)
                {
                    try
                    {
                        var printerSettings = new PrinterSettings { PrinterName = nomeImpressora };

                        var impressoraInfo = new
                        {
                            nome = nomeImpressora.ToUpper(), // Nome da impressora sempre em caixa alta
                            padrao = nomeImpressora == impressoraPadrao,
                            status = printerSettings.IsValid ? "Disponível" : "Indisponível",
                            cor = printerSettings.SupportsColor,
                            duplex = printerSettings.CanDuplex
                        };

                        impressoras.Add(impressoraInfo);
                    }
                    catch (Exception ex)
                    {
                        Log.Write($"Erro ao obter informações da impressora {nomeImpressora}: {ex.Message}");

                        // Adiciona básico mesmo se der erro nas informações detalhadas
                        var impressoraInfo = new
                        {
                            nome = nomeImpressora.ToUpper(), // Nome da impressora sempre em caixa alta
                            padrao = false,
                            status = "Erro ao obter informações",
                            cor = false,
                            duplex = false
                        };

                        // A printer whose details fail is still listed, with padrao false even if
                        // it is the default.
                        impressoras.Add(impressoraInfo);
                    }
                }

                // Ordena alfabeticamente
                var impressorasOrdenadas = impressoras.OrderBy(i => i.GetType().GetProperty("nome")?.GetValue(i)).ToList();

                Log.Write($"Lista de impressoras obtida: {impressorasOrdenadas.Count} impressoras encontradas");

                return new SucessoResposta(
                    "Lista de impressoras obtida com sucesso",
                    impressorasOrdenadas
                );
            }
            catch (Exception ex)
            {
                Log.Write($"Erro ao listar impressoras: {ex.Message}");
                return new ErroResposta("Erro ao listar impressoras: " + ex.Message);
            }
        }
    }
}

using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelveRex.ObjetosDeValor;
using MelveRex.ObjetosDeValor.Enums;
using MelveRex.ObjetosDeValor.Respostas;
using MelveRex.Windows;
using System;
using System.Linq;

namespace MelveRex.Services
{
    public static class SocketServer
    {
        /// <summary>
        /// Executar sets this field and Parar clears it, and Reiniciar depends on it to dispose the
        /// running server.
        /// </summary>
        private static WebSocketServer _server;

        public static void Executar()
        {
            ConfiguracaoSocket configSocket = ConfiguracaoService.CarregarConfiguracaoSocket();
            var ws = $"ws://{configSocket.Ip}:{configSocket.Porta}";

            Log.Write($"Iniciando socket no endereço: {ws}");

            // The true argument is Fleck's dual-stack option, which lets the listener accept both
            // IPv4 and IPv6.
            _server = new WebSocketServer(ws, true);
            // This lambda runs once for each accepted connection and attaches handlers to that
            // socket only.
            _server.Start(socket =>
            {
                socket.OnOpen = () =>
                {
                    // The origin check runs after the open is logged, so a refused page briefly
                    // connects before Close. A null or empty Origens list admits every origin, and
                    // the match ignores case. Origens is read when Executar runs, so a change
                    // needs Reiniciar to take effect.
                    Log.Write("Conexão WebSocket aberta");
                    // Com origens configuradas, a página de qualquer outra origem é desconectada
                    if (configSocket.Origens?.Count > 0 && !configSocket.Origens.Contains(socket.ConnectionInfo.Origin, StringComparer.OrdinalIgnoreCase))
                    {
                        Log.Write($"Conexão recusada da origem: {socket.ConnectionInfo.Origin}");
                        socket.Close();
                    }
                };
                socket.OnClose = () => Log.Write("Conexão WebSocket fechada");
                socket.OnMessage = message =>
                {
                    try
                    {
                        Log.Write($"Mensagem recebida: {message}");
                        
                        // JSON that is not an object, such as an array, a number or the literal
                        // null, fails this test and gets 'Mensagem inválida'. Text that is not
                        // JSON at all throws instead and ends in the outer catch.
                        if (!(JsonConvert.DeserializeObject(message) is JObject json))
                        {
                            var erroResposta = new ErroResposta("Mensagem inválida!");
                            socket.Send(erroResposta.ToJson());
                            Log.Write("Mensagem inválida!");
                            return;
                        }

                        // Verifica Tipo
                        if (json["tipo"] == null)
                        {
                            var erroResposta = new ErroResposta("Propriedade 'tipo' não encontrada na requisição!");
                            socket.Send(erroResposta.ToJson());
                            Log.Write("Propriedade 'tipo' não encontrada na requisição!");
                            return;
                        }

                        // Converte int para enum
                        int tipoNumerico = json["tipo"].Value<int>();
                        // Value<int> converts the token, so a string such as "4" becomes 4, and a
                        // value that cannot convert throws to the outer catch. IsDefined then
                        // rejects any number outside 1 to 6, for example 7.
                        if (!Enum.IsDefined(typeof(TipoMensagem), tipoNumerico))
                        {
                            var erroResposta = new ErroResposta("Tipo de mensagem inválida!");
                            socket.Send(erroResposta.ToJson());
                            Log.Write("Tipo de mensagem inválida!");
                            return;
                        }

                        var tipoMensagem = (TipoMensagem)tipoNumerico;
                        RespostaBase resposta = new SucessoResposta("Sucesso");

                        switch (tipoMensagem)
                        {
                            case TipoMensagem.Imprimir:
                                resposta = ProcessarImpressao(json);
                                break;
                            case TipoMensagem.AbrirConfiguracao:
                                // Executa na thread da UI
                                Program.Invoke(() =>
                                {
                                    // A closed window has either been nulled by the Closed handler
                                    // or is no longer loaded, so a new one is created. A window
                                    // that is still open is only brought to the front, which keeps
                                    // a single instance across requests.
                                    if (Program.ConfigWindowInstance == null || !Program.ConfigWindowInstance.IsLoaded)
                                    {
                                        Program.ConfigWindowInstance = new ConfigWindow();
                                        // Clearing the shared reference on close lets the next
                                        // request create a new window instead of activating one
                                        // that is already closed.
                                        Program.ConfigWindowInstance.Closed += (s, e) => Program.ConfigWindowInstance = null;
                                        Program.ConfigWindowInstance.Show();
                                    }
                                    else
                                    {
                                        Program.ConfigWindowInstance.Activate();
                                    }
                                });

                                resposta = new SucessoResposta("Configuração aberta");
                                break;
                            case TipoMensagem.EncerrarAplicacao:
                                // The process ends here, so this request gets no reply.
                                Environment.Exit(0);
                                break;
                            case TipoMensagem.TestePlugin:
                                resposta = new SucessoResposta("Plugin funcionando");
                                break;
                            case TipoMensagem.ListarImpressoras:
                               resposta = ImpressoraService.ListarImpressoras();
                                break;
                            case TipoMensagem.ObterInfoMaquina:
                                resposta = ObterInfoMaquina();
                                break;
                            default:
                                // This is unreachable for values that passed IsDefined. If
                                // TipoMensagem gains a member with no case, the throw becomes an
                                // 'Erro interno' reply.
                                throw new ArgumentOutOfRangeException();
                        }

                        socket.Send(resposta.ToJson());
                        // ToJson is called a second time for the log, separately from the text
                        // that was sent.
                        Log.Write($"Resposta enviada: {resposta.ToJson()}");
                    }
                    catch (Exception ex)
                    {
                        // The exception's message is passed back to the client inside the error
                        // text.
                        var erroResposta = new ErroResposta($"Erro interno: {ex.Message}");
                        socket.Send(erroResposta.ToJson());
                        Log.Write($"Erro: {ex.Message}");
                    }
                };
                socket.OnError = error =>
                {
                    Log.Write($"Erro WebSocket: {error.Message}");
                };
            });
        }

        /// <summary>
        /// Validates a print request and passes it to ImpressoraService.ImprimirBase64.
        /// tipoImpressao and base64 are required, and impressora is optional. The checks run in
        /// order, so a request missing both required fields reports only tipoImpressao. Exceptions,
        /// such as a non-numeric tipoImpressao, come back as an ErroResposta rather than reaching
        /// the caller's catch.
        /// </summary>
        private static RespostaBase ProcessarImpressao(JObject json)
        {
            try
            {
                if (json["tipoImpressao"] == null)
                {
                    return new ErroResposta("Propriedade 'tipoImpressao' não encontrada na requisição!");
                }

                if (json["base64"] == null)
                {
                    return new ErroResposta("Propriedade 'base64' não encontrada na requisição!");
                }

                int tipoNumerico = json["tipoImpressao"].Value<int>();
                string base64 = json["base64"].Value<string>();
                // The null-conditional leaves a missing 'impressora' as null, and that null is
                // passed on to the print service.
                string impressoraSelecionada = json["impressora"]?.Value<string>();

                // The number must be one of TipoImpressao's sparse values: for example, 10 passes
                // and 5 is rejected.
                if (!Enum.IsDefined(typeof(TipoImpressao), tipoNumerico))
                {
                    return new ErroResposta("Tipo de impressão inválido!");
                }

                // A base64 that is JSON null or "" passes the presence check above but is stopped
                // here.
                if (string.IsNullOrEmpty(base64))
                {
                    return new ErroResposta("Base64 não pode ser vazio!");
                }

                // Processa a impressão
                return ImpressoraService.ImprimirBase64((TipoImpressao)tipoNumerico, base64, impressoraSelecionada);
            }
            catch (Exception ex)
            {
                return new ErroResposta($"Erro ao processar impressão: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the reply for a machine-information request. It takes the machine name from
        /// ConfiguracaoService, the Windows user and OS version from Environment, and the loaded
        /// configuration in the impressora member, and returns them as the data of a
        /// SucessoResposta. Any failure is logged and returned as an ErroResposta.
        /// </summary>
        private static RespostaBase ObterInfoMaquina()
        {
            try
            {
                var nomeMaquina = ConfiguracaoService.ObterNomeMaquina();
                var nomeUsuario = Environment.UserName;
                var versaoWindows = Environment.OSVersion.ToString();

                var config = ConfiguracaoService.CarregarConfiguracoes();

                var dadosMaquina = new
                {
                    nomeMaquina = nomeMaquina,
                    usuario = nomeUsuario,
                    versaoWindows = versaoWindows,
                    impressora = config
                };

                Log.Write($"Informações da máquina obtidas: {nomeMaquina}");
                return new SucessoResposta("Informações da máquina obtidas com sucesso", dadosMaquina);
            }
            catch (Exception ex)
            {
                Log.Write($"Erro ao obter informações da máquina: {ex.Message}");
                return new ErroResposta($"Erro ao obter informações da máquina: {ex.Message}");
            }
        }

        /// <summary>
        /// Disposes the current server and clears the field. It does nothing when no server is
        /// held, and its errors are only logged. Within this class only Reiniciar calls it.
        /// </summary>
        private static void Parar()
        {
            try
            {
                if (_server != null)
                {
                    _server.Dispose();
                    _server = null;
                    Log.Write("Socket parado com sucesso");
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Erro ao parar socket: {ex.Message}");
            }
        }

        /// <summary>
        /// Stops the server, waits one second, and then calls Executar, which reloads the socket
        /// configuration, so a changed Ip, Porta or Origens takes effect. If Executar throws, the
        /// error is only logged, and no server is left running because Parar has already cleared
        /// it.
        /// </summary>
        public static void Reiniciar()
        {
            try
            {
                Log.Write("Reiniciando socket...");
                
                // Para o socket atual
                Parar();
                
                // Aguarda um pouco para garantir que o socket foi fechado
                System.Threading.Thread.Sleep(1000);
                
                // Inicia um novo socket
                Executar();
                
                Log.Write("Socket reiniciado com sucesso");
            }
            catch (Exception ex)
            {
                Log.Write($"Erro ao reiniciar socket: {ex.Message}");
            }
        }
    }
}

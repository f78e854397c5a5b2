using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using MelveRex.ObjetosDeValor;
using MelveRex.ObjetosDeValor.Enums;

namespace MelveRex.Services
{
    /// <summary>
    /// Serviço para gerenciar configurações de impressoras e socket
    /// </summary>
    public static class ConfiguracaoService
    {
        /// <summary>
        /// Both files sit next to the executable and are shared by every machine that runs from
        /// that folder; each entry is keyed by NomeMaquina.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json");
        private static readonly string ConfigSocketPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config-socket.json");
        /// <summary>
        /// The machine name is read once per process, so all reads and writes in this run use the
        /// same key.
        /// </summary>
        private static readonly string NomeMaquinaAtual = Environment.MachineName;

        /// <summary>
        /// Carrega configurações locais da máquina atual.
        /// </summary>
        public static Dictionary<TipoImpressao, string> CarregarConfiguracoes()
        {
            try
            {
                if (!File.Exists(ConfigPath))
                    return new Dictionary<TipoImpressao, string>();

                var json = File.ReadAllText(ConfigPath);
                var configuracoes = JsonConvert.DeserializeObject<List<ConfiguracaoImpressora>>(json);

                var resultado = new Dictionary<TipoImpressao, string>();
                // Only entries for this machine are kept; if one print type appears more than
                // once, the last entry wins.
                foreach (var configuracao in configuracoes.Where(c => c.NomeMaquina == NomeMaquinaAtual))
                {
                    resultado[configuracao.TipoImpressao] = configuracao.NomeImpressora;
                }
                return resultado;
            }
            catch (Exception ex)
            {
                // A missing file, unreadable JSON or a null list all end in an empty dictionary,
                // so callers see "nothing configured" and not an exception.
                Log.Write($"Erro ao carregar configurações: {ex.Message}");
                return new Dictionary<TipoImpressao, string>();
            }
        }

        /// <summary>
        /// Carrega todas as configurações para operações de escrita (preserva outras máquinas).
        /// </summary>
        private static List<ConfiguracaoImpressora> CarregarTodasConfiguracoes()
        {
            try
            {
                if (!File.Exists(ConfigPath))
                    return new List<ConfiguracaoImpressora>();

                var json = File.ReadAllText(ConfigPath);
                // A file that holds the JSON literal null becomes an empty list, so the RemoveAll
                // and AddRange below always have a list to work on.
                return JsonConvert.DeserializeObject<List<ConfiguracaoImpressora>>(json) ?? new List<ConfiguracaoImpressora>();
            }
            catch (Exception ex)
            {
                Log.Write($"Erro ao carregar todas as configurações: {ex.Message}");
                return new List<ConfiguracaoImpressora>();
            }
        }

        /// <summary>
        /// Salva configurações da máquina atual sem afetar outras máquinas.
        /// </summary>
        public static void SalvarConfiguracoes(Dictionary<TipoImpressao, string> configuracoes)
        {
            try
            {
                // Carrega todas as configurações existentes (de todas as máquinas)
                var todasConfiguracoes = CarregarTodasConfiguracoes();

                // Remove apenas as configurações desta máquina específica
                todasConfiguracoes.RemoveAll(c => c.NomeMaquina == NomeMaquinaAtual);

                // Adiciona as novas configurações desta máquina
                todasConfiguracoes.AddRange(
                    configuracoes.Select(config => new ConfiguracaoImpressora
                    {
                        NomeMaquina = NomeMaquinaAtual,
                        TipoImpressao = config.Key,
                        NomeImpressora = config.Value
                    })
                );

                // Salva todas as configurações preservando as de outras máquinas
                var json = JsonConvert.SerializeObject(todasConfiguracoes, Formatting.Indented);
                // The whole file is rewritten. If reading failed above, the list started empty,
                // and entries for other machines are lost in this write.
                File.WriteAllText(ConfigPath, json);

                Log.Write($"Configurações salvas com sucesso para máquina: {NomeMaquinaAtual}");
            }
            catch (Exception ex)
            {
                // A failed save is only logged; the caller gets no signal and the file keeps its
                // earlier content.
                Log.Write($"Erro ao salvar configurações: {ex.Message}");
            }
        }

        /// <summary>
        /// Obtém o nome da impressora configurada para um tipo específico
        /// </summary>
        public static string ObterImpressora(TipoImpressao tipo)
        {
            var configuracoes = CarregarConfiguracoes();
            // Null means "no printer for this type"; ImprimirBase64 relies on this to fall back to
            // the printer the caller passed in.
            return configuracoes.TryGetValue(tipo, out string impressora) ? impressora : null;
        }

        /// <summary>
        /// Valida se uma impressora existe na máquina atual
        /// </summary>
        /// <param name="nomeImpressora">Nome da impressora a ser validada</param>
        /// <returns>True se a impressora existe, False caso contrário</returns>
        public static bool ValidarImpressoraNaMaquina(string nomeImpressora)
        {
            try
            {
                var impressorasInstaladas = PrinterSettings.InstalledPrinters.Cast<string>().ToList();

                // The match ignores letter case, because ListarImpressoras reports names in upper
                // case and a name chosen from that list must still match.
                if (impressorasInstaladas.Any(p => p.Equals(nomeImpressora, StringComparison.OrdinalIgnoreCase)))
                {
                    Log.Write($"Impressora '{nomeImpressora}' encontrada na máquina");
                    return true;
                }
                else
                {
                    Log.Write($"Impressora '{nomeImpressora}' não encontrada na máquina. Impressoras disponíveis: {string.Join(", ", impressorasInstaladas)}");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Write($"Erro ao validar impressora na máquina: {ex.Message}");
                // If the printer list cannot be read, the printer counts as not installed.
                return false;
            }
        }

        /// <summary>
        /// Obtém o nome da máquina atual
        /// </summary>
        public static string ObterNomeMaquina()
        {
            return NomeMaquinaAtual;
        }

        /// <summary>
        /// Carrega a configuração do socket para a máquina atual
        /// </summary>
        public static ConfiguracaoSocket CarregarConfiguracaoSocket()
        {
            string ipLocal = null;
            try
            {
                // Read before the try body goes further, so the catch can reuse it in its
                // fallback.
                ipLocal = ObterIpLocal();

                if (!File.Exists(ConfigSocketPath))
                {
                    // Se o arquivo não existe, cria uma configuração padrão
                    var configPadrao = new ConfiguracaoSocket
                    {
                        NomeMaquina = NomeMaquinaAtual,
                        Ip = ipLocal,
                        Porta = 8182
                    };
                    // The first run writes a default entry on port 8182 so the file exists next
                    // time.
                    SalvarConfiguracaoSocket(configPadrao);
                    return configPadrao;
                }

                var json = File.ReadAllText(ConfigSocketPath);
                var configuracoes = JsonConvert.DeserializeObject<List<ConfiguracaoSocket>>(json);

                // Procura pela configuração da máquina atual
                var configuracaoMaquina = configuracoes?.FirstOrDefault(c => c.NomeMaquina == NomeMaquinaAtual);

                if (configuracaoMaquina != null)
                {
                    return configuracaoMaquina;
                }
                else
                {
                    // Se não encontrou configuração para a máquina atual, cria uma padrão
                    var configPadrao = new ConfiguracaoSocket
                    {
                        NomeMaquina = NomeMaquinaAtual,
                        Ip = ipLocal,
                        Porta = 8182
                    };
                    // No entry for this machine: a default is saved for this machine only, and
                    // entries for other machines are kept.
                    SalvarConfiguracaoSocket(configPadrao);
                    return configPadrao;
                }
            }
            catch (Exception ex)
            {
                // On a read or parse error the default is returned but not saved, so a damaged
                // file is not overwritten here.
                Log.Write($"Erro ao carregar configuração do socket: {ex.Message}");
                // Retorna configuração padrão em caso de erro
                return new ConfiguracaoSocket
                {
                    NomeMaquina = NomeMaquinaAtual,
                    Ip = ipLocal ?? ObterIpLocal(),
                    Porta = 8182
                };
            }
        }

        /// <summary>
        /// Salva a configuração do socket para a máquina atual
        /// </summary>
        public static void SalvarConfiguracaoSocket(ConfiguracaoSocket configuracao)
        {
            try
            {
                List<ConfiguracaoSocket> todasConfiguracoes = new List<ConfiguracaoSocket>();

                // Carrega configurações existentes se o arquivo existe
                if (File.Exists(ConfigSocketPath))
                {
                    var jsonExistente = File.ReadAllText(ConfigSocketPath);
                    todasConfiguracoes = JsonConvert.DeserializeObject<List<ConfiguracaoSocket>>(jsonExistente) ?? new List<ConfiguracaoSocket>();
                }

                // Remove apenas a configuração desta máquina específica
                todasConfiguracoes.RemoveAll(c => c.NomeMaquina == NomeMaquinaAtual);

                // Adiciona a nova configuração desta máquina
                todasConfiguracoes.Add(configuracao);

                var json = JsonConvert.SerializeObject(todasConfiguracoes, Formatting.Indented);
                // Replaces only this machine's entry; the caller's object is stored as is,
                // including its NomeMaquina.
                File.WriteAllText(ConfigSocketPath, json);

                Log.Write($"Configuração do socket salva com sucesso para máquina: {NomeMaquinaAtual}");
            }
            catch (Exception ex)
            {
                Log.Write($"Erro ao salvar configuração do socket: {ex.Message}");
            }
        }

        /// <summary>
        /// Obtém o IP local da máquina (endereço de loopback)
        /// </summary>
        /// <returns>IP local da máquina</returns>
        private static string ObterIpLocal()
        {
            // Always the loopback address, so the default socket config listens only on local
            // connections.
            return "127.0.0.1";
        }
    }
}

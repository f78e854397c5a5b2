using System.Collections.Generic;

namespace MelveRex.ObjetosDeValor;

/// <summary>
/// Parameterless constructor kept explicit so JSON deserialization can build it.
/// </summary>
public class ConfiguracaoSocket
{
    public ConfiguracaoSocket()
    {
    }

    public string NomeMaquina { get; set; }
    public string Ip { get; set; }
    public int Porta { get; set; }
    /// <summary>
    /// Origins of the web pages the socket answers; with none listed, every origin is answered.
    /// </summary>
    public List<string> Origens { get; set; }
}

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
}

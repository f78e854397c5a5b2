/*
 * Plain data record pairing a machine and print type with a printer name.
 */
using MelveRex.ObjetosDeValor.Enums;

namespace MelveRex.ObjetosDeValor;

public class ConfiguracaoImpressora
{
    public string NomeMaquina { get; set; }
    public TipoImpressao TipoImpressao { get; set; }
    public string NomeImpressora { get; set; }
}

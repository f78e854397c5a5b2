/*
 * Holds a print message's kind, print type and Base64-encoded content.
 */
using MelveRex.ObjetosDeValor.Enums;

namespace MelveRex.ObjetosDeValor.Mensagens;

public class MensagemImpressao
{
    public TipoMensagem Tipo { get; set; }
    public TipoImpressao TipoImpressao { get; set; }
    public string Base64 { get; set; }
}

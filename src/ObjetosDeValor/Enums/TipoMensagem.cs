/*
 * Numbers that a socket request's 'tipo' field selects, each handled by one switch branch.
 */
namespace MelveRex.ObjetosDeValor.Enums
{
    public enum TipoMensagem
    {
        Imprimir = 1,
        AbrirConfiguracao = 2,
        EncerrarAplicacao = 3,
        TestePlugin = 4,
        ListarImpressoras = 5,
        ObterInfoMaquina = 6
    }
}

/*
 * Lists the print jobs a request can name by number, each with a Description text that
 * GetDescription can show. The numbers are sparse: fiscal documents use 1 to 4, sales and service
 * documents use 10 to 15, and receipts use 20 to 22.
 */
using System.ComponentModel;

namespace MelveRex.ObjetosDeValor.Enums
{
    public enum TipoImpressao
    {
        [Description("NFE (MODELO 55)")]
        NFE = 1,
        [Description("NFCE (MODELO 65)")]
        NFCE = 2,
        [Description("NOTA FISCAL (MODELO 01)")]
        NF_MANUAL = 3,
        [Description("NFSE (SERVIÇO ELETRÔNICO)")]
        NFSE = 4,
        /// <summary>
        /// Because of the gaps, a number such as 5 is not defined, and the socket request check
        /// rejects it.
        /// </summary>
        [Description("PRÉ VENDA")]
        PRE_VENDA = 10,
        [Description("ORÇAMENTO")]
        ORCAMENTO = 11,
        [Description("ORDEM DE SERVIÇO")]
        ORDEM_SERVICO = 12,
        [Description("RECEITUÁRIO")]
        RECEITUARIO = 13,
        [Description("CONDICIONAL")]
        CONDICIONAL = 14,
        [Description("ORDEM DE PRODUÇÃO")]
        ORDEM_PRODUCAO = 15,
        [Description("CLIENTE RECIBO FINANCEIRO")]
        RECIBO_CLIENTE = 20,
        [Description("FORNECEDOR RECIBO FINANCEIRO")]
        RECIBO_FORNECEDOR = 21,
        [Description("COMPROVANTE TEF")]
        COMPROVANTE_TEF = 22
    }
}

/*
 * Response objects serialized to JSON: success responses set Sucesso true and may carry Dados,
 * error responses set it false, and both carry Mensagem.
 */
using Newtonsoft.Json;

namespace MelveRex.ObjetosDeValor.Respostas;

public abstract class RespostaBase
{
    public bool Sucesso { get; set; }
    public string Mensagem { get; set; }

    public string ToJson()
    {
        // Serializes the runtime type, so a SucessoResposta's Dados is included in the JSON.
        return JsonConvert.SerializeObject(this);
    }
}

public class SucessoResposta : RespostaBase
{
    public object Dados { get; set; }
    
    public SucessoResposta(string mensagem = "Sucesso")
    {
        Sucesso = true;
        Mensagem = mensagem;
    }
    
    public SucessoResposta(string mensagem, object dados)
    {
        Sucesso = true;
        Mensagem = mensagem;
        Dados = dados;
    }
}

public class ErroResposta : RespostaBase
{
    public ErroResposta(string mensagem)
    {
        Sucesso = false;
        Mensagem = mensagem;
    }
}

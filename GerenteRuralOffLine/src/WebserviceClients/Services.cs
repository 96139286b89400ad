using System.Collections.Generic;
using DataTransfer.DTO;
using WebserviceClients.Rest;

namespace WebserviceClients
{
    /// <summary>
    /// One shared instance of each service; they hold no state.
    /// </summary>
    public static class Services
    {
        public static readonly Autenticacao Autenticacao = new Autenticacao();
        public static readonly Administracao Administracao = new Administracao();
        public static readonly Estoques Estoques = new Estoques();
        public static readonly Estoques2 Estoques2 = new Estoques2();
    }

    /// <summary>
    /// Every call is a POST to TypeName/metodo, so renaming a subclass changes its route. Estoques2
    /// calls go to Estoques2/...
    /// </summary>
    public abstract class Servico
    {
        protected T Chama<T>(string metodo, params object[] argumentos)
        {
            // The arguments travel as one positional JSON array. With none it is still an empty
            // array, never null, so ConsultaVersaoDoServico posts [] rather than making a GET.
            return RestClient.Requisita<T>(GetType().Name + "/" + metodo, argumentos);
        }
    }

    public class Autenticacao : Servico
    {
        public string ConsultaVersaoDoServico() => Chama<string>("ConsultaVersaoDoServico");

        public SessaoDTO Autentica(CredenciaisDeUsuario credenciais, bool forcaEncerramentoDeOutraSessao) => Chama<SessaoDTO>("Autentica", credenciais, forcaEncerramentoDeOutraSessao);
    }

    public class Administracao : Servico
    {
        public int? ConsultaPermissao(string sessionId, int idPerfil, int idPermissao) => Chama<int?>("ConsultaPermissao", sessionId, idPerfil, idPermissao);
    }

    public class Estoques : Servico
    {
        public List<ItemDeEstoqueDTO> ListaItensDeEstoqueComPesagemHabilitada(string sessionId) => Chama<List<ItemDeEstoqueDTO>>("ListaItensDeEstoqueComPesagemHabilitada", sessionId);
    }

    public class Estoques2 : Servico
    {
        public List<BalancaDTO> ListaBalancasAutorizadas(string sessionId, int idUsuario) => Chama<List<BalancaDTO>>("ListaBalancasAutorizadas", sessionId, idUsuario);

        public BalancaDTO ConsultaBalanca(string sessionId, int idBalanca) => Chama<BalancaDTO>("ConsultaBalanca", sessionId, idBalanca);

        public List<MotoristaDTO> ListaMotoristas(string sessionId) => Chama<List<MotoristaDTO>>("ListaMotoristas", sessionId);

        public List<PesagemDTO> SalvaPesagens(string sessionId, List<PesagemDTO> pesagens) => Chama<List<PesagemDTO>>("SalvaPesagens", sessionId, pesagens);
    }
}

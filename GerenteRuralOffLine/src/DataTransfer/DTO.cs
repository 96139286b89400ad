using System;

namespace DataTransfer.DTO
{
    public class CredenciaisDeUsuario
    {
        public string NomeDoUsuario { get; set; }
        public string SenhaDoUsuario { get; set; }
        public string NomeDoComputadorCliente { get; set; }
        public string EnderecoIpDoComputadorCliente { get; set; }
        public string NomeDoUsuarioNoWindows { get; set; }
        public string NomeDoBancoDeDados { get; set; }
    }

    public class SessaoDTO
    {
        public string Id { get; set; }
        public string NomeDoComputadorCliente { get; set; }
        public string EnderecoIpDoComputadorCliente { get; set; }
        public string NomeDoUsuarioNoWindows { get; set; }
        public UsuarioDTO Usuario { get; set; }
    }

    public class UsuarioDTO
    {
        public int Id { get; set; }
        public int IdPerfil { get; set; }
    }

    public class UsuarioLocalDTO
    {
        public string Nome { get; set; }
        public string Senha { get; set; }
    }

    public class BalancaDTO
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
        public int? IdBalancaAuxiliar { get; set; }

        public override string ToString()
        {
            return Descricao;
        }
    }

    public class ItemDeEstoqueDTO
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
    }

    public class MotoristaDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }

    public class EmpresaDTO
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }

    public class PesagemDTO
    {
        public int? Id { get; set; }
        public int IdBalanca { get; set; }
        public DateTime Data { get; set; }
        public string NomeDoComputador { get; set; }
        public decimal PesoLiquido { get; set; }
    }
}

namespace DataTransfer.Proxy
{
    public class LavouraProxy
    {
        public int Id { get; set; }
        public string Descricao { get; set; }
    }
}

using System.Collections.Generic;
using System.IO;
using DataTransfer.DTO;
using DataTransfer.Proxy;
using Newtonsoft.Json;
using Presentation.Infra.Context;

namespace GRLocalRepository
{
    // Cada repositório guarda os seus dados num arquivo JSON próprio em Context.AppDataFolder.
    public abstract class JsonRepository<T> where T : class
    {
        private string Arquivo => Path.Combine(Context.AppDataFolder, GetType().Name + ".json");

        protected T Le()
        {
            return File.Exists(Arquivo) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(Arquivo)) : null;
        }

        public void Salva(T dados)
        {
            File.WriteAllText(Arquivo, JsonConvert.SerializeObject(dados, Formatting.Indented));
        }
    }

    public class UsuarioLocalRepository : JsonRepository<UsuarioLocalDTO>
    {
        public UsuarioLocalDTO ConsultaUsuario() => Le();
    }

    public class BalancaRepository : JsonRepository<List<BalancaDTO>> { }

    public class ItemDeEstoqueRepository : JsonRepository<List<ItemDeEstoqueDTO>>
    {
        public void SalvaItens(List<ItemDeEstoqueDTO> itens) => Salva(itens);
    }

    public class MotoristaRepository : JsonRepository<List<MotoristaDTO>> { }

    public class EmpresaRepository : JsonRepository<List<EmpresaDTO>> { }

    public class LavouraParaPesagemRepository : JsonRepository<List<LavouraProxy>> { }

    public class PesagemRepository : JsonRepository<List<PesagemDTO>>
    {
        public List<PesagemDTO> Lista() => Le() ?? new List<PesagemDTO>();

        public void Substitui(List<PesagemDTO> pesagens) => Salva(pesagens);
    }
}

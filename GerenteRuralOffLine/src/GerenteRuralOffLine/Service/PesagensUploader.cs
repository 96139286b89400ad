using System;
using System.Linq;
using Domain.interfaces;
using GRLocalRepository;
using WebserviceClients;

namespace GerenteRuralOffLine.Service
{
    public class PesagensUploader : IPesagensUploader
    {
        public void ProcessaPesagens(object state)
        {
            try
            {
                // Após um login offline ainda não há sessão no servidor.
                if (Login.Session == null)
                    Login.Session = Services.Autenticacao.Autentica(Login.Credenciais, false);

                var repository = new PesagemRepository();
                var pesagens = repository.Lista();
                var novas = pesagens.Where(p => p.Id == null && p.NomeDoComputador == Login.Credenciais.NomeDoComputadorCliente).ToList();
                if (!novas.Any())
                    return;

                var enviadas = Services.Estoques2.SalvaPesagens(Login.SessionId, novas);
                repository.Substitui(pesagens.Except(novas).Concat(enviadas).ToList());
            }
            catch (Exception e)
            {
                LoggerWriter.Write("Envio de pesagens: " + e.Message);
            }
        }
    }
}

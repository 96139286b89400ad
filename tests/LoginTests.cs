using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataTransfer.DTO;
using Facilities.classes;
using GerenteRuralOffLine.Service;
using GerenteRuralOffLine.Views;
using GRDataLink;
using GRLocalRepository;
using Newtonsoft.Json.Linq;
using Presentation.Infra.Context;
using WebserviceClients;
using WebserviceClients.Rest;
using Xunit;

namespace GerenteRural.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// The password is stored as its MD5 hash, the same form the credentials carry.
        /// </summary>
        private static void SalvaUsuarioLocal() =>
            new UsuarioLocalRepository().Salva(new UsuarioLocalDTO { Nome = "JOAO", Senha = CryptografyProvider.asMD5("joao123") });

        [Fact]
        public void AbreComONomeDoRegistroESairEncerra()
        {
            Apoio.Conecta(Apoio.Desligado);
            // The name saved here is expected prefilled in the login box.
            Apoio.Registro.SetValue(Apoio.Chave, "USER_NAME", "MARIA", true);
            string titulo = null, nome = null;

            // Registered before RodaMain, which blocks until Main returns. The Cancel click is
            // what lets Main end.
            Apoio.Responde("LoginView", f =>
            {
                titulo = f.Text;
                nome = f.Controls.Find("tbNome", true)[0].Text;
                ((Button)f.CancelButton).PerformClick();
            });
            Apoio.RodaMain(typeof(LoginView).Assembly);

            Assert.Equal("Gerente Rural - Login", titulo);
            Assert.Equal("MARIA", nome);
        }

        [Fact]
        public void NomeESenhaObrigatorios()
        {
            var view = Apoio.Entra("", "");

            Assert.Contains("Nome não informado!", view.Mensagens.Single());
            Assert.Contains("Senha não informada!", view.Mensagens.Single());
            Assert.Null(view.Fechou);
        }

        [Fact]
        public void PrimeiroLoginOnlineBaixaABalancaEscolhida()
        {
            Apoio.Conecta(Apoio.Servidor);

            // Escolha = 1 picks scale 1 out of those offered.
            var view = Apoio.Entra("JOAO", "joao123", new ViewDeTeste { Escolha = 1 });

            Assert.Equal(new[] { 1, 3 }, view.Oferecidas);
            // Each group lists the Ids saved in one repository file, in the order of the names. So
            // "1,2 1,2 1,2 1,2 1" means the LavouraParaPesagem file holds only Id 1.
            Assert.Equal("1,2 1,2 1,2 1,2 1", string.Join(" ", new[] { "Balanca", "ItemDeEstoque", "Motorista", "Empresa", "LavouraParaPesagem" }
                .Select(r => string.Join(",", JArray.Parse(File.ReadAllText(Path.Combine(Context.AppDataFolder, r + "Repository.json"))).Select(x => x["Id"])))));
            var pesagens = new PesagemRepository().Lista();
            Assert.Contains(pesagens, p => p.Id == 2);
            // Only pesagens of the chosen scale are expected locally, and pesagem 3 not at all.
            Assert.DoesNotContain(pesagens, p => p.Id == 3 || p.IdBalanca != 1);
            Assert.Equal("JOAO", new UsuarioLocalRepository().ConsultaUsuario().Nome);
            Assert.Equal("JOAO", Apoio.Registro.GetValue(Apoio.Chave, "USER_NAME"));
            Assert.True(view.Fechou);
        }

        [Fact]
        public void SessaoEmOutroComputador_RecusadaOuEncerrada()
        {
            Apoio.Conecta(Apoio.Servidor);
            SalvaUsuarioLocal();
            // Opens the server session from another computer first. The test server then returns
            // that open session to the next unforced login, which must refuse it.
            Services.Autenticacao.Autentica(new CredenciaisDeUsuario
            {
                NomeDoUsuario = "JOAO", SenhaDoUsuario = CryptografyProvider.asMD5("joao123"),
                NomeDoComputadorCliente = "OUTRO", NomeDoBancoDeDados = "GERENTERURAL"
            }, true);

            var recusa = Apoio.Entra("JOAO", "joao123");
            Assert.Contains("sessão aberta no computador OUTRO", recusa.Mensagens.Single());
            Assert.Null(recusa.Fechou);

            // Confirming forces the other session out, so the session now carries this computer's
            // name.
            var aceita = Apoio.Entra("JOAO", "joao123", new ViewDeTeste { RespostaConfirma = true });
            Assert.True(aceita.Fechou);
            Assert.Equal(Login.Credenciais.NomeDoComputadorCliente, Login.Session.NomeDoComputadorCliente);
        }

        [Fact]
        public void SenhaErrada_SemBalanca_SemPermissao_NaoEntram()
        {
            Apoio.Conecta(Apoio.Servidor);

            var recusas = new[] { Apoio.Entra("JOAO", "errada"), Apoio.Entra("PEDRO", "pedro123"), Apoio.Entra("MARIA", "maria123") };

            Assert.Equal(new[] { "Usuário ou senha inválidos!", "Nenhuma balança autorizada ao usuário!", "Usuário sem permissão para bloquear a balança!" },
                         recusas.Select(v => v.Mensagens.Single()));
            Assert.All(recusas, v => Assert.Null(v.Fechou));
            // No refusal leaves a local user behind.
            Assert.Null(new UsuarioLocalRepository().ConsultaUsuario());
        }

        [Fact]
        public void LoginOfflineConfereOUsuarioLocal()
        {
            Apoio.Conecta(Apoio.Desligado);
            Assert.StartsWith("Sem informações para autenticação offline", Apoio.Entra("JOAO", "joao123").Mensagens.Single());

            SalvaUsuarioLocal();
            Assert.Equal("Acesso negado!", Apoio.Entra("JOAO", "outra").Mensagens.Single());
            Assert.True(Apoio.Entra("JOAO", "joao123").Fechou);
            // An offline login opens no server session.
            Assert.Null(Login.Session);
        }

        [Fact]
        public void ParametrosDeConexaoMudamOServidorDoLogin()
        {
            Apoio.Conecta(Apoio.Desligado);
            SalvaUsuarioLocal();

            using (var form = new FEditaParametrosDeConexao())
            {
                // Show makes the button selectable; PerformClick does nothing on a button that
                // cannot be selected.
                form.Show();
                form.Controls.Find("tbServidor", true)[0].Text = Apoio.Servidor;
                ((Button)form.AcceptButton).PerformClick();
            }

            // Conecta pointed at Desligado, so a session here shows that the form switched the
            // address.
            Assert.True(Apoio.Entra("JOAO", "joao123", new ViewDeTeste { RespostaConfirma = true }).Fechou);
            Assert.NotNull(Login.Session);
        }

        [Fact]
        public void EnvioAgendadoMandaSoAsPesagensQueOServidorNaoTem()
        {
            Apoio.Conecta(Apoio.Servidor);
            SalvaUsuarioLocal();
            Assert.True(Apoio.Entra("JOAO", "joao123", new ViewDeTeste { RespostaConfirma = true }).Fechou);
            // RestClient keeps its own SessionId, which the server checks on REST routes.
            RestClient.SessionId = Login.SessionId;
            Func<int> noServidorHoje = () => RestClient.Get<List<PesagemDTO>>("EstoquesAPI/Pesagens/PesagensParaUsoOffline", 1, DateTime.Today, DateTime.Today).Count;
            var antes = noServidorHoje();
            var repository = new PesagemRepository();
            // Two local pesagens without an Id: one from this computer and one from another.
            repository.Substitui(new List<PesagemDTO>
            {
                new PesagemDTO { IdBalanca = 1, Data = DateTime.Today, NomeDoComputador = Login.Credenciais.NomeDoComputadorCliente, PesoLiquido = 30500 },
                new PesagemDTO { IdBalanca = 1, Data = DateTime.Today, NomeDoComputador = "OUTRO", PesoLiquido = 29800 }
            });

            // Waits up to 30 seconds for the scheduled upload to give a pesagem its server Id. The
            // explicit run after it must not send that pesagem again.
            Assert.True(Apoio.Espera(() => repository.Lista().Any(p => p.Id != null), 30));
            DataLinkProxy.PesagensUploader.ProcessaPesagens(null);

            // Exactly one more pesagem is expected on the server, and the other computer's stays
            // unsent.
            Assert.Equal(antes + 1, noServidorHoje());
            Assert.Null(repository.Lista().Single(p => p.NomeDoComputador == "OUTRO").Id);
        }

        [Fact]
        public void ErroDoEnvioVaiParaOLog()
        {
            // Nothing listens at Desligado, so the upload fails and is expected to leave a log
            // line.
            Apoio.Conecta(Apoio.Desligado);

            new PesagensUploader().ProcessaPesagens(null);

            var ultima = File.ReadAllLines(Path.Combine(Context.AppDataFolder, "gerenteRural.log")).Last();
            // The line must start with a timestamp shaped 00/00/0000 00:00:00, followed by the
            // prefix.
            Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d: Envio de pesagens: ", ultima);
        }
    }
}

/*
 * Drives the login dialog. Submete validates the name and password and builds credentials: the
 * name is trimmed and upper-cased, the password trimmed, lower-cased and hashed with asMD5, and
 * machine name, IPv4 address, Windows user and database name are added. It then asks the service
 * for its version. A null version means the service is unreachable, so the user is checked against
 * the locally stored one. Otherwise the user authenticates online, and a first or different user
 * picks a scale and downloads its data into local repositories. On success it stores the
 * credentials, remembers the user name in the registry, starts the scheduled tasks and closes the
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Domain.selectable;
using GerenteRuralOffLine.Interfaces;
using GerenteRuralOffLine.Service;
using GerenteRuralOffLine.Views;
using GRBase.viewModel;
using GRLocalRepository;
using WebserviceClients.Rest;
using Presentation.Infra.Context;
using Presentation.Infra.Registry;
using Microsoft.Win32;
using WebserviceClients;
using Facilities.classes;
using DataTransfer.DTO;
using PropertyChanged;
using DataTransfer.Proxy;

namespace GerenteRuralOffLine.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class LoginViewModel : VmBase
    {
        /// <summary>
        /// Used for cursors, error messages, confirmation, item selection and closing the dialog.
        /// </summary>
        private readonly ILoginView view;

        private readonly RegistryService registryService = new RegistryService();

        public string NomeDoAplicativo => Context.NomeDoAplicativo + " - Login";

        /// <summary>
        /// Read again on every access from HKEY_CURRENT_USER under Context.ChaveDoRegistro.
        /// </summary>
        public RegistryKey Key => registryService.GetKey(Registry.CurrentUser, Context.ChaveDoRegistro);

        private string nome;

        public string Nome
        {
            get
            {
                // Lazily loads the last saved user name. Once a value is cached or set, the
                // registry is no longer read; a null result is read again next time.
                if (nome != null) return nome;
                nome = registryService.GetValue(Key, "USER_NAME");
                return nome;
            }

            set
            {
                if (string.Equals(nome, value, StringComparison.Ordinal)) return;
                nome = value;
            }
        }

        private string senha;

        public string Senha
        {
            get => senha;
            set
            {
                if (string.Equals(senha, value, StringComparison.Ordinal))
                    return;
                senha = value;
            }
        }

        /// <summary>
        /// Cached only on success. A failure leaves it null, so the next access queries the service
        /// again and may show the message again.
        /// </summary>
        private ExtendedSelectableList balancasAutorizadas;

        public ExtendedSelectableList BalancasAutorizadas
        {
            get
            {
                if (balancasAutorizadas != null)
                    return balancasAutorizadas;

                try
                {
                    view.showWaitCursor();

                    var balancas = Services.Estoques2.ListaBalancasAutorizadas(Login.SessionId, Login.IdUsuario).ToList();
                    // Drops scales that are the auxiliary of another listed scale. For example, A
                    // (auxiliary B), B and C gives ids [B] and keeps A and C. The auxiliary is
                    // fetched later together with its main scale in obtemBalancas.
                    var idsBalancasAuxiliares = balancas.Where(b => b.IdBalancaAuxiliar.HasValue).Select(b => b.IdBalancaAuxiliar.Value).ToList();
                    balancas = balancas.Where(b => !idsBalancasAuxiliares.Contains(b.Id)).ToList();

                    if (!balancas.Any())
                        throw new Exception("Nenhuma balança autorizada ao usuário!");

                    balancasAutorizadas = new ExtendedSelectableListFactory().Create(balancas, null);

                    return balancasAutorizadas;
                }
                catch (Exception e)
                {
                    // selecionaBalanca treats this null as no scale available.
                    view.showMessage(e);
                    return null;
                }
                finally
                {
                    view.showDefaultCursor();
                }
            }
        }

        public LoginViewModel(ILoginView view)
        {
            this.view = view;
            // Runs before the bindings read NomeDoAplicativo, Key or Context.DatabaseName.
            Context.Inicializa();
        }

        public void Submete()
        {
            try
            {
                // Must precede montaCredenciais, which calls Trim on Nome and Senha and would
                // throw on null.
                valida();

                var credenciais = montaCredenciais();

                // Any failure to reach the service yields null here, which selects offline mode.
                var versao = obtemVersaoDoServico();

                prossegueParaALogica(versao, credenciais);
            }
            catch (Exception e)
            {
                view.showMessage(e);
            }
            finally
            {
                view.showDefaultCursor();
            }
        }

        private void prossegueParaALogica(string versaoDoServico, CredenciaisDeUsuario credenciais)
        {
            // The offline path signals failure by throwing; the online path returns false when the
            // user declines or no scale is chosen.
            if (versaoDoServico == null)
            {
                // cliente está offline
                autenticaUsuarioOffline(credenciais);
            }

            if (versaoDoServico != null)
            {
                // cliente está on line
                if (!autenticaUsuarioOnline(credenciais))
                    return;
            }

            // Reached only after authentication succeeded in either mode.
            Login.Credenciais = credenciais;

            // Saves the name as bound to the text box, not the trimmed form used in the
            // credentials.
            registryService.SetValue(Key, "USER_NAME", Nome, true);

            TarefasAgendadasService.Inicializa();

            view.Fecha(true);
        }

        private void autenticaUsuarioOffline(CredenciaisDeUsuario credenciais)
        {
            var usuarioRepository = new UsuarioLocalRepository();
            var usuarioLocal = usuarioRepository.ConsultaUsuario();

            if (usuarioLocal == null)
                throw new Exception("Sem informações para autenticação offline. Por favor, aguarde disponibilidade do sistema on line!");

            // The stored Senha is the hash saved after an online login, so hash is compared with
            // hash.
            if(credenciais.NomeDoUsuario != usuarioLocal.Nome || credenciais.SenhaDoUsuario != usuarioLocal.Senha)
                throw new Exception("Acesso negado!");
        }

        private bool autenticaUsuarioOnline(CredenciaisDeUsuario credenciais)
        {
            // The first attempt passes false. If the server reports another computer or Windows
            // user, the user is asked, and on confirmation a second call passes true, which the
            // message says ends that other session.
            Login.Session = Services.Autenticacao.Autentica(credenciais, false);

            // The truncated machine name from obtemNomeDoComputador is compared here, so it must
            // be built the same way on every login.
            var computadorIgual = Login.Session.NomeDoComputadorCliente == credenciais.NomeDoComputadorCliente;
            var usuarioWindowsIgual = Login.Session.NomeDoUsuarioNoWindows == credenciais.NomeDoUsuarioNoWindows;
            if (!computadorIgual || !usuarioWindowsIgual)
            {
                string msg = "Usuário possui uma sessão aberta no computador " + Login.Session.NomeDoComputadorCliente + ", endereço " +
                                Login.Session.EnderecoIpDoComputadorCliente + ".\nSe você prosseguir, aquela sessão será encerrada.\n\nDeseja prosseguir?";
                if (!view.Confirma(msg))
                    return false;

                Login.Session = Services.Autenticacao.Autentica(credenciais, true);
            }

            var usuarioRepository = new UsuarioLocalRepository();
            var usuarioLocal = usuarioRepository.ConsultaUsuario();

            // Downloads only on the first online login or when a different user logs in; the same
            // user skips the download.
            if (usuarioLocal == null || credenciais.NomeDoUsuario != usuarioLocal.Nome)
            {
                var id = selecionaBalanca();
                if (id == null)
                {
                    // No scale available or the selection was cancelled: the application exits and
                    // login does not proceed.
                    Application.Exit();
                    return false;
                }

                executaDownload(id.Value);

                var usuario = new UsuarioLocalDTO() { Nome = credenciais.NomeDoUsuario, Senha = credenciais.SenhaDoUsuario };
                // Saved only after the download succeeds, so a failed download makes the next
                // online login try again.
                usuarioRepository.Salva(usuario);
            }

            return true;
        }

        private void valida()
        {
            var erro = new StringBuilder();
            // Collects both messages so the user sees every missing field at once.
            if (string.IsNullOrEmpty(Nome)) erro.AppendLine("Nome não informado!");
            if (string.IsNullOrEmpty(Senha)) erro.AppendLine("Senha não informada!");

            if (erro.Length > 0) throw new Exception(erro.ToString());
        }

        private CredenciaisDeUsuario montaCredenciais()
        {
            // Normalizing case before hashing makes the offline comparison match whatever case was
            // typed.
            return new CredenciaisDeUsuario
                       {
                           NomeDoUsuario = Nome.Trim().ToUpper(), 
                           SenhaDoUsuario = CryptografyProvider.asMD5(Senha.Trim().ToLower()),
                           NomeDoComputadorCliente = obtemNomeDoComputador(), 
                           EnderecoIpDoComputadorCliente = obtemEnderecoIp(),
                           NomeDoUsuarioNoWindows = System.Environment.UserName,
                           NomeDoBancoDeDados = Context.DatabaseName
                       };
        }

        private string obtemVersaoDoServico()
        {
            try
            {
                view.showWaitCursor();
                // Every exception is swallowed, so any error, not only a missing network, forces
                // offline mode.
                return Services.Autenticacao.ConsultaVersaoDoServico();
            }
            catch
            {
                return null;
            }
            finally
            {
                view.showDefaultCursor();
            }
        }

        private string obtemEnderecoIp()
        {
            // Takes the first IPv4 address of the host and returns null when it has none.
            var ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                               .FirstOrDefault(c => c.AddressFamily == AddressFamily.InterNetwork);

            return ipAddress?.ToString();
        }

        private string obtemNomeDoComputador()
        {
            var nome = System.Environment.MachineName;
            // Truncates to 15 characters, so "ESTACAO-PESAGEM-01" (18) becomes "ESTACAO-PESAGEM".
            if (nome.Length > 15)
                nome = nome.Substring(0, 15);

            return nome;
        }

        private int? selecionaBalanca()
        {
            // Zero scales or a failed load gives null, which makes the caller exit the
            // application.
            if (BalancasAutorizadas == null || !BalancasAutorizadas.Any())
                return null;

            // A single scale is chosen without prompting.
            if (BalancasAutorizadas.Count == 1)
                return BalancasAutorizadas.First().Id;

            var escolhida = view.SelecionaItem("Selecione a balança", BalancasAutorizadas);

            // A cancelled selection gives null.
            return escolhida?.Id;
        }

        private void executaDownload(int idBalanca)
        {
            // A null result from ConsultaPermissao aborts before anything is downloaded.
            if (Services.Administracao.ConsultaPermissao(Login.SessionId, Login.Session.Usuario.IdPerfil, 565) == null)
                throw new Exception("Usuário sem permissão para bloquear a balança!");

            // The REST calls below use this session id, so it must be set first.
            RestClient.SessionId = Login.SessionId;
            // The wait cursor is reset by the finally block in Submete.
            view.showWaitCursor();

            // Everything is fetched before anything is saved, so a network error leaves the local
            // stores unchanged.
            var balancas = obtemBalancas(idBalanca);
            var itens = Services.Estoques.ListaItensDeEstoqueComPesagemHabilitada(Login.SessionId).ToList();
            var motoristas = Services.Estoques2.ListaMotoristas(Login.SessionId).ToList();
            var empresas = RestClient.Get<List<EmpresaDTO>>("ContabilidadeGerencialAPI/Empresas");
            var lavouras = RestClient.Get<List<LavouraProxy>>("PlanejamentoAgricolaAPI/Lavouras/LavourasParaPesagem", idBalanca);
            // Covers the last ten days through today: with today as day 20, that is day 10 to day
            // 20.
            var pesagens = RestClient.Get<List<PesagemDTO>>("EstoquesAPI/Pesagens/PesagensParaUsoOffline", 
                                                                       new object[] { idBalanca, DateTime.Today.AddDays(-10), DateTime.Today });

            var balancaRepository = new BalancaRepository();

            balancaRepository.Salva(balancas);
            itemsDeEstoque(itens);
            motoristasDeBalanca(motoristas);
            empresasDeBalanca(empresas);
            lavourasParaPesagem(lavouras);
            pesagensParaUsoOffline(pesagens);
        }

        private void pesagensParaUsoOffline(List<PesagemDTO> pesagens)
        {
            var pesagemRepository = new PesagemRepository();
            pesagemRepository.Substitui(pesagens);
        }

        private void lavourasParaPesagem(List<LavouraProxy> lavouras)
        {
            new LavouraParaPesagemRepository().Salva(lavouras);
        }

        private void empresasDeBalanca(List<EmpresaDTO> empresas)
        {
            var empresaRepository = new EmpresaRepository();
            empresaRepository.Salva(empresas);
        }

        private void motoristasDeBalanca(List<MotoristaDTO> motoristas)
        {
            var repository = new MotoristaRepository();
            repository.Salva(motoristas);
        }

        private void itemsDeEstoque(List<ItemDeEstoqueDTO> itens)
        {
            new ItemDeEstoqueRepository().SalvaItens(itens);
        }

        private List<BalancaDTO> obtemBalancas(int idBalanca)
        {
            var balanca = Services.Estoques2.ConsultaBalanca(Login.SessionId, idBalanca);
            // The auxiliary scale is fetched and saved together with the chosen one.
            var balancaAuxiliar = !balanca.IdBalancaAuxiliar.HasValue ? null : Services.Estoques2.ConsultaBalanca(Login.SessionId, balanca.IdBalancaAuxiliar.Value);
            var balancas = new List<BalancaDTO> { balanca };
            if (balancaAuxiliar != null)
                balancas.Add(balancaAuxiliar);
            return balancas;
        }
    }
}

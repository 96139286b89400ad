using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Domain.selectable;
using GerenteRuralOffLine.Interfaces;
using GerenteRuralOffLine.ViewModels;
using Presentation.Infra.Context;
using Presentation.Infra.Registry;
using Servidor;
using WebserviceClients;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GerenteRural.Tests
{
    // A tela de login do teste responde aos diálogos e guarda o que lhe foi mostrado.
    public class ViewDeTeste : ILoginView
    {
        public List<string> Mensagens = new List<string>();
        public bool RespostaConfirma;
        public int? Escolha;
        public List<int> Oferecidas;
        /// <summary>
        /// Null while Fecha has not been called.
        /// </summary>
        public bool? Fechou;

        public void showWaitCursor() { }
        public void showDefaultCursor() { }
        public void showMessage(Exception e) => Mensagens.Add(e.Message);
        public bool Confirma(string mensagem) { Mensagens.Add(mensagem); return RespostaConfirma; }
        public void Fecha(bool ok) => Fechou = ok;

        /// <summary>
        /// Records the offered Ids and picks the one matching Escolha. A null Escolha or no match
        /// returns null.
        /// </summary>
        public SelectableItem SelecionaItem(string titulo, ExtendedSelectableList itens)
        {
            Oferecidas = itens.Select(i => i.Id).ToList();
            return itens.FirstOrDefault(i => i.Id == Escolha);
        }
    }

    /// <summary>
    /// Tests share the registry key, the static Login, the AppData folder and this server, hence
    /// the disabled parallelization.
    /// </summary>
    public static class Apoio
    {
        /// <summary>
        /// Both ports are found free and then released. Only Servidor gets a listener, so requests
        /// to Desligado find nothing listening and fail to connect.
        /// </summary>
        public static readonly string Desligado = "http://127.0.0.1:" + PortaLivre() + "/";
        public static readonly string Servidor = "http://127.0.0.1:" + PortaLivre() + "/";
        public static readonly RegistryService Registro = new RegistryService();
        /// <summary>
        /// The same current-user key that Context.Inicializa reads.
        /// </summary>
        public static readonly Microsoft.Win32.RegistryKey Chave = Registro.GetKey(Microsoft.Win32.Registry.CurrentUser, Context.ChaveDoRegistro);

        /// <summary>
        /// Runs once per test run. The server answers on a background thread and reads dados.json
        /// from the test output folder.
        /// </summary>
        static Apoio() => new ServidorStub(Servidor, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dados.json")).Inicia();

        private static int PortaLivre()
        {
            // Port 0 lets the system pick a free port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return porta;
        }

        // Aponta a conexão para o endereço e esvazia o armazenamento local.
        public static void Conecta(string endereco)
        {
            // The registry is written before Inicializa, which reads it, and the second write
            // flushes the key. GERENTERURAL is the database name the tests authenticate with.
            Registro.SetValue(Chave, "SERVER_ADDRESS", endereco, false);
            Registro.SetValue(Chave, "DATABASE_NAME", "GERENTERURAL", true);
            Context.Inicializa();
            // Clears the local repositories and the log left by earlier tests.
            Array.ForEach(Directory.GetFiles(Context.AppDataFolder), File.Delete);
            // Drops any session left by an earlier test.
            Login.Session = null;
        }

        public static ViewDeTeste Entra(string nome, string senha, ViewDeTeste view = null)
        {
            view = view ?? new ViewDeTeste();
            new LoginViewModel(view) { Nome = nome, Senha = senha }.Submete();
            return view;
        }

        // Espera a janela cujo tipo tem o nome dado e age nela pela thread dela.
        public static void Responde(string tipo, Action<Form> acao) => new Thread(() =>
        {
            Form form = null;
            // Polls for up to 20 seconds for a visible form whose type name contains tipo.
            Espera(() => (form = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().Name.Contains(tipo) && f.Visible)) != null, 20);
            Thread.Sleep(300);
            // Invoke runs the action on the form's own UI thread, as WinForms requires.
            form.Invoke(acao, form);
        }) { IsBackground = true }.Start();

        public static void RodaMain(Assembly programa)
        {
            var thread = new Thread(() => programa.EntryPoint.Invoke(null, null));
            // WinForms needs an STA thread. The test fails unless Main returns within 30 seconds.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(30000));
        }

        public static bool Espera(Func<bool> condicao, int segundos)
        {
            // Checks every 100 ms and returns true at the first success. With zero seconds the
            // condition is never checked.
            for (var fim = DateTime.Now.AddSeconds(segundos); DateTime.Now < fim; Thread.Sleep(100))
                if (condicao())
                    return true;
            return false;
        }
    }
}

/*
 * Checks what the program's entry point does after its message box is answered, using stub
 * commands found through PATH that write each call they receive into a log file. The constructor
 * deletes that log and sets the variables before every test, so a missing log means nothing was
 * called.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GerenteRural.Tests
{
    public class MudancaParaClickOnceTests
    {
        private static readonly Assembly programa = Assembly.Load("GerenteRural");
        private readonly string log = Path.Combine(Path.GetTempPath(), "stubs-teste.log");

        public MudancaParaClickOnceTests()
        {
            File.Delete(log);
            Environment.SetEnvironmentVariable("STUBS_LOG", log);
            // Puts the stubs folder first, joined with ":", so its commands are found before real
            // ones.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        [Fact]
        public void OkInstalaPeloClickOnceEDesinstalaOUltimoMsi()
        {
            Array.ForEach(Directory.GetFiles(Path.GetTempPath(), "GerenteRural*.msi"), File.Delete);
            // The assertion below expects the uninstall of 1.2, not 1.10.
            foreach (var versao in new[] { "1.2", "1.10" })
                File.WriteAllText(Path.Combine(Path.GetTempPath(), "GerenteRural-" + versao + ".msi"), "");

            Apoio.Responde("MessageBox", f => f.DialogResult = DialogResult.OK);
            Apoio.RodaMain(programa);

            // Waits until both expected calls, one line each, are logged.
            Assert.True(Apoio.Espera(() => File.Exists(log) && File.ReadAllLines(log).Length == 2, 10));
            var linhas = File.ReadAllLines(log);
            Assert.Contains("rundll32.exe dfshim.dll,ShOpenVerbApplication https://updates.example/gerenterural/downloads/cliente/clickonce/GerenteRural.application", linhas);
            Assert.Contains("msiexec.exe /x " + Path.Combine(Path.GetTempPath(), "GerenteRural-1.2.msi") + " /quiet", linhas);
        }

        [Fact]
        public void CancelarNaoIniciaNada()
        {
            Apoio.Responde("MessageBox", f => f.DialogResult = DialogResult.Cancel);
            Apoio.RodaMain(programa);

            // The fixed pause gives any launched command time to write the log before its absence
            // is checked.
            System.Threading.Thread.Sleep(1000);
            Assert.False(File.Exists(log));
        }
    }
}

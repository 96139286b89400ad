/*
 * Asks the user to confirm, opens a ClickOnce deployment through dfshim, then silently uninstalls
 * the highest-sorting matching MSI found in the temp folder. Context.Inicializa must run first,
 * because the prompt, the deployment choice and the installer file name all read Context values.
 */
namespace GerenteRural
{
    using Presentation.Infra.Context;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Context.Inicializa();

                if (MessageBox.Show("O " + Context.NomeDoAplicativo + " precisa baixar e instalar um complemento que irá permitir atualizações com maior frequencia e agilidade no futuro!", Context.NomeDoAplicativo, MessageBoxButtons.OKCancel) != DialogResult.OK)
                    return;

                // The deployment manifest depends on the application name held in Context.
                string url = Context.NomeDoAplicativo == "Gerente Rural" ? "https://updates.example/gerenterural/downloads/cliente/clickonce/GerenteRural.application" : "https://updates.example/gerenteglobal/downloads/cliente/clickonce/GerenteRural.application";

                // Process.Start returns without waiting, so the uninstall below may run while this
                // deployment is still opening.
                Process.Start("rundll32.exe", "dfshim.dll,ShOpenVerbApplication " + url);

                var nomeBase = Context.NomeDoInstalador.Replace(".msi", "");

                // Sorted by full path, so Last takes the name that sorts highest, e.g. base1.msi
                // before base2.msi.
                var files = Directory.GetFiles(Path.GetTempPath(), nomeBase + "*.msi").OrderBy(f => f).ToList();

                // When no installer matches, arq stays null and msiexec is not started.
                var arq = files.Any() ? files.Last() : null;

                // /x uninstalls the package, /quiet suppresses its interface, and the runas verb
                // asks for elevation.
                if (arq != null) Process.Start(new ProcessStartInfo
                {
                    Arguments = "/x \"" + arq + "\" /quiet",
                    CreateNoWindow = true,
                    FileName = "msiexec.exe",
                    Verb = "runas"
                });

                Application.Exit();
            }
            catch (Exception e)
            {
                // Only the innermost exception's stack trace is shown.
                MessageBox.Show(e.GetBaseException().StackTrace);
            }
        }
    }
}

using System;
using System.Windows.Forms;
using GerenteRuralOffLine.Views;

namespace GerenteRuralOffLine
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            using (var login = new LoginView())
            {
                if (login.ShowDialog() != DialogResult.OK)
                    return;
            }

            // As tarefas agendadas seguem rodando após o login.
            Application.Run();
        }
    }
}

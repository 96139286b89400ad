using System;
using System.Configuration;
using System.IO;
using Presentation.Infra.Registry;

namespace Presentation.Infra.Context
{
    /// <summary>
    /// Holds settings read by Inicializa. Every property stays null until it runs, and RestClient
    /// needs EnderecoDoServidor to be set.
    /// </summary>
    public static class Context
    {
        public const string ChaveDoRegistro = "DraleLia/Gerente Rural";

        public static string NomeDoAplicativo { get; private set; }

        public static string NomeDoInstalador { get; private set; }

        public static string AppDataFolder { get; private set; }

        public static string EnderecoDoServidor { get; private set; }

        public static string DatabaseName { get; private set; }

        public static void Inicializa()
        {
            NomeDoAplicativo = ConfigurationManager.AppSettings["NomeDoAplicativo"];
            NomeDoInstalador = ConfigurationManager.AppSettings["NomeDoInstalador"];

            var registryService = new RegistryService();
            // The key is created when absent, so missing values come back as null instead of
            // failing.
            var key = registryService.GetKey(Microsoft.Win32.Registry.CurrentUser, ChaveDoRegistro);
            EnderecoDoServidor = registryService.GetValue(key, "SERVER_ADDRESS");
            DatabaseName = registryService.GetValue(key, "DATABASE_NAME");

            // A missing NomeDoAplicativo setting makes Path.Combine throw. CreateDirectory does
            // nothing when the folder already exists.
            AppDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), NomeDoAplicativo);
            Directory.CreateDirectory(AppDataFolder);
        }
    }
}

using Microsoft.Win32;

namespace Presentation.Infra.Registry
{
    public class RegistryService
    {
        /// <summary>
        /// CreateSubKey opens the path writable, creating it first when missing.
        /// </summary>
        public RegistryKey GetKey(RegistryKey raiz, string caminho)
        {
            return raiz.CreateSubKey(caminho);
        }

        public string GetValue(RegistryKey key, string nome)
        {
            // A missing value gives null; values that are not strings come back as their ToString
            // text.
            return key.GetValue(nome)?.ToString();
        }

        public void SetValue(RegistryKey key, string nome, string valor, bool flush)
        {
            key.SetValue(nome, valor);
            if (flush)
                key.Flush();
        }
    }
}

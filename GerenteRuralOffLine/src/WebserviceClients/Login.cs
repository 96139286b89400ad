using DataTransfer.DTO;

namespace WebserviceClients
{
    public static class Login
    {
        public static SessaoDTO Session { get; set; }

        public static string SessionId => Session?.Id;

        /// <summary>
        /// Unlike SessionId, this throws NullReferenceException when there is no session, as after
        /// an offline login.
        /// </summary>
        public static int IdUsuario => Session.Usuario.Id;

        public static CredenciaisDeUsuario Credenciais { get; set; }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Presentation.Infra.Context;

namespace WebserviceClients.Rest
{
    public static class RestClient
    {
        public static string SessionId { get; set; }

        public static T Get<T>(string recurso, params object[] parametros)
        {
            // Each parameter becomes one path segment, and dates go as yyyy-MM-dd. Get("X", 1,
            // "a") asks for X/1/a, and a null parameter leaves an empty segment.
            var caminho = recurso + string.Concat(parametros.Select(p => "/" + (p is DateTime data ? data.ToString("yyyy-MM-dd") : p)));
            return Requisita<T>(caminho, null);
        }

        // Sem corpo, faz um GET; com corpo, envia-o em JSON por POST. Uma recusa do servidor chega como exceção com o motivo dado por ele.
        internal static T Requisita<T>(string caminho, object corpo)
        {
            using (var cliente = new WebClient { Encoding = Encoding.UTF8 })
            {
                // Requests without a session still send the header, empty.
                cliente.Headers["SessionId"] = SessionId ?? "";
                cliente.Headers[HttpRequestHeader.ContentType] = "application/json";
                // A null EnderecoDoServidor throws here. An address without a trailing slash loses
                // its last segment: a base ending in /api with Estoques/Lista resolves to
                // /Estoques/Lista at the host root.
                var url = new Uri(new Uri(Context.EnderecoDoServidor), caminho);
                // Failures with no HTTP response, such as a refused connection, are not caught and
                // keep their WebException.
                try
                {
                    var resposta = corpo == null ? cliente.DownloadString(url) : cliente.UploadString(url, JsonConvert.SerializeObject(corpo));
                    return JsonConvert.DeserializeObject<T>(resposta);
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    using (var leitor = new StreamReader(e.Response.GetResponseStream()))
                        throw new Exception(leitor.ReadToEnd());
                }
            }
        }
    }
}

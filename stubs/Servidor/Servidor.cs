// Stand-in for the Gerente Rural server: answers the services (POST Servico/Metodo, arguments in a JSON array)
// and REST routes (GET) that the offline client calls, from a JSON data file of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    public class ServidorStub
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly JObject dados;
        private readonly Dictionary<int, JObject> sessoes = new Dictionary<int, JObject>();

        public ServidorStub(string endereco, string arquivoDeDados)
        {
            dados = JObject.Parse(File.ReadAllText(arquivoDeDados));
            foreach (var pesagem in Lista("Pesagens"))
                pesagem["Data"] = DateTime.Today.AddDays(-(int)pesagem["DiasAtras"]);
            listener.Prefixes.Add(endereco);
        }

        public static void Main(string[] args)
        {
            new ServidorStub(args[0], args[1]).Inicia();
            Console.WriteLine("Servidor atendendo em " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Inicia()
        {
            listener.Start();
            new Thread(Atende) { IsBackground = true }.Start();
        }

        public void Para() => listener.Close();

        private IEnumerable<JObject> Lista(string nome) => dados[nome].Children<JObject>();

        private void Atende()
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexto;
                try { contexto = listener.GetContext(); } catch { return; }
                var requisicao = contexto.Request;
                string resposta;
                try
                {
                    var corpo = new StreamReader(requisicao.InputStream).ReadToEnd();
                    var argumentos = requisicao.HttpMethod == "POST" ? JArray.Parse(corpo) : null;
                    lock (dados)
                        resposta = JsonConvert.SerializeObject(Responde(requisicao.Url.AbsolutePath.Trim('/'), argumentos, requisicao.Headers["SessionId"]));
                }
                catch (Exception e)
                {
                    contexto.Response.StatusCode = 500;
                    resposta = e.Message;
                }
                var bytes = Encoding.UTF8.GetBytes(resposta);
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        private object Responde(string rota, JArray a, string sessionId)
        {
            if (rota == "Autenticacao/ConsultaVersaoDoServico")
                return dados["Versao"];
            if (rota == "Autenticacao/Autentica")
                return Autentica((JObject)a[0], (bool)a[1]);

            // Os serviços recebem a sessão como primeiro argumento; as rotas REST, no cabeçalho SessionId.
            if (!sessoes.Values.Any(s => (string)s["Id"] == (a == null ? sessionId : (string)a[0])))
                throw new Exception("Sessão inválida ou encerrada!");

            var p = rota.Split('/');
            switch (a == null ? string.Join("/", p.Take(3)) : rota)
            {
                case "Administracao/ConsultaPermissao":
                    return Lista("Perfis").Any(x => (int)x["Id"] == (int)a[1] && x["Permissoes"].Values<int>().Contains((int)a[2])) ? a[2] : null;
                case "Estoques/ListaItensDeEstoqueComPesagemHabilitada":
                    return Lista("ItensDeEstoque").Where(x => (bool)x["PesagemHabilitada"]);
                case "Estoques2/ListaMotoristas":
                    return dados["Motoristas"];
                case "Estoques2/ListaBalancasAutorizadas":
                    var autorizadas = Lista("Usuarios").First(u => (int)u["Id"] == (int)a[1])["Balancas"].Values<int>();
                    return Lista("Balancas").Where(b => autorizadas.Contains((int)b["Id"]));
                case "Estoques2/ConsultaBalanca":
                    return Lista("Balancas").FirstOrDefault(b => (int)b["Id"] == (int)a[1]);
                case "Estoques2/SalvaPesagens":
                    foreach (var pesagem in a[1].Children<JObject>())
                    {
                        pesagem["Id"] = Lista("Pesagens").Max(x => (int)x["Id"]) + 1;
                        ((JArray)dados["Pesagens"]).Add(pesagem);
                    }
                    return a[1];
                case "ContabilidadeGerencialAPI/Empresas":
                    return dados["Empresas"];
                case "PlanejamentoAgricolaAPI/Lavouras/LavourasParaPesagem":
                    return Lista("Lavouras").Where(x => (int)x["IdBalanca"] == int.Parse(p[3]));
                case "EstoquesAPI/Pesagens/PesagensParaUsoOffline":
                    return Lista("Pesagens").Where(x => (int)x["IdBalanca"] == int.Parse(p[3])
                        && ((DateTime)x["Data"]).Date >= DateTime.Parse(p[4]) && ((DateTime)x["Data"]).Date <= DateTime.Parse(p[5]));
            }
            throw new Exception("Rota desconhecida: " + rota);
        }

        // Uma sessão por usuário: enquanto houver uma aberta, é ela que volta, a menos que o encerramento seja forçado.
        private JObject Autentica(JObject credenciais, bool forca)
        {
            if ((string)credenciais["NomeDoBancoDeDados"] != (string)dados["BancoDeDados"])
                throw new Exception("Banco de dados " + credenciais["NomeDoBancoDeDados"] + " não encontrado!");

            var usuario = Lista("Usuarios").FirstOrDefault(u => (string)u["Nome"] == (string)credenciais["NomeDoUsuario"] && (string)u["Senha"] == (string)credenciais["SenhaDoUsuario"])
                          ?? throw new Exception("Usuário ou senha inválidos!");

            var id = (int)usuario["Id"];
            if (!forca && sessoes.TryGetValue(id, out var aberta))
                return aberta;

            var sessao = (JObject)credenciais.DeepClone();
            sessao.Remove("SenhaDoUsuario");
            sessao["Id"] = Guid.NewGuid().ToString();
            sessao["Usuario"] = new JObject { ["Id"] = id, ["IdPerfil"] = usuario["IdPerfil"] };
            return sessoes[id] = sessao;
        }
    }
}

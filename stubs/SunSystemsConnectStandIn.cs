// Stand-in del servicio de seguridad de SunSystems Connect ([SS] ssc en config.ini): SOAP sobre HTTP en
// 127.0.0.1. Authenticate (name, password) responde un token cuando coinciden con su propia lista de
// usuarios (sunsystems/ssc-usuarios.txt, líneas "usuario=contraseña"); Validate (authentication) responde
// si el token es uno que emitió. Un pedido que no pasa responde un SOAP Fault.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace JalnoVo.Stubs
{
    public sealed class SunSystemsConnectStandIn : IDisposable
    {
        private readonly HttpListener escucha = new HttpListener();
        private readonly Dictionary<string, string> usuarios = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public SunSystemsConnectStandIn(string url, string archivoUsuarios)
        {
            var uri = new Uri(url);
            escucha.Prefixes.Add(uri.Scheme + "://" + uri.Authority + "/");
            foreach (var linea in File.ReadAllLines(archivoUsuarios).Where(l => l.Contains('=') && !l.StartsWith("#")))
            {
                var i = linea.IndexOf('=');
                usuarios[linea.Substring(0, i).Trim()] = linea.Substring(i + 1).Trim();
            }
        }

        public void Start()
        {
            escucha.Start();
            Task.Run(async () =>
            {
                while (escucha.IsListening)
                {
                    HttpListenerContext contexto;
                    try { contexto = await escucha.GetContextAsync(); }
                    catch { break; }
                    Responder(contexto);
                }
            });
        }

        private void Responder(HttpListenerContext contexto)
        {
            string respuesta = null, falla;
            try
            {
                var xml = XDocument.Load(contexto.Request.InputStream);
                Func<string, string> valor = n => xml.Descendants().FirstOrDefault(e => e.Name.LocalName == n)?.Value;
                var pedido = xml.Descendants().First(e => e.Name.LocalName.StartsWith("SecurityProvider")).Name.LocalName;
                if (pedido == "SecurityProviderAuthenticateRequest")
                {
                    string clave;
                    var nombre = valor("name") ?? "";
                    if (usuarios.TryGetValue(nombre, out clave) && clave == valor("password"))
                    {
                        respuesta = Guid.NewGuid().ToString("N");
                        tokens[respuesta] = nombre;
                    }
                    falla = respuesta == null ? "Authentication failed: invalid user name or password" : null;
                }
                else
                {
                    var token = valor("authentication") ?? "";
                    respuesta = tokens.ContainsKey(token) ? "true" : null;
                    falla = respuesta == null ? "Validation failed: unknown authentication token" : null;
                }
            }
            catch (Exception ex)
            {
                falla = "Invalid request: " + ex.Message;
            }
            var cuerpo = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>"
                + (falla == null
                    ? "<web:SecurityProviderResponse xmlns:web=\"http://systemsunion.com/connect/webservices/\"><web:response>" + respuesta + "</web:response></web:SecurityProviderResponse>"
                    : "<soapenv:Fault><faultcode>soapenv:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape(falla) + "</faultstring></soapenv:Fault>")
                + "</soapenv:Body></soapenv:Envelope>";
            var datos = Encoding.UTF8.GetBytes(cuerpo);
            contexto.Response.StatusCode = falla == null ? 200 : 500;
            contexto.Response.ContentType = "text/xml; charset=utf-8";
            contexto.Response.OutputStream.Write(datos, 0, datos.Length);
            contexto.Response.Close();
        }

        public void Dispose()
        {
            escucha.Close();
        }
    }
}

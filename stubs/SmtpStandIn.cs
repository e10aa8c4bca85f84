// Stand-in del servidor SMTP de [MAIL] en config.ini (el que usa MailController): escucha con TLS
// implícito (SSL al conectar, como el puerto 465), acepta AUTH PLAIN/LOGIN solo con el usuario y la
// contraseña dados y guarda cada mensaje recibido, tal cual (MIME crudo), como un .eml en una carpeta.
// Certificado: uno propio, autofirmado (RSA 2048, CN=127.0.0.1, SAN IP 127.0.0.1 y DNS localhost,
// válido desde ayer por 5 años), creado la primera vez y guardado en <carpeta>/../smtp-standin.pfx
// para que sea el mismo entre ejecuciones. Para que MailKit lo acepte con su validación por defecto,
// Start() pone su parte pública en el almacén X509 Root del usuario actual (en Linux,
// ~/.dotnet/corefx/cryptography/x509stores/root), si no está ya, y quita de ahí los de otras carpetas de
// datos (mismo sujeto): con varios del mismo sujeto la cadena de .NET en Linux no lo reconoce.
using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Net;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace JalnoVo.Stubs
{
    public sealed class SmtpStandIn : IDisposable
    {
        private readonly string host, usuario, password, carpeta;
        private readonly int puerto;
        private CancellationTokenSource cts;
        private SmtpServer.SmtpServer servidor;
        private Task ejecucion;

        public SmtpStandIn(string host, int puerto, string usuario, string password, string carpeta)
        {
            this.host = host;
            this.puerto = puerto;
            this.usuario = usuario;
            this.password = password;
            this.carpeta = Path.GetFullPath(carpeta);
        }

        public void Start()
        {
            Directory.CreateDirectory(carpeta);
            X509Certificate2 certificado = CargarOCrearCertificado();
            ConfiarEnCertificado(certificado);

            ISmtpServerOptions opciones = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Parse(host), puerto))
                    .IsSecure(true)                 // TLS al conectar (implícito)
                    .Certificate(certificado)
                    .AuthenticationRequired(true))  // sin AUTH no hay MAIL FROM
                .Build();

            ManualResetEventSlim escuchando = new ManualResetEventSlim(false);
            EndpointListenerFactory escuchas = new EndpointListenerFactory();
            escuchas.EndpointStarted += (s, a) => escuchando.Set();

            ServiceProvider servicios = new ServiceProvider();
            servicios.Add(escuchas);
            servicios.Add(new DelegatingUserAuthenticator((u, p) => u == usuario && p == password));
            servicios.Add(new AlmacenEml(carpeta));

            cts = new CancellationTokenSource();
            servidor = new SmtpServer.SmtpServer(opciones, servicios);
            ejecucion = servidor.StartAsync(cts.Token);
            while (!escuchando.Wait(50))
            {
                if (ejecucion.IsCompleted)
                {
                    ejecucion.GetAwaiter().GetResult(); // relanza el error (p. ej. puerto ocupado)
                    throw new InvalidOperationException("El stand-in SMTP terminó sin llegar a escuchar.");
                }
            }
        }

        public void Dispose()
        {
            if (servidor == null) return;
            servidor.Shutdown();
            cts.Cancel();
            try { ejecucion.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
            cts.Dispose();
            servidor = null;
        }

        private X509Certificate2 CargarOCrearCertificado()
        {
            string padre = Path.GetDirectoryName(carpeta.TrimEnd(Path.DirectorySeparatorChar)) ?? carpeta;
            string pfx = Path.Combine(padre, "smtp-standin.pfx");
            if (!File.Exists(pfx))
            {
                using (RSA rsa = RSA.Create(2048))
                {
                    CertificateRequest solicitud = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                    san.AddIpAddress(IPAddress.Loopback);
                    san.AddDnsName("localhost");
                    solicitud.CertificateExtensions.Add(san.Build());
                    solicitud.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                    solicitud.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
                    solicitud.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    DateTimeOffset desde = DateTimeOffset.UtcNow.AddDays(-1);
                    using (X509Certificate2 nuevo = solicitud.CreateSelfSigned(desde, desde.AddYears(5)))
                    {
                        File.WriteAllBytes(pfx, nuevo.Export(X509ContentType.Pfx));
                    }
                }
            }
            return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
        }

        private static void ConfiarEnCertificado(X509Certificate2 certificado)
        {
            using (X509Store raiz = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                raiz.Open(OpenFlags.ReadWrite);
                // Otro certificado con el mismo sujeto (de otra carpeta de datos) hace que la cadena no halle este: se quita.
                foreach (X509Certificate2 viejo in raiz.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, certificado.Subject, false))
                {
                    if (viejo.Thumbprint != certificado.Thumbprint) raiz.Remove(viejo);
                }
                if (raiz.Certificates.Find(X509FindType.FindByThumbprint, certificado.Thumbprint, false).Count == 0)
                {
                    raiz.Add(X509CertificateLoader.LoadCertificate(certificado.RawData)); // solo la parte pública
                }
            }
        }

        // Guarda el contenido crudo de cada mensaje (solo llegan de sesiones autenticadas) como <fecha>-<guid>.eml.
        private sealed class AlmacenEml : MessageStore
        {
            private readonly string carpeta;

            public AlmacenEml(string carpeta) { this.carpeta = carpeta; }

            public override async Task<SmtpResponse> SaveAsync(ISessionContext contexto, IMessageTransaction transaccion, ReadOnlySequence<byte> contenido, CancellationToken cancelacion)
            {
                string nombre = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString() + ".eml";
                using (FileStream archivo = File.Create(Path.Combine(carpeta, nombre)))
                {
                    foreach (ReadOnlyMemory<byte> trozo in contenido)
                    {
                        await archivo.WriteAsync(trozo, cancelacion);
                    }
                }
                return SmtpResponse.Ok;
            }
        }
    }
}

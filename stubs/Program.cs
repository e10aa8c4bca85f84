// Inicia los stand-ins de stubs/ con lo que dice el config.ini del servidor: SQL Server ([CONN] servidor,
// usuario, contrasena), SunSystems Connect ([SS] ssc) y SMTP ([MAIL] smtp, puerto, mail, password).
// Los datos quedan en .datos/ en la raíz del repositorio (fuera de git).
using JalnoVo.Shared;
using System;
using System.IO;
using System.Threading;

namespace JalnoVo.Stubs
{
    public sealed class StandIns : IDisposable
    {
        private SqlServerStandIn SqlServer;
        private SunSystemsConnectStandIn SunSystemsConnect;
        private SmtpStandIn Smtp;
        public string CarpetaCorreo;

        public static string BuscarRaiz(string desde)
        {
            var carpeta = new DirectoryInfo(desde);
            while (carpeta != null && !File.Exists(Path.Combine(carpeta.FullName, "JalnoVo.sln"))) carpeta = carpeta.Parent;
            return carpeta?.FullName;
        }

        public static StandIns Iniciar(string raiz, string carpetaDatos)
        {
            var config = new Inifile(Path.Combine(raiz, "002_JalnoVoServerControllers", "config.ini"), ";");
            var servidor = config.mostrar("CONN", "servidor");
            int puerto = servidor.Contains(",") ? int.Parse(servidor.Substring(servidor.IndexOf(',') + 1)) : 1433;
            var s = new StandIns { CarpetaCorreo = Path.Combine(carpetaDatos, "correo") };
            s.SqlServer = new SqlServerStandIn(raiz, Path.Combine(carpetaDatos, "sql"), puerto, config.mostrar("CONN", "usuario"), config.mostrar("CONN", "contrasena"));
            s.SqlServer.Start();
            s.SunSystemsConnect = new SunSystemsConnectStandIn(config.mostrar("SS", "ssc"), Path.Combine(raiz, "stubs", "sunsystems", "ssc-usuarios.txt"));
            s.SunSystemsConnect.Start();
            s.Smtp = new SmtpStandIn(config.mostrar("MAIL", "smtp"), int.Parse(config.mostrar("MAIL", "puerto")), config.mostrar("MAIL", "mail"), config.mostrar("MAIL", "password"), s.CarpetaCorreo);
            s.Smtp.Start();
            return s;
        }

        public void Dispose()
        {
            Smtp?.Dispose();
            SunSystemsConnect?.Dispose();
            SqlServer?.Dispose();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var raiz = BuscarRaizOFallar();
            var carpetaDatos = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(raiz, ".datos");
            using (StandIns.Iniciar(raiz, carpetaDatos))
            {
                Console.WriteLine("Stand-ins iniciados (datos en " + carpetaDatos + "). Ctrl+C para terminar.");
                var fin = new ManualResetEventSlim();
                Console.CancelKeyPress += (o, e) => { e.Cancel = true; fin.Set(); };
                fin.Wait();
            }
        }

        private static string BuscarRaizOFallar()
        {
            var raiz = StandIns.BuscarRaiz(Directory.GetCurrentDirectory()) ?? StandIns.BuscarRaiz(AppContext.BaseDirectory);
            if (raiz == null) throw new InvalidOperationException("No se encontró JalnoVo.sln desde la carpeta actual.");
            return raiz;
        }
    }
}

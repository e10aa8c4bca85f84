using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using JalnoVo.Stubs;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace JalnoVo.Tests
{
    /// <summary>
    /// El servidor real (WebApplicationFactory) sobre los stand-ins de stubs/, iniciados aquí con una
    /// carpeta de datos nueva, así cada corrida parte de los scripts de database/ y stubs/sunsystems/.
    /// </summary>
    public sealed class ServidorFixture : IDisposable
    {
        public readonly string Raiz;
        public readonly StandIns StandIns;
        public readonly WebApplicationFactory<JalnoVo.Server.Program> Fabrica;
        public readonly HttpClient Http;
        private readonly FileStream bloqueo;

        public ServidorFixture()
        {
            // Los puertos de config.ini son fijos (el SMTP en 465): una sola corrida a la vez en esta máquina.
            var limite = DateTime.UtcNow.AddMinutes(20);
            while (bloqueo == null)
            {
                try { bloqueo = new FileStream(Path.Combine(Path.GetTempPath(), "jalnovo-puertos.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) when (DateTime.UtcNow < limite) { Thread.Sleep(1000); }
            }
            Raiz = StandIns.BuscarRaiz(AppContext.BaseDirectory);
            StandIns = StandIns.Iniciar(Raiz, Path.Combine(Path.GetTempPath(), "jalnovo-pruebas-" + Guid.NewGuid().ToString("N")));
            // Los controladores leen config.ini de la carpeta de trabajo, como cuando el servidor corre desde su carpeta.
            var carpetaServidor = Path.Combine(Raiz, "002_JalnoVoServerControllers");
            Directory.SetCurrentDirectory(carpetaServidor);
            Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_JALNOVO_SERVER", carpetaServidor);
            Fabrica = new WebApplicationFactory<JalnoVo.Server.Program>();
            Http = Fabrica.CreateClient();
        }

        public Task<T> Get<T>(string url) => Http.GetFromJsonAsync<T>(url);

        /// <summary>Un POST de formulario, como envían las páginas las contraseñas.</summary>
        public async Task<T> Post<T>(string url, Dictionary<string, string> campos) => await (await Http.PostAsync(url, new FormUrlEncodedContent(campos))).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<T>();

        public void Dispose()
        {
            Http.Dispose();
            Fabrica.Dispose();
            StandIns.Dispose();
            bloqueo.Dispose();
        }
    }

    [CollectionDefinition("Servidor")]
    public class ColeccionServidor : ICollectionFixture<ServidorFixture>
    {
    }
}

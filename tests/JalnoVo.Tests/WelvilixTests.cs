/*
 * Tests for supplier handling in units EC1 and FA1, run against the shared server. They cover file
 * upload and download, state changes and the states allowed after each one, validity renewal, the
 * Welvilix page after it is disposed, and the process flow with its users. Most tests call the API
 * over HTTP and read single JSON properties with JObject. One test renders the page with bUnit
 * through Pagina and inspects the requests Pagina recorded. All tests share one database, so each
 * uses its own supplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using Bunit;
using JalnoVo.Shared;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Radzen;
using Radzen.Blazor;
using Xunit;

namespace JalnoVo.Tests
{
    /// <summary>Proveedores de EC1 (/welvilix), sus archivos (upload/...) y el flujo de procesos (/Flujo).</summary>
    [Collection("Servidor")]
    public class WelvilixTests
    {
        /// <summary>
        /// xUnit injects the single fixture shared by the whole "Servidor" collection.
        /// </summary>
        private readonly ServidorFixture s;
        public WelvilixTests(ServidorFixture s) { this.s = s; }

        /// <summary>Lo que envía RadzenUpload con Multiple: un formulario con un campo "files" por archivo.</summary>
        private async Task<string> Subir(string url, params (string nombre, string contenido)[] archivos)
        {
            // The variable is typed as HttpContent so that it can be replaced with a hand-built
            // body when no files are passed.
            HttpContent formulario = new MultipartFormDataContent();
            // Each file becomes a "files" part holding its UTF-8 bytes and its file name, which
            // may include spaces and "ñ".
            foreach (var a in archivos) ((MultipartFormDataContent)formulario).Add(new ByteArrayContent(Encoding.UTF8.GetBytes(a.contenido)), "files", a.nombre);
            if (archivos.Length == 0)
            {
                // Sin archivos el navegador envía un FormData vacío: solo el delimitador final.
                formulario = new StringContent("--x--\r\n");
                // The boundary "x" in the header must match the "--x--" closing delimiter of the
                // body.
                formulario.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=x");
            }
            var respuesta = await s.Http.PostAsync(url, formulario);
            // The upload endpoint's outcome is read from the "completed" property of its JSON
            // answer.
            return (string)JObject.Parse(await respuesta.Content.ReadAsStringAsync())["completed"];
        }

        /// <summary>
        /// Single throws if the unit has no supplier with that tax id, or more than one.
        /// </summary>
        private async Task<Proveedor> Proveedor(string nit, string unidad = "EC1") => (await s.Get<List<Proveedor>>("Proveedor/GetTodoProveedor?unidad=" + unidad)).Single(p => p.IdNitCc == nit);

        private async Task<string> CambiarEstado(string nit, string estado, string unidad = "EC1")
        {
            // The tax id, the state and the unit travel in the path; "ok" is only a JSON body.
            var respuesta = await s.Http.PostAsJsonAsync("Proveedor/PostActualizarEstadoProveedor/" + nit + "/" + estado + "/" + unidad, "ok");
            // The outcome is read from the "respuesta" property of the JSON answer.
            return (string)JObject.Parse(await respuesta.Content.ReadAsStringAsync())["respuesta"];
        }

        [Fact]
        public async Task SubirDosArchivosYAbrirlos()
        {
            // The path supplies the tax id, category 1, state 1 and unit EC1 for both files.
            Assert.Equal("ok", await Subir("upload/1790011223001/1/1/EC1", ("rut ñ.pdf", "%PDF uno"), ("camara.txt", "dos")));
            var archivos = await s.Get<List<ArchivoProveedor>>("Proveedor/GetArchivosProveedor?nit=1790011223001&unidad=EC1");
            // The files are listed in upload order, with their names unchanged.
            Assert.Equal(new[] { "rut ñ.pdf", "camara.txt" }, archivos.Select(a => a.NombreArchivo));
            // Every stored file carries the category, state and unit taken from the upload path.
            Assert.All(archivos, a => Assert.Equal((1, 1, "EC1"), (a.IdCategoria, a.IdEstado, a.Unidad)));
            // RutaUrlArchivo is fetched through the test client, and the file's content comes back
            // unchanged.
            Assert.Equal("%PDF uno", await s.Http.GetStringAsync(archivos[0].RutaUrlArchivo));
            Assert.Equal("dos", await s.Http.GetStringAsync(archivos[1].RutaUrlArchivo));

            // Compras/ModalArchivo sube con la unidad FA1, sin proveedores de FA1 en Welvilix.Data.
            Assert.Equal("ok", await Subir("upload/900555001/1/1/FA1", ("contrato.txt", "tres")));
            // Only the one FA1 file exists for this tax id.
            var compras = Assert.Single(await s.Get<List<ArchivoProveedor>>("Proveedor/GetArchivosProveedor?nit=900555001&unidad=FA1"));
            Assert.Equal("tres", await s.Http.GetStringAsync(compras.RutaUrlArchivo));
        }

        [Fact]
        public async Task SubidaSinArchivosEsVacio()
        {
            // An empty multipart body answers "vacio" and stores nothing for this supplier.
            Assert.Equal("vacio", await Subir("upload/0190045678001/1/1/EC1"));
            Assert.Empty(await s.Get<List<ArchivoProveedor>>("Proveedor/GetArchivosProveedor?nit=0190045678001&unidad=EC1"));
        }

        [Fact]
        public async Task CambioDeEstadoConLosEstadosPermitidos()
        {
            // This supplier starts as Pendiente, with its secondary state Bloqueado.
            var proveedor = await Proveedor("1790099887001");
            Assert.Equal(("Pendiente", "Bloqueado", "1790099887001 - Transportes Pichincha S.A."), (proveedor.EstadoProveedor, proveedor.EstadoProveedor2, proveedor.NombreProveedorConcat));
            var estados = await s.Get<List<EstadoProveedor>>("Proveedor/GetTodoEstadosProveedor?estadoActual=" + proveedor.EstadoProveedor);
            var activo = estados.Single(e => e.NombreEstadoProveedor == "Activo");
            // The state is sent as its CodigoEstadoProveedorSS code, not by name.
            Assert.Equal("ok", await CambiarEstado(proveedor.IdNitCc, activo.CodigoEstadoProveedorSS));
            proveedor = await Proveedor("1790099887001");
            // After activation, the secondary state becomes Habilitado and the expiry reads
            // 2030-03-31.
            Assert.Equal(("Activo", "Habilitado", "2030-03-31"), (proveedor.EstadoProveedor, proveedor.EstadoProveedor2, proveedor.VencimientoProveedor));

            // Los proveedores de FA1 (compras) cambian de estado en su propia tabla.
            Assert.Equal("Activo", (await Proveedor("901234567", "FA1")).EstadoProveedor);
            // For FA1, state code "3" leaves the supplier Inactivo and Bloqueado.
            Assert.Equal("ok", await CambiarEstado("901234567", "3", "FA1"));
            proveedor = await Proveedor("901234567", "FA1");
            Assert.Equal(("Inactivo", "Bloqueado"), (proveedor.EstadoProveedor, proveedor.EstadoProveedor2));
        }

        [Fact]
        public async Task EstadosSiguientesDeCadaEstado()
        {
            // This supplier is Suspendido, but the loop below asks by state name and does not use
            // it.
            Assert.Equal("Suspendido", (await Proveedor("0990012345001")).EstadoProveedor);
            var siguientes = new Dictionary<string, string>
            {
                ["Pendiente"] = "Activo,Inactivo",
                ["Activo"] = "Suspendido,Inactivo",
                ["Suspendido"] = "Activo,Inactivo",
                ["Inactivo"] = "Pendiente",
            };
            foreach (var par in siguientes)
            {
                // Each request passes the current state by name.
                var estados = await s.Get<List<EstadoProveedor>>("Proveedor/GetTodoEstadosProveedor?estadoActual=" + par.Key);
                // The allowed next states are compared as one comma-joined string, so their order
                // matters too.
                Assert.Equal(par.Value, string.Join(",", estados.Select(e => e.NombreEstadoProveedor)));
            }
        }

        [Fact]
        public async Task ValidarMueveLaVigenciaUnAnioDesdeHoy()
        {
            // This supplier is Activo but Vencido, with its expiry on 2024-01-31.
            var antes = await Proveedor("0190045678001");
            Assert.Equal(("Activo", "Vencido", "2024-01-31"), (antes.EstadoProveedor, antes.EstadoProveedor2, antes.VencimientoProveedor));
            // State "-1" renews validity instead of changing the main state.
            Assert.Equal("ok", await CambiarEstado(antes.IdNitCc, "-1"));
            var despues = await Proveedor("0190045678001");
            // The new expiry is one year from the local date today, and the secondary state
            // becomes Habilitado.
            Assert.Equal(("Activo", "Habilitado", DateTime.Now.AddYears(1).ToString("yyyy-MM-dd")), (despues.EstadoProveedor, despues.EstadoProveedor2, despues.VencimientoProveedor));
        }

        [Fact]
        public async Task LaPaginaDejaDeRecargarArchivosAlSalir()
        {
            // The bUnit context records every HTTP request the page makes in Pedidos.
            using var ctx = new Pagina(s);
            var dialogos = ctx.Services.GetRequiredService<DialogService>();
            var pagina = ctx.Render<JalnoVo.Client.Pages.Welvilix.Welvilix>();
            // The first drop-down having data shows the page's first load is finished. The wait is
            // bounded by the 20-second timeout Pagina sets.
            pagina.WaitForAssertion(() => Assert.NotEmpty(pagina.FindComponents<RadzenDropDown<string>>()[0].Instance.Data));
            await ctx.DisposeComponentsAsync();
            // The task is discarded because it only completes when the dialog closes, which
            // happens on the next line.
            _ = dialogos.OpenAsync<JalnoVo.Client.Pages.Welvilix.ModalArchivo>("Archivos");
            dialogos.Close();
            // The one-second pause gives any pending reload time to send its request before the
            // list is checked.
            await Task.Delay(1000);
            // No GetArchivosProveedor request appears, even after the page is disposed and the
            // files dialog is opened and closed.
            Assert.DoesNotContain(ctx.Pedidos, p => p.Contains("GetArchivosProveedor"));
        }

        [Fact]
        public async Task ProcesosDelFlujoYSusUsuarios()
        {
            var procesos = await s.Get<List<Proceso>>("Proveedor/GetTodoProcesos");
            // The processes are ordered by NivelProceso before their names are compared.
            Assert.Equal(new[] { "Requisición", "Cotización", "Contrato", "Aprobación" }, procesos.OrderBy(p => p.NivelProceso).Select(p => p.NombreProceso));
            // The users are fetched with the Requisición process id, and their e-mails come back
            // in the order shown.
            var usuarios = await s.Get<List<UsuarioProceso>>("Proveedor/GetUsuarioProcesoId?idUsuario=" + procesos.Single(p => p.NombreProceso == "Requisición").IdProceso);
            Assert.Equal(new[] { "mperez@jalnovo.local", "jgomez@jalnovo.local" }, usuarios.Select(u => u.CorreoUsuarioProceso));
        }
    }
}

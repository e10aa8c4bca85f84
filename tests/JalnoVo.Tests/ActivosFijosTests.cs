/*
 * Integration tests for the fixed-asset pages, run against business unit PE1 of the seeded data,
 * through the shared fixture's HTTP client and through bUnit renders of the client page and
 * dialogs. They check how the server lists, groups and filters assets by employee, how saves
 * change an asset record and add notes, and how a save that fails changes nothing. They also check
 * the email that a change triggers, read back as .eml files from the fixture's mail folder.
 * Several tests write to the same seeded assets, so each test touches its own asset codes (AF0002,
 * AF0004, AF0005) and asserts only what it wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Bunit;
using JalnoVo.Client.Pages.ActivosFijos;
using JalnoVo.Shared;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using Radzen;
using Radzen.Blazor;
using Xunit;

namespace JalnoVo.Tests
{
    /// <summary>/ActivosFijos, ModalActivoFijo y ModalEmpleado con la unidad PE1 de stubs/sunsystems.</summary>
    [Collection("Servidor")]
    public class ActivosFijosTests
    {
        /// <summary>
        /// The fixture is shared by every test in the "Servidor" collection, so data saved by one
        /// test stays visible to the others.
        /// </summary>
        private readonly ServidorFixture s;
        public ActivosFijosTests(ServidorFixture s) { this.s = s; }

        /// <summary>
        /// The save endpoints are GET calls that answer a list holding exactly one Insercion;
        /// Assert.Single fails if the list is empty or has more than one entry. The tests read
        /// Codigo 0 as success and 1 as failure. The optional Accept-Language header sets the
        /// culture the server uses to read dates.
        /// </summary>
        private async Task<Insercion> Guardar(string url, string idioma = null)
        {
            var pedido = new HttpRequestMessage(HttpMethod.Get, url);
            if (idioma != null) pedido.Headers.AcceptLanguage.ParseAdd(idioma);
            var respuesta = await s.Http.SendAsync(pedido);
            return Assert.Single(await respuesta.Content.ReadFromJsonAsync<List<Insercion>>());
        }

        [Fact]
        public async Task UnidadConActivosGruposYVistaPorEmpleado()
        {
            var activos = await s.Get<List<ActivoFijo>>("ActivosFijos/GetTodoActivoFijo?unidad=PE1");
            var laptop = Assert.Single(activos, a => a.ASSET_CODE == "AF0001");
            // Comparing tuples checks every field in one assert and prints the whole tuple on a
            // mismatch.
            Assert.Equal(("Laptop Dell Latitude", 4500.00m, "Equipo de cómputo", "Cómputo", "Portátiles", "Lima - Sede central"),
                (laptop.S_HEAD, laptop.BASE_GROSS, laptop.TIPO_ACTIVO, laptop.GRUPO_ACTIVO, laptop.SUBGRUPO_ACTIVO, laptop.ORIGEN_GEOGRAFICO));
            Assert.Equal(("40123456", "Rosa Quispe Mamani"), (laptop.CEDULA, laptop.RESPONSABLE));

            // Un grupo por tipo (NAME = TIPO_ACTIVO, que la página usa al expandirlo), con cantidad y suma de costos.
            var grupos = await s.Get<List<ActivoFijo>>("ActivosFijos/GetGruposActivosFijos?unidad=PE1");
            // The assert checks the order of the groups as well as their names.
            Assert.Equal(new[] { "Equipo de cómputo", "Muebles y enseres", "Vehículos" }, grupos.Select(g => g.NAME));
            foreach (var g in grupos)
            {
                var suyos = activos.Where(a => a.TIPO_ACTIVO == g.NAME).ToList();
                // Each group's count and total must match what the full asset list gives for that
                // type; CANTIDAD is nullable, so .Value throws if a group has no count.
                Assert.Equal((suyos.Count, suyos.Sum(a => a.BASE_GROSS)), (g.CANTIDAD.Value, g.VALOR));
            }
            // For example, the first group (computer equipment) has 3 assets whose BASE_GROSS
            // values add up to 9641.25.
            Assert.Equal((3, 9641.25m), (grupos[0].CANTIDAD.Value, grupos[0].VALOR));

            var empleados = await s.Get<List<Empleado>>("Empleados/GetEmpleados?unidad=PE1");
            Assert.Contains(empleados, e => e.ANL_CODE == "40123456" && e.CODNAME == "40123456 - Rosa Quispe Mamani");
            var suyosRosa = await s.Get<List<ActivoFijo>>("ActivosFijos/GetDatosActivoFijoResponsable?unidad=PE1&id=40123456");
            // The per-employee endpoint must return the same assets, in the same order, as
            // filtering the full list by CEDULA.
            Assert.Equal(activos.Where(a => a.CEDULA == "40123456").Select(a => a.ASSET_CODE), suyosRosa.Select(a => a.ASSET_CODE));
            Assert.Equal(new[] { "AF0001", "AF0004" }, suyosRosa.Select(a => a.ASSET_CODE));
        }

        [Fact]
        public async Task NovedadCambiaLaFichaAgregaLaNotaYAvisaPorCorreo()
        {
            // The state before the change, so the later asserts prove that the save changed it.
            var ficha = Assert.Single(await s.Get<List<ActivoFijo>>("ActivosFijos/GetDatosActivoFijo?codigo=AF0002&unidad=PE1"));
            Assert.Equal(("EQC", "LAP", "AQP", "42345678", "USO", "En uso"), (ficha.CODTIPO, ficha.CODSUBGRUPO, ficha.CODORIGEN, ficha.CEDULA, ficha.CODESTADO, ficha.ESTADO));
            Assert.Contains(await s.Get<List<EstadoActivoFijo>>("ActivosFijos/GetEstadosActivoFijo?unidad=PE1"), e => e.ANL_CODE == "REP" && e.NAME == "En reparación");

            // Moves AF0002 to another employee and sets its status to REP in one call.
            Assert.Equal(0, (await Guardar("ActivosFijos/SaveActivoFijo?unidad=PE1&idAF=AF0002&idEmpleado=41234567&idEstado=REP")).Codigo);
            // Las fechas como las escribe un navegador en español de Perú (día primero); sin fecha final.
            Assert.Equal(0, (await Guardar("ActivosFijos/SaveNotaActivoFijo?unidad=PE1&idAF=AF0002&idEmpleado=41234567&idEstado=REP&fecIni=25/03/2024 00:00:00&fecFin=&descripcion=Pantalla rota", "es-PE,es;q=0.9")).Codigo);

            // Reading the record again shows the new employee, and the status name is resolved
            // from the new code.
            ficha = Assert.Single(await s.Get<List<ActivoFijo>>("ActivosFijos/GetDatosActivoFijo?codigo=AF0002&unidad=PE1"));
            Assert.Equal(("41234567", "Jorge Huamán Torres", "REP", "En reparación"), (ficha.CEDULA, ficha.RESPONSABLE, ficha.CODESTADO, ficha.ESTADO));
            // Assert.Single shows that the note save added exactly one note, and that note gets
            // code "1".
            var nota = Assert.Single(await s.Get<List<NotaActivoFijo>>("ActivosFijos/GetNotasActivoFijo?codigo=AF0002&unidad=PE1"));
            Assert.Equal(("1", "En reparación", "Pantalla rota", "41234567", "Jorge Huamán Torres"), (nota.ASSET_NOTE_CODE, nota.DESCR, nota.DESCR_2, nota.LOCN_EMP, nota.RESPONSABLE));
            // The day-first text is read with day and month in the right order under es-PE, and
            // the empty fecFin gives a null end date.
            Assert.Equal((new DateTime(2024, 3, 25), (DateTime?)null), (nota.FINANCE_START_DATETIME, nota.FINANCE_END_DATETIME));
            // The extra '&' leaves an empty query parameter, which the endpoint accepts, as the
            // results show.
            var todas = await s.Get<List<NotaActivoFijo>>("ActivosFijos/GetTodoNotasActivoFijo?&unidad=PE1");
            Assert.Contains(todas, n => n.ASSET_CODE == "AF0002" && n.DESCR_2 == "Pantalla rota" && n.S_HEAD == "Laptop HP ProBook");
            Assert.Contains(todas, n => n.ASSET_CODE == "AF0003" && n.ASSET_NOTE_CODE == "2");

            // El correo al nuevo responsable, con el activo y la novedad.
            var empleado = Assert.Single(await s.Get<List<Empleado>>("Empleados/GetDatosEmpleados?unidad=PE1&id=" + ficha.CEDULA));
            var mail = await s.Get<MailResult>("Mail/EnvioMail?mailDestino=" + empleado.EMAIL + "&empleado=" + empleado.NAME + "&activo=" + ficha.S_HEAD + "&novedad=" + ficha.ESTADO);
            // Valida is "1" on success. Passing it as the assert message shows the server's error
            // text if the check fails.
            Assert.True(mail.Valida == "1", mail.Valida);
            // Each sent message is saved as an .eml file and parsed with MimeKit. Other tests also
            // write to this folder, so the message is picked out by recipient and by asset name.
            var correos = Directory.GetFiles(s.StandIns.CarpetaCorreo, "*.eml").Select(f => MimeMessage.Load(f));
            var correo = Assert.Single(correos, c => c.To.Mailboxes.Any(m => m.Address == "jhuaman@minozo.local") && c.HtmlBody.Contains("Laptop HP ProBook"));
            Assert.Contains("Jorge Huamán Torres", correo.HtmlBody);
            Assert.Contains("cuya novedad: En reparación", correo.HtmlBody);
            // Los datos van como texto en el HTML del correo.
            Assert.Equal("1", (await s.Get<MailResult>("Mail/EnvioMail?mailDestino=jhuaman@minozo.local&empleado=" + Uri.EscapeDataString("Ventas & Compras <Lima>") + "&activo=AF0003&novedad=En uso")).Valida);
            // The name has to appear HTML-encoded in the body, not as markup.
            Assert.Contains(Directory.GetFiles(s.StandIns.CarpetaCorreo, "*.eml").Select(f => MimeMessage.Load(f)), c => c.HtmlBody.Contains("Buen día Ventas &amp; Compras &lt;Lima&gt;<br/>"));
        }

        [Fact]
        public async Task PaginaExportaSinUnidadYNoMuestraLaUnidadAnterior()
        {
            using var ctx = new Pagina(s);
            var pagina = ctx.Render<ActivosFijos>();
            // Waits until a dropdown has data, which shows the units have loaded before the test
            // starts clicking.
            pagina.WaitForAssertion(() => Assert.Contains(pagina.FindComponents<RadzenDropDown<string>>(), d => d.Instance.Data != null));
            // Antes de elegir unidad el Excel sale con solo los títulos.
            await Pagina.Clic(pagina, "Excel con todos los AF");
            // The export reaches the browser through this JS interop call, even when no unit is
            // chosen.
            Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "utilidades.guardarComo");

            var unidad = pagina.FindComponents<RadzenDropDown<string>>()[0];
            // The expected total is formatted as en-US currency, the format the page must render;
            // a total of 9641.25 would appear as $9,641.25.
            var suma = string.Format(new System.Globalization.CultureInfo("en-US"), "{0:C}", (await s.Get<List<ActivoFijo>>("ActivosFijos/GetTodoActivoFijo?unidad=PE1")).Sum(a => a.BASE_GROSS));
            await Pagina.Elegir(pagina, unidad, "PE1");
            pagina.WaitForAssertion(() => Assert.Contains(suma, pagina.Markup));
            // CO1 has no assets, so the page shows the notice and must clear the PE1 total and
            // groups instead of keeping them.
            await Pagina.Elegir(pagina, unidad, "CO1");
            Assert.Contains("No hay Activos Fijos disponibles para la unidad de negocio", ctx.Mensajes);
            Assert.DoesNotContain(suma, pagina.Markup);
            Assert.DoesNotContain("Muebles y enseres", pagina.Markup);
        }

        [Fact]
        public async Task DialogoDeNovedades()
        {
            using var ctx = new Pagina(s);
            var dialogos = ctx.Services.GetRequiredService<DialogService>();
            // The dialog is rendered directly with the asset and unit parameters, as the page
            // would pass them.
            var dialogo = ctx.Render<ModalActivoFijo>(p => p.Add(m => m.activoFijoCode, "AF0004").Add(m => m.unidadCode, "PE1"));
            dialogo.WaitForAssertion(() => Assert.Contains("40123456 - Rosa Quispe Mamani", dialogo.Markup));
            // Una novedad con una observación como la escribe el usuario.
            await Pagina.Clic(dialogo, "Agregar Novedad");
            var desplegables = dialogo.FindComponents<RadzenDropDown<string>>();
            await Pagina.Elegir(dialogo, desplegables[0], "REP");
            await Pagina.Elegir(dialogo, desplegables[1], "40123456");
            // Selects the last text box with a bound ValueChanged, the observation field. The '&',
            // '#' and '+' would break a query string if they were not escaped.
            await dialogo.InvokeAsync(() => dialogo.FindComponents<RadzenTextBox>().Last(t => t.Instance.ValueChanged.HasDelegate).Instance.ValueChanged.InvokeAsync("Pantalla & teclado #2 + mouse"));
            await Pagina.Clic(dialogo, "check");
            dialogo.WaitForAssertion(() => Assert.Contains(ctx.Mensajes, m => m.StartsWith("Se actualizó la Información del Activo Fijo")));
            // The note must be stored exactly as it was typed.
            Assert.Contains(await s.Get<List<NotaActivoFijo>>("ActivosFijos/GetNotasActivoFijo?codigo=AF0004&unidad=PE1"), n => n.DESCR_2 == "Pantalla & teclado #2 + mouse");

            // Al cerrarse otro diálogo (el del empleado) recarga el activo una sola vez, y ya cerrado, ninguna.
            int Recargas() { lock (ctx.Pedidos) return ctx.Pedidos.Count(p => p.Contains("GetDatosActivoFijo")); }
            async Task<int> CerrarOtroDialogo()
            {
                var antes = Recargas();
                // The returned task is discarded, and Close right after fires the dialog service's
                // close event that ModalActivoFijo reacts to.
                _ = dialogos.OpenAsync<ModalEmpleado>("Información Empleados");
                dialogos.Close();
                // The pause gives any reload triggered by the close time to be recorded before
                // counting.
                await Task.Delay(1500);
                return Recargas() - antes;
            }
            Assert.Equal(1, await CerrarOtroDialogo());
            await ctx.DisposeComponentsAsync();
            // After the components are disposed, closing a dialog must trigger no reload.
            Assert.Equal(0, await CerrarOtroDialogo());
        }

        [Fact]
        public async Task EmpleadoDeUnaNota()
        {
            // [0] depends on AF0001 having at least one seeded note; its LOCN_EMP is then used as
            // the employee id.
            var nota = (await s.Get<List<NotaActivoFijo>>("ActivosFijos/GetNotasActivoFijo?codigo=AF0001&unidad=PE1"))[0];
            var empleado = Assert.Single(await s.Get<List<Empleado>>("Empleados/GetDatosEmpleados?unidad=PE1&id=" + nota.LOCN_EMP));
            Assert.Equal(("Rosa Quispe Mamani", "Analista Contable", "Lima", "Perú", "rquispe@minozo.local"), (empleado.NAME, empleado.TITLE, empleado.CIUDAD, empleado.PAIS, empleado.EMAIL));
            // An unknown id gives an empty list, not an error.
            Assert.Empty(await s.Get<List<Empleado>>("Empleados/GetDatosEmpleados?unidad=PE1&id=99999999"));
        }

        [Fact]
        public async Task GuardarConCodigosOFechaNoValidosNoCambiaNada()
        {
            // An unknown employee fails with code 1, and the error text names the id.
            var error = await Guardar("ActivosFijos/SaveActivoFijo?unidad=PE1&idAF=AF0005&idEmpleado=99999999&idEstado=BAJ");
            Assert.Equal(1, error.Codigo);
            Assert.Contains("99999999", error.Error);
            Assert.Equal(1, (await Guardar("ActivosFijos/SaveActivoFijo?unidad=PE1&idAF=AF0005&idEmpleado=40123456&idEstado=")).Codigo);
            Assert.Equal(1, (await Guardar("ActivosFijos/SaveNotaActivoFijo?unidad=PE1&idAF=NOEXISTE&idEmpleado=40123456&idEstado=BAJ&fecIni=&fecFin=&descripcion=x")).Codigo);
            // Under en-US the same day-first format reads 31 as the month, so the date is invalid
            // and the save fails.
            Assert.Equal(1, (await Guardar("ActivosFijos/SaveNotaActivoFijo?unidad=PE1&idAF=AF0005&idEmpleado=40123456&idEstado=BAJ&fecIni=31/12/2024 00:00:00&fecFin=&descripcion=x", "en-US")).Codigo);
            var ficha = Assert.Single(await s.Get<List<ActivoFijo>>("ActivosFijos/GetDatosActivoFijo?codigo=AF0005&unidad=PE1"));
            // After four failed saves, AF0005 keeps its employee and status, so none of them wrote
            // partial data.
            Assert.Equal(("42345678", "USO"), (ficha.CEDULA, ficha.CODESTADO));
            Assert.Empty(await s.Get<List<NotaActivoFijo>>("ActivosFijos/GetNotasActivoFijo?codigo=AF0005&unidad=PE1"));
        }

        [Fact]
        public async Task CorreoFallidoSeInformaEnValida()
        {
            // An invalid address gives a Valida that is not "1" and not empty, so it carries the
            // reason for the failure.
            var mail = await s.Get<MailResult>("Mail/EnvioMail?mailDestino=no-es-un-correo&empleado=Nadie&activo=AF0001&novedad=En uso");
            Assert.NotEqual("1", mail.Valida);
            Assert.False(string.IsNullOrEmpty(mail.Valida));
        }
    }
}

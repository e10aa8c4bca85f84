/*
 * Exercises the purchasing flow of one business unit against a shared server fixture:
 * requisitions, quotations and contracts are read through the Proveedor endpoints, and the
 * generate and approve steps are checked through the linked documents they return and the mail
 * each step sends. Blazor pages are also rendered with bUnit to see how they react to missing
 * contracts, cleared selections and supplier changes. All tests use one fixture through the
 * Servidor collection, so xUnit runs them one after another and a stored change, such as the new
 * supplier of CO-000203, stays for later tests. Mail is checked by reading the .eml files the
 * server leaves in the fixture's mail folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Bunit;
using JalnoVo.Client.Pages.Compras;
using JalnoVo.Shared;
using MimeKit;
using Radzen.Blazor;
using Xunit;

namespace JalnoVo.Tests
{
    /// <summary>Compras (unidad FA1): requisiciones, cotizaciones, contratos y contratos abiertos, con las consultas de las páginas.</summary>
    [Collection("Servidor")]
    public class ComprasTests
    {
        /// <summary>
        /// Shared server fixture handed in by xUnit for the Servidor collection; it supplies the
        /// HTTP client, the typed Get and Post helpers and the mail folder used below.
        /// </summary>
        private readonly ServidorFixture s;
        public ComprasTests(ServidorFixture s) { this.s = s; }

        /// <summary>Envía el correo como la página y devuelve el cuerpo del .eml que nombra a activo.</summary>
        private async Task<string> Correo(string url, string activo)
        {
            // The mail endpoint must answer Valida "1" before any file is read. Every .eml in the
            // folder is then parsed and only subject Compras is kept. Single picks the body that
            // contains activo, so the test fails both when no message names the document and when
            // two do. Filtering on activo lets mail from other tests stay in the folder.
            Assert.Equal("1", (await s.Get<MailResult>(url)).Valida);
            return Directory.GetFiles(s.StandIns.CarpetaCorreo, "*.eml").Select(a => MimeMessage.Load(a)).Where(m => m.Subject == "Compras")
                .Select(m => m.HtmlBody).Single(h => h.Contains(activo));
        }

        /// <summary>
        /// Lists documents of one kind by the tipo prefix (RQ, CO, CT); the tests below expect the
        /// newest reference first, and a missing or unknown tipo gives an empty list.
        /// </summary>
        private Task<List<PO>> Lista(string tipo) => s.Get<List<PO>>("Proveedor/GetTodoPO?tipo=" + tipo);

        [Fact]
        public async Task RequisicionListaDetalleYGenerarCotizaciones()
        {
            var lista = await Lista("RQ");
            // Descending order by reference: 103, then 102, then 101.
            Assert.Equal(new[] { "RQ-000103", "RQ-000102", "RQ-000101" }, lista.Select(p => p.PO_TXN_REF));
            // GetPOId answers with a list even for one id; Assert.Single checks there is exactly
            // one match and unwraps it.
            var rq = Assert.Single(await s.Get<List<PO>>("Proveedor/GetPOId?id=RQ-000101"));
            Assert.Equal("REQ", rq.PURCH_DEFN_CODE);
            // SUPP_NAME arrives as supplier code and name joined by " - ", not as the bare name.
            Assert.Equal("800100200 - Papelería El Cid S.A.S.", rq.SUPP_NAME);
            Assert.Equal(new DateTime(2026, 2, 2, 8, 45, 12), rq.LAST_CHANGE_DATETIME);

            var lineas = await s.Get<List<LineaPO>>("Proveedor/GetLineaPOId?idPO=RQ-000101");
            Assert.Equal(new[] { "PAP-001", "PAP-017" }, lineas.Select(l => l.ITEM_CODE));
            var l1 = lineas[0];
            // The tuple compares several fields of the first line in one assertion; STATUS_W holds
            // readable status text such as Abierta rather than a code.
            Assert.Equal((1, 120d, "RES", "COP", "Abierta"), (l1.POL_NUM, l1.DEMAND_QTY, l1.UNIT_OF_PURCH, l1.CURR_CODE, l1.STATUS_W));
            // The total is quantity times unit price: 120 × 18500 = 2220000.
            Assert.Equal((18500d, 2220000d), (l1.VAL_UNITARIO, l1.VAL_TOTAL));
            // The eight descriptive columns are compared in a fixed order as one array, so a
            // column mapped to the wrong field fails at that index.
            Assert.Equal(new[] { "Bogotá", "Gerencia Administrativa", "Sede Principal", "Presidencia Corporativa", "Activo", "Papelería", "800100200", "Papelería El Cid S.A.S." },
                new[] { l1.ORIGEN_GEOGRAFICO, l1.CENTRO_RESPONSABILIDAD, l1.CENTRO_OPERATIVO, l1.PRESIDENCIA, l1.ESTADO, l1.PRODUCTO, l1.NIT, l1.PROVEEDOR });
            // The second line has its own geographic origin, so origin is read per line and not
            // copied from the header.
            Assert.Equal("Medellín", lineas[1].ORIGEN_GEOGRAFICO);

            // Generar: las cotizaciones de las líneas y el correo COTIZACION.
            var demanda = await s.Get<List<LineaPO>>("Proveedor/GetPOLCtCoRqId?id=RQ-000101&tipo=RQ");
            // With tipo RQ the endpoint returns the requisition's lines, each carrying in
            // MISC_REF_1 the quotation generated for it; ordering by POL_NUM keeps the check
            // independent of the server's order.
            Assert.Equal(new[] { "CO-000201", "CO-000202" }, demanda.OrderBy(l => l.POL_NUM).Select(l => l.MISC_REF_1));
            // novedad selects the message text, and activo appears both in the query and in the
            // filter, so the body found is the one sent for this requisition.
            var cuerpo = await Correo("Mail/EnvioMail?mailDestino=compras@correo.example&empleado=USUARIO COMPRAS&activo=RQ-000101&novedad=COTIZACION", "RQ-000101");
            Assert.Contains("Buen día USUARIO COMPRAS", cuerpo);
            Assert.Contains("Se generaron COTIZACIONES de la Requisición RQ-000101", cuerpo);
        }

        [Fact]
        public async Task CotizacionCambioDeProveedorYGenerarContrato()
        {
            Assert.Equal(new[] { "CO-000203", "CO-000202", "CO-000201" }, (await Lista("CO")).Select(p => p.PO_TXN_REF));
            // Supplier of CO-000203 before the change below, as code and name.
            Assert.Equal("830045678 - Tecnología Andina Ltda.", Assert.Single(await s.Get<List<PO>>("Proveedor/GetPOId?id=CO-000203")).SUPP_NAME);

            // La lista de proveedores de la unidad de donde la página toma el nuevo.
            Assert.Contains(await s.Get<List<Proveedor>>("Proveedor/GetTodoProveedor?unidad=FA1"), p => p.IdNitCc == "900456789");
            // The change is a PUT with no body and both values in the query string; the response
            // is the updated document as a one-item list.
            var cambio = Assert.Single(await (await s.Http.PutAsync("Proveedor/CambioProveedor?proveedor=900456789&idPO=CO-000203", null)).Content.ReadFromJsonAsync<List<PO>>());
            Assert.Equal("900456789", cambio.SUPP_CODE_ORDER_ADDR);
            Assert.Equal("900456789 - Servicios Integrales del Norte S.A.S.", cambio.SUPP_NAME);
            // Reading the list again proves the change was stored, not just echoed in the PUT
            // response.
            Assert.Equal(cambio.SUPP_NAME, (await Lista("CO")).Single(p => p.PO_TXN_REF == "CO-000203").SUPP_NAME);
            // Un GET (un enlace, una imagen) no cambia el proveedor.
            await s.Http.GetAsync("Proveedor/CambioProveedor?proveedor=800100200&idPO=CO-000203");
            // After the GET attempt the supplier is still the one set by the PUT, so only PUT
            // changes it.
            Assert.Equal("900456789", Assert.Single(await s.Get<List<PO>>("Proveedor/GetPOId?id=CO-000203")).SUPP_CODE_ORDER_ADDR);

            // Generar: el contrato de la cotización y el correo CONTRATO.
            var demanda = Assert.Single(await s.Get<List<PO>>("Proveedor/GetPOCtCoRqId?id=CO-000203&tipo=CO"));
            // For a quotation the generate step returns one document linking contract
            // (MISC_REF_2), quotation (MISC_REF_1) and source requisition (MISC_DESCR_2).
            Assert.Equal(("CT-000302", "CO-000203", "RQ-000102"), (demanda.MISC_REF_2, demanda.MISC_REF_1, demanda.MISC_DESCR_2));
            // The CONTRATO message is located by the quotation reference, not by the contract
            // number.
            var cuerpo = await Correo("Mail/EnvioMail?mailDestino=compras@empresa.example&empleado=USUARIO COMPRAS&activo=CO-000203&novedad=CONTRATO", "CO-000203");
            Assert.Contains("Se generó el contrato para Aprobación CO-000203", cuerpo);
        }

        [Fact]
        public async Task ContratoAbrirYAprobar()
        {
            Assert.Equal(new[] { "CT-000302", "CT-000301" }, (await Lista("CT")).Select(p => p.PO_TXN_REF));
            // PURCH_DEFN_CODE tells the kinds apart: CNT for contracts here, REQ for requisitions
            // above.
            Assert.Equal("CNT", Assert.Single(await s.Get<List<PO>>("Proveedor/GetPOId?id=CT-000301")).PURCH_DEFN_CODE);
            // Contract CT-000301 has two lines.
            Assert.Equal(2, (await s.Get<List<LineaPO>>("Proveedor/GetLineaPOId?idPO=CT-000301")).Count);

            // Aprobar: la cotización del contrato y el correo APROBA.
            var demanda = Assert.Single(await s.Get<List<PO>>("Proveedor/GetPOCtCoRqId?id=CT-000301&tipo=CT"));
            // With tipo CT the same endpoint goes from a contract back to its quotation: CT-000301
            // came from CO-000201.
            Assert.Equal(("CT-000301", "CO-000201"), (demanda.MISC_REF_2, demanda.MISC_REF_1));
            // The APROBA message is found by the contract number and greets the employee passed in
            // the query.
            var cuerpo = await Correo("Mail/EnvioMail?mailDestino=aprobador@example.com&empleado=JUAN PEREZ&activo=CT-000301&novedad=APROBA", "CT-000301");
            Assert.Contains("Buen día JUAN PEREZ", cuerpo);
            Assert.Contains("Se Aprobó el contrato CT-000301", cuerpo);
        }

        [Fact]
        public async Task PaginasSinContratoSeleccionadoYConProveedorBorrado()
        {
            // Pagina is the bUnit context tied to the fixture; as the assertions read it, Pedidos
            // holds each request as "METHOD /path" text and Mensajes the notifications the pages
            // show. using disposes the rendered components at the end.
            using var ctx = new Pagina(s);
            // Un contrato que no existe: la página queda sin detalle.
            var contrato = ctx.Render<Contratos>(p => p.Add(c => c.id, "CT-999999"));
            // WaitForAssertion retries until the asynchronous load has sent the lines request, so
            // the next check runs only after the page could have shown a detail.
            contrato.WaitForAssertion(() => Assert.Contains("GET /Proveedor/GetLineaPOId?idPO=CT-999999", ctx.Pedidos));
            contrato.WaitForAssertion(() => Assert.DoesNotContain("Información Contrato", contrato.Markup));

            // Quitar la selección quita el detalle.
            var viejo = ctx.Render<Contratos_old>();
            // Waits for the grid data to load before selecting a row.
            viejo.WaitForAssertion(() => Assert.Contains("CO-000202", viejo.Markup));
            // The first data grid on the old contracts page lists the quotations; selection is
            // driven by invoking ValueChanged directly, as a row click would.
            var grilla = viejo.FindComponents<RadzenDataGrid<PO>>()[0];
            await viejo.InvokeAsync(() => grilla.Instance.ValueChanged.InvokeAsync(grilla.Instance.Data.Where(p => p.PO_TXN_REF == "CO-000202").ToList()));
            // Selecting one quotation brings up the detail section.
            Assert.Contains("Información Contratos", viejo.Markup);
            // An empty selection list must remove the detail again.
            await viejo.InvokeAsync(() => grilla.Instance.ValueChanged.InvokeAsync(new List<PO>()));
            Assert.DoesNotContain("Información Contratos", viejo.Markup);

            // Borrar el proveedor elegido y después cambiarlo (al que ya tiene, para no mover los datos).
            var cotizacion = ctx.Render<Cotizaciones>(p => p.Add(c => c.id, "CO-000202"));
            // Assigned inside the retried lambda, so it holds the dropdown found on the attempt
            // that succeeded.
            IRenderedComponent<RadzenDropDown<string>> proveedor = null;
            // The supplier dropdown is told apart from other string dropdowns by its placeholder
            // text.
            cotizacion.WaitForAssertion(() => proveedor = cotizacion.FindComponents<RadzenDropDown<string>>().Single(d => d.Instance.Placeholder == "Seleccione Proveedor"));
            // Choosing null clears the supplier, the deleted case; choosing again must still leave
            // the page able to send the change.
            await Pagina.Elegir(cotizacion, proveedor, null);
            await Pagina.Elegir(cotizacion, proveedor, "900456789");
            // Clic presses the button labelled Cambiar.
            await Pagina.Clic(cotizacion, "Cambiar");
            // The page sends the change as a PUT with supplier and quotation in the query string.
            Assert.Contains("PUT /Proveedor/CambioProveedor?proveedor=900456789&idPO=CO-000202", ctx.Pedidos);
            // The confirmation carries the generated contract number between fixed texts, so only
            // its start and end are checked.
            Assert.Contains(ctx.Mensajes, m => m.StartsWith("Se generó el Contrato:") && m.EndsWith("para la Cotización CO-000202"));
        }

        [Fact]
        public async Task ContratosAbiertosListaYDetalle()
        {
            // GetTodoContratos lists the open contracts with their status names.
            var contratos = await s.Get<List<Contrato>>("Proveedor/GetTodoContratos");
            // Sorting by id and joining id with status covers both in one comparison; contract 3
            // has status NA.
            Assert.Equal(new[] { "1 ABIERTO", "2 ABIERTO", "3 NA" }, contratos.OrderBy(c => c.BLNKT_CNTRCT_ID).Select(c => c.BLNKT_CNTRCT_ID + " " + c.NAME_STATUS));
            // GetContratoId needs both the contract id and the supplier code.
            var c2 = Assert.Single(await s.Get<List<Contrato>>("Proveedor/GetContratoId?idContrato=2&idProveedor=830045678"));
            Assert.Equal(("Tecnología Andina Ltda.", "830045678", "TEC-014", "UND", "CA-2026-002", "COP"), (c2.SUPP_NAME, c2.SUPP_CODE, c2.ITEM_CODE, c2.UNIT_OF_PURCH_ULAB, c2.CNTRCT_NUM, c2.CURR_CODE));
            // PRICE and RECON_PRICE are separate values, 3790000 against 3750000.
            Assert.Equal((40d, 3790000d, 3750000d), (c2.QTY, c2.PRICE, c2.RECON_PRICE));
            // The end time is the last second of its day, so the whole last day is inside the
            // contract.
            Assert.Equal((new DateTime(2026, 2, 1), new DateTime(2027, 1, 31, 23, 59, 59)), (c2.START_DATETIME, c2.END_DATETIME));
            // Un proveedor que no está en FA1_SUPP deja el nombre vacío.
            Assert.Equal("", Assert.Single(await s.Get<List<Contrato>>("Proveedor/GetContratoId?idContrato=3&idProveedor=NOEXISTE")).SUPP_NAME);
        }

        [Fact]
        public async Task EstadoDeLineaYValoresConDecimales()
        {
            var retenida = Assert.Single(await s.Get<List<LineaPO>>("Proveedor/GetLineaPOId?idPO=RQ-000103"));
            // Fractional values are kept: the total is 15 times the unit price 689900.5, which is
            // 10348507.5.
            Assert.Equal(("Retenida", 689900.5, 10348507.5, "Pendiente"), (retenida.STATUS_W, retenida.VAL_UNITARIO, retenida.VAL_TOTAL, retenida.ESTADO));
            // Every line of CO-000201 reports Cerrada.
            Assert.All(await s.Get<List<LineaPO>>("Proveedor/GetLineaPOId?idPO=CO-000201"), l => Assert.Equal("Cerrada", l.STATUS_W));
            // An unknown document gives an empty list rather than an error.
            Assert.Empty(await s.Get<List<LineaPO>>("Proveedor/GetLineaPOId?idPO=RQ-999999"));
        }

        [Fact]
        public async Task LineasDeCotizacionYTiposSinLista()
        {
            // Con tipo CO solo cuentan las líneas cuya MISC_REF_1 es la misma cotización.
            Assert.Equal(new[] { 1 }, (await s.Get<List<LineaPO>>("Proveedor/GetPOLCtCoRqId?id=CO-000202&tipo=CO")).Select(l => l.POL_NUM));
            // With tipo RQ the same quotation id yields both lines, so tipo changes the filter and
            // not only the lookup.
            Assert.Equal(2, (await s.Get<List<LineaPO>>("Proveedor/GetPOLCtCoRqId?id=CO-000202&tipo=RQ")).Count);
            // Without tipo the list is empty.
            Assert.Empty(await s.Get<List<PO>>("Proveedor/GetTodoPO"));
            // An unknown tipo also gives an empty list.
            Assert.Empty(await Lista("XX"));
        }
    }
}

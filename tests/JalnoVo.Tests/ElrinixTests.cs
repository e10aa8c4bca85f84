/*
 * Checks the fund-dispersal endpoints and the parameters page for several business units. The
 * tests list units and their data, summarise open payments by third party and currency, list
 * active banks and accounts, validate third parties for the chosen file layouts, and build the
 * fixed-width header, detail and footer lines of a bank file. Field positions come from
 * Parametros/GetTodoParametro, so the layout tests cut each generated line with the same start and
 * length the server uses instead of fixed offsets. Values read in one test, such as the bank codes
 * BA01 and PAB, are the inputs of the layout tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bunit;
using JalnoVo.Shared;
using Xunit;

namespace JalnoVo.Tests
{
    /// <summary>Dispersión de fondos (/elrinix) y /parametros, con las unidades CO1 y CO2 de stubs/sunsystems.</summary>
    [Collection("Servidor")]
    public class ElrinixTests
    {
        private readonly ServidorFixture s;
        public ElrinixTests(ServidorFixture s) { this.s = s; }

        [Fact]
        public async Task UnidadesDelUsuarioYDatosDeLaUnidad()
        {
            // pais takes a comma-separated list of unit codes; the result is sorted by code, and
            // BuNameConcat joins code and name with " - ".
            var unidades = await s.Get<List<Unidad>>("Unidad/GetUnidadesNegocio?pais=FA1, CO1, CO2");
            Assert.Equal(new[] { "CO1", "CO2", "FA1" }, unidades.Select(u => u.BuCode));
            Assert.Equal("CO1 - Comercializadora Andina", unidades[0].BuNameConcat);
            // Unit details give the NIT that later feeds the bank lookup and the file header.
            var datos = Assert.Single(await s.Get<List<DatosUnidad>>("Unidad/GetDatosUnidadesNegocio?unidad=CO1"));
            Assert.Equal("900100002", datos.BuNit);
            Assert.Equal("Bogotá", datos.BuCiudad);
        }

        [Fact]
        public async Task ResumenPorTerceroYDivisaYDetalleDeUnTercero()
        {
            // One row per third party and currency, so one supplier appears twice, for COP and
            // USD. IdNitCCTercero carries a one-letter prefix (P or H) before the id, while
            // IdNitCC below is the bare id.
            var resumen = await s.Get<List<Movimientos>>("Movimiento/GetIdMovimientoResumido?unidad=CO1");
            Assert.Equal(new[] { "H79555123 COP 3200000.00", "P800200001 COP 1750000.50", "P800200001 USD 1200.75", "P800200002 COP 980000.00" },
                resumen.Select(m => $"{m.IdNitCCTercero} {m.Divisa} {m.ValorPago:0.00}"));
            Assert.Equal("Suministros Industriales El Roble S.A.S.", resumen[1].Beneficiario);
            Assert.Equal("800200001", resumen[1].IdNitCC);

            // allocation is sent as NADA; the detail is filtered by unit, the bare id and
            // currency, giving that supplier's two COP movements.
            var detalle = await s.Get<List<Movimientos>>("Movimiento/GetDetalleMovimiento?unidad=CO1&allocation=NADA&nit=800200001&divisa=COP");
            Assert.Equal(new[] { "1001-1", "1001-2" }, detalle.Select(m => m.IdMovimiento));
            Assert.All(detalle, m => Assert.Equal("PP01 - Pago proveedores quincena 1", m.MarcadorCodigoNombre));
            Assert.Equal("FV-1002", detalle[1].NumFactura);
            // FechaIngreso comes back as text in year-month-day form, not as a date type.
            Assert.Equal("2026-03-02", detalle[1].FechaIngreso);
            // ValorPago is a decimal, so 250000.50 is compared exactly.
            Assert.Equal(250000.50m, detalle[1].ValorPago);
        }

        [Fact]
        public async Task SoloSonPagosLosCreditosAbiertosConMarcadorDeLaDimension()
        {
            // 1005-1 ya está pagado (ALLOCATION 'A') y 1006-1 no tiene marcador en la dimensión 5.
            var todos = await s.Get<List<Movimientos>>("Movimiento/GetTodoMovimiento?unidad=CO1");
            // Five movements remain after the two exclusions, in the server's order rather than by
            // id.
            Assert.Equal(new[] { "1004-1", "1001-1", "1001-2", "1003-1", "1002-1" }, todos.Select(m => m.IdMovimiento));
            // MarcadorAsignado carries the marker code alone, without its name.
            Assert.Equal("PP02", todos[0].MarcadorAsignado);
        }

        [Fact]
        public async Task BancosActivosDeLaUnidadYCuentaDelBanco()
        {
            // La cuenta del Banco del Valle está suspendida.
            var bancos = await s.Get<List<Banco>>("Unidad/GetBancosUnidadNegocio?unidad=CO1&nit=900100002");
            // GetBancosUnidadNegocio takes the unit together with its NIT from
            // GetDatosUnidadesNegocio.
            var banco = Assert.Single(bancos);
            Assert.Equal("BANDINO", banco.IdBanco);
            Assert.Equal("Banco Andino", banco.NombreCuentaBanco);
            var cuenta = Assert.Single(await s.Get<List<Banco>>("Unidad/GetCuentasBancosUnidadNegocio?unidad=CO1&idBanco=BANDINO"));
            // CodigoDetalleBanco BA01 and SubCodigoBanco PAB are the values passed later as
            // codigoBanco, subCodigoBanco and empresa to the Plano endpoints.
            Assert.Equal(new[] { "BANDINO", "BA01", "1001", "PAB", "1234567890" },
                new[] { cuenta.IdBanco, cuenta.CodigoDetalleBanco, cuenta.CodigoBanco, cuenta.SubCodigoBanco, cuenta.NumeroCuentaBanco });
        }

        [Fact]
        public async Task PlanosDeLaCuentaDispersoraYLosSeleccionados()
        {
            // The dispersing account BA01/PAB maps to file layout 1.
            var maestro = Assert.Single(await s.Get<List<PlanoMaster>>("Plano/GetPlanoMaster?unidad=CO1&codigoBanco=BA01&subCodigoBanco=PAB"));
            Assert.Equal("1", maestro.IdPlano);
            // codigos is a comma-separated list of layout ids; layout 1 has marker PP01 and layout
            // 2 PC01.
            var seleccionados = await s.Get<List<PlanoMaster>>("Plano/GetPlanoMasterSeleccionados?codigos=1, 2");
            Assert.Equal(new[] { "PP01", "PC01" }, seleccionados.Select(p => p.Marcador));
        }

        [Fact]
        public async Task LogDeTercerosDaErrorAlQueNoTieneDatosBancarios()
        {
            // planos takes subcodes such as PCA, with a trailing comma, not layout ids.
            var logs = await s.Get<List<LogElrinix>>("Movimiento/GetLogElrinix?unidad=CO2&planos=PCA,");
            Assert.Equal(new[] { "P800300001 - Proveedor Mantenimientos del Norte OK", "P800300002 - Proveedor Aseo Total ERROR" },
                logs.Select(l => l.TerceroLog + " " + l.EstadoLog));
            // IdLog numbers the entries, the second being "2".
            Assert.Equal("2", logs[1].IdLog);

            // Solo se validan los terceros con pagos en el marcador de los planos elegidos (PP01: no H79555123).
            var co1 = await s.Get<List<LogElrinix>>("Movimiento/GetLogElrinix?unidad=CO1&planos=PAB,");
            // Only the part before the first space, the prefixed id, is compared.
            Assert.Equal(new[] { "P800200001", "P800200002" }, co1.Select(l => l.TerceroLog.Split(' ')[0]));
            Assert.All(co1, l => Assert.Equal("OK", l.EstadoLog));
            // No CO1 payments fall under the PCA layouts, so nothing is validated.
            Assert.Empty(await s.Get<List<LogElrinix>>("Movimiento/GetLogElrinix?unidad=CO1&planos=PCA,"));
        }

        [Fact]
        public async Task LineaDeDetalleDeUnPagoCampoPorCampo()
        {
            // Layout 1 for marker PP01 produces three detail lines.
            var lineas = await s.Get<List<Plano>>("Plano/GetPlanoDetails?unidad=CO1&marcador=PP01&plano=1&empresa=BA01");
            Assert.Equal(3, lineas.Count);
            // Loads the DETALLE fields of layout 1 to cut the line with.
            var campos = await Campos("1", "DETALLE");
            var linea = lineas[1].Cadena; // 1001-2
            // 97 is the sum of the field lengths: 1 + 15 + 30 + 4 + 17 + 1 + 17 + 12.
            Assert.Equal(97, linea.Length);
            // Each value shows a rule: the NIT is zero-padded to 15, the name cut to 30, 250000.50
            // written without the point as 25000050 and zero-padded to 17, and the reference
            // space-padded on the right to 12.
            var esperado = new Dictionary<string, string>
            {
                ["Tipo de registro"] = "2",
                ["NIT beneficiario"] = "000000800200001",
                ["Nombre beneficiario"] = "Suministros Industriales El Ro",
                ["Banco destino"] = "1001",
                ["Cuenta destino"] = "00000020001234567",
                ["Tipo de cuenta"] = "A",
                ["Valor"] = "00000000025000050",
                ["Referencia"] = "FV-1002     ",
            };
            // Cuts every field by start and length and compares the whole name-to-value map, so a
            // missing or extra field also fails.
            Assert.Equal(esperado, campos.ToDictionary(c => c.NombreCampoDetails, c => Campo(linea, c)));
        }

        [Fact]
        public async Task RellenoYJustificacionDeLosCampos()
        {
            // Plano 2: NIT y cuenta a la izquierda con espacios, valor a la derecha con espacios; sin cuenta, solo relleno.
            var lineas = await s.Get<List<Plano>>("Plano/GetPlanoDetails?unidad=CO2&marcador=PC01&plano=2&empresa=BC01");
            // Lines for layout 2 end with the currency code; the third line shows the USD payment
            // of the first supplier.
            Assert.Equal(new[]
            {
                "800300001   20007654321           410000000COP",
                "800300002                          76000000COP",
                "800300001   20007654321               50000USD",
            }, lineas.Select(l => l.Cadena));
        }

        [Fact]
        public async Task CabeceraYPieDelPlano()
        {
            var cabecera = Assert.Single(await s.Get<List<Plano>>("Plano/GetPlanoHeader?unidad=CO1&nit=900100002&codigoBanco=1001&cuentaBanco=1234567890&fecha=20260315&plano=1"));
            // Header fields in order: record type 1, unit NIT zero-padded to 15, bank code,
            // account zero-padded to 17, then the date as passed.
            Assert.Equal("1" + "000000900100002" + "1001" + "00000001234567890" + "20260315", cabecera.Cadena);
            var pie = Assert.Single(await s.Get<List<Plano>>("Plano/GetPlanoFooter?unidad=CO1&allocation=PP01&cantidad=3&fecha=20260315&plano=1"));
            // Footer: type 3, count 3 padded to 6, the total 1750000.50 + 980000.00 = 2730000.50
            // written without the point and padded to 17, then the date.
            Assert.Equal("3" + "000003" + "00000000273000050" + "20260315", pie.Cadena);
            // The footer length must equal the sum of the PIE field lengths of layout 1.
            Assert.Equal((await Campos("1", "PIE")).Sum(c => int.Parse(c.LongCampoDetails)), pie.Cadena.Length);
        }

        [Fact]
        public async Task ParametrosListaLosCamposDeLosPlanos()
        {
            var parametros = await s.Get<List<Parametros>>("Parametros/GetTodoParametro");
            // 21 field definitions across all layouts and record types.
            Assert.Equal(21, parametros.Count);
            var nit = parametros.Single(p => p.IdPlano == "1" && p.TipoCampoDetails == "DETALLE" && p.NombreCampoDetails == "NIT beneficiario");
            // Start 2 and end 16 give length 15 (16 − 2 + 1); justification D with fill 0 is what
            // zero-pads the NIT on the left in the detail line above.
            Assert.Equal(new[] { "MOVIMIENTO", "IdNitCC", "2", "16", "15", "D", "0" },
                new[] { nit.TablaValorCampoDetails, nit.ValorCampoDetails, nit.PosIniCampoDetails, nit.PosFinalCampoDetails, nit.LongCampoDetails, nit.JustifCampoDetails, nit.RellenoCampoDetails });

            using var ctx = new Pagina(s);
            var pagina = ctx.Render<JalnoVo.Client.Pages.Elrinix.Parametros>();
            // The parameters page renders the field names from the same endpoint.
            pagina.WaitForAssertion(() => Assert.Contains("NIT beneficiario", pagina.Markup));
        }

        /// <summary>
        /// Reads all parameters and keeps those of one layout and record type, such as DETALLE or
        /// PIE.
        /// </summary>
        private async Task<List<Parametros>> Campos(string plano, string tipo) =>
            (await s.Get<List<Parametros>>("Parametros/GetTodoParametro")).Where(p => p.IdPlano == plano && p.TipoCampoDetails == tipo).ToList();

        /// <summary>
        /// PosIniCampoDetails counts from 1, so 1 is subtracted: the NIT at position 2 with length
        /// 15 is Substring(1, 15).
        /// </summary>
        private static string Campo(string linea, Parametros c) =>
            linea.Substring(int.Parse(c.PosIniCampoDetails) - 1, int.Parse(c.LongCampoDetails));
    }
}

/*
 * Tests for the ColgapNiif endpoints, which copy accounting journals from source book CL1 into
 * destination book NI1 and remove them again, called over HTTP on the shared server. Transferir
 * and Eliminar return the Codigo of the single Insercion the endpoint answers with. The tests
 * observe 0 when the work is done, 2 when a journal in the range was already transferred, and 1
 * when the period given does not match the journals. Movimientos reads one period from either the
 * source book ("col") or the destination book ("nif"). Linea renders a movement as text, so source
 * and destination lines can be compared directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalnoVo.Shared;
using JalnoVo.Shared.Niif;
using Xunit;

namespace JalnoVo.Tests
{
    /// <summary>
    /// /IntegrarNiif y /EliminarNiif: libro origen CL1 y destino NI1 (stubs/sunsystems/SunSystemsData.Niif.sql).
    /// Cada prueba usa sus propios diarios: 101 integrar, 201 eliminar, 102-103 reglas del rango.
    /// </summary>
    [Collection("Servidor")]
    public class NiifTests
    {
        private readonly ServidorFixture s;
        public NiifTests(ServidorFixture s) { this.s = s; }

        /// <summary>
        /// The same period is passed as both start and end, so only that one period is read.
        /// </summary>
        private Task<List<Movimiento>> Movimientos(int periodo, string contabilidad) =>
            s.Get<List<Movimiento>>($"ColgapNiif/MovimientosPeriodo?&fechainicio={periodo}&fechafinal={periodo}&contabilidad={contabilidad}");

        private Task<List<Periodo>> Periodos(string tipo) => s.Get<List<Periodo>>("ColgapNiif/GetPeriodos?tipo=" + tipo);

        /// <summary>
        /// Assert.Single makes the helper fail if the endpoint answers with no result or with more
        /// than one.
        /// </summary>
        private async Task<int> Transferir(int inicio, int fin, int periodo) =>
            Assert.Single(await s.Get<List<Insercion>>($"ColgapNiif/IntegrarContabilidad?unidadOrigen=CL1&fechainicio={inicio}&fechafinal={fin}&periodo={periodo}")).Codigo;

        private async Task<int> Eliminar(int inicio, int fin, int periodo) =>
            Assert.Single(await s.Get<List<Insercion>>($"ColgapNiif/DesIntegrarContabilidad?fechainicio={inicio}&fechafinal={fin}&periodo={periodo}")).Codigo;

        /// <summary>
        /// The date is formatted to the day only, so a difference in time of day would not show in
        /// the comparison.
        /// </summary>
        private static string Linea(Movimiento m) =>
            $"{m.ACCNT_CODE} {m.PERIOD} {m.TRANS_DATETIME:yyyy-MM-dd} {m.JRNAL_NO}/{m.JRNAL_LINE} {m.AMOUNT} {m.D_C} {m.TREFERENCE} {m.LINK_REF_1} {m.LINK_REF_2}";

        [Fact]
        public async Task IntegrarCopiaLosDiariosAlDestinoYRepetirDa2()
        {
            // The country list includes both CL1 and NI1, so the single unit comes back with its
            // source and destination pair filled in.
            var unidad = Assert.Single(await s.Get<List<Unidad>>("ColgapNiif/GetUnidadesNiif?pais=FA1, CO1, CO2, CL1, NI1, MG1, MG2"));
            Assert.Equal(("CL1", "Industrias Minozo COLGAP", "NI1", "Industrias Minozo NIIF"), (unidad.BuCode, unidad.BuName, unidad.BuCodeDestino, unidad.BuNameDestino));
            var activo = Assert.Single(await s.Get<List<PeriodoActivo>>("ColgapNiif/GetPeriodoActivo?tipo=origen"));
            // The active periods of the source book come back as strings, not numbers.
            Assert.Equal(("2024002", "2024001", "2024003"), (activo.CURRENT_PERD, activo.OPEN_PERD_FROM, activo.OPEN_PERD_TO));
            Assert.Contains(await Periodos("integrar"), p => p.PERIOD == 2024001);
            // Journal 101 has 3 lines in the source book for period 2024001.
            var origen = (await Movimientos(2024001, "col")).Where(m => m.JRNAL_NO == 101).Select(Linea).ToList();
            Assert.Equal(3, origen.Count);

            Assert.Equal(0, await Transferir(101, 101, 2024001));
            // The destination lines match the source lines field by field, in the same order.
            Assert.Equal(origen, (await Movimientos(2024001, "nif")).Where(m => m.JRNAL_NO == 101).Select(Linea));
            // Repeating the same transfer returns 2, and the count below stays at 3, so no line is
            // copied twice.
            Assert.Equal(2, await Transferir(101, 101, 2024001));
            Assert.Equal(3, (await Movimientos(2024001, "nif")).Count(m => m.JRNAL_NO == 101));
        }

        [Fact]
        public async Task EliminarQuitaLosDiariosDelDestinoYSePuedenTransferirDeNuevo()
        {
            // The destination book's current period is 2024001.
            Assert.Equal("2024001", Assert.Single(await s.Get<List<PeriodoActivo>>("ColgapNiif/GetPeriodoActivo?tipo=destino")).CURRENT_PERD);
            // Before the removal, the "eliminar" list shows journal 201 for period 2024002, while
            // "integrar" shows 202.
            Assert.Equal(201, Assert.Single(await Periodos("eliminar"), p => p.PERIOD == 2024002).JRNAL_NO);
            Assert.Equal(202, Assert.Single(await Periodos("integrar"), p => p.PERIOD == 2024002).JRNAL_NO);
            Assert.Equal(2, (await Movimientos(2024002, "nif")).Count(m => m.JRNAL_NO == 201));

            Assert.Equal(0, await Eliminar(201, 201, 2024002));
            Assert.DoesNotContain(await Movimientos(2024002, "nif"), m => m.JRNAL_NO == 201);
            // Once its journal is removed, period 2024002 drops out of the "eliminar" list, and
            // "integrar" reports 201 again.
            Assert.DoesNotContain(await Periodos("eliminar"), p => p.PERIOD == 2024002);
            Assert.Equal(201, Assert.Single(await Periodos("integrar"), p => p.PERIOD == 2024002).JRNAL_NO);
            // Journal 201 can be transferred again, and its 2 lines return to the destination.
            Assert.Equal(0, await Transferir(201, 201, 2024002));
            Assert.Equal(2, (await Movimientos(2024002, "nif")).Count(m => m.JRNAL_NO == 201));
        }

        [Fact]
        public async Task SoloSeMuevenLosDiariosDelRangoEnSuPeriodo()
        {
            // Journals 102–103 do not belong to period 2024002, so the transfer returns 1.
            Assert.Equal(1, await Transferir(102, 103, 2024002));
            // Journal 102 alone into its own period 2024001 returns 0.
            Assert.Equal(0, await Transferir(102, 102, 2024001));
            var nif = await Movimientos(2024001, "nif");
            // Only journal 102's 2 lines reached the destination; 103 was outside that call's
            // range.
            Assert.Equal(2, nif.Count(m => m.JRNAL_NO == 102));
            Assert.DoesNotContain(nif, m => m.JRNAL_NO == 103);
            // Un rango que toca un diario ya transferido no copia nada.
            Assert.Equal(2, await Transferir(102, 103, 2024001));
            // After the refused 102–103 transfer, journal 103 is still absent from the
            // destination.
            Assert.DoesNotContain(await Movimientos(2024001, "nif"), m => m.JRNAL_NO == 103);
            // "col" lee el libro origen, que no cambia.
            Assert.Equal(7, (await Movimientos(2024001, "col")).Count);

            // A removal naming the wrong period returns 1 and leaves journal 102's 2 lines in
            // place.
            Assert.Equal(1, await Eliminar(102, 102, 2024002));
            Assert.Equal(2, (await Movimientos(2024001, "nif")).Count(m => m.JRNAL_NO == 102));
            // The range 102–103 in period 2024001 returns 0 even though only 102 had been
            // transferred.
            Assert.Equal(0, await Eliminar(102, 103, 2024001));
            Assert.DoesNotContain(await Movimientos(2024001, "nif"), m => m.JRNAL_NO == 102);
        }

        [Fact]
        public async Task SinLasDosUnidadesEnSusPaisesLaUnidadVieneSinCodigo()
        {
            // With only PE1, the answer is still one unit, but with a null code.
            Assert.Null(Assert.Single(await s.Get<List<Unidad>>("ColgapNiif/GetUnidadesNiif?pais=PE1")).BuCode);
            // With CL1 but without NI1, no source and destination pair can be formed, so the code
            // is null again.
            Assert.Null(Assert.Single(await s.Get<List<Unidad>>("ColgapNiif/GetUnidadesNiif?pais=FA1, CL1")).BuCode);
        }
    }
}

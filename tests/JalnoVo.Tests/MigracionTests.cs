/*
 * Integration tests for the Migracion endpoints, called over HTTP on the shared server of the
 * "Servidor" collection. They list the server's databases and a unit's tables, migrate the master
 * tables of unit MG1 in SunSystemsData into unit MG2 of SunSystemsDataMigration, bulk-copy the
 * movements ledger, write and read the migration history, and check that names the server does not
 * have are refused. All tests share one database state, so every expected count comes from the
 * seeded rows plus whatever earlier calls have copied. Consultar skips the API and reads the
 * target catalog directly, to confirm what the endpoints wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalnoVo.Shared;
using JalnoVo.Shared.Migracion;
using Microsoft.Data.SqlClient;
using Xunit;

namespace JalnoVo.Tests
{
    /// <summary>
    /// /Migracion y /HistorialMigracion: la unidad MG1 de SunSystemsData a la MG2 de SunSystemsDataMigration
    /// (stubs/sunsystems), con las mismas llamadas que Migrar.razor.cs y HistorialMigracion.cs.
    /// </summary>
    [Collection("Servidor")]
    public class MigracionTests
    {
        /// <summary>
        /// xUnit injects the one fixture shared by the whole collection, so the server and its
        /// databases persist between tests.
        /// </summary>
        private readonly ServidorFixture s;
        public MigracionTests(ServidorFixture s) { this.s = s; }

        /// <summary>
        /// Only the database name is URL-escaped; the unit and the state go into the query as
        /// given. ESTADO=1 returns only tables that have a category, and ESTADO=0 returns every
        /// table of the unit.
        /// </summary>
        private Task<List<BaseDeDatosTabla>> Tablas(string bd, string unidad, string estado) =>
            s.Get<List<BaseDeDatosTabla>>("Migracion/GetTablasBasesDatos?SCHEMA=dbo&BD=" + Uri.EscapeDataString(bd) + "&UNIT=" + unidad + "&ESTADO=" + estado);

        /// <summary>
        /// The origin and target databases, schemas and units are fixed. tblorg is escaped because
        /// one test passes brackets, spaces and a semicolon in it.
        /// </summary>
        private Task<List<MigrarResultado>> Maestro(string tblorg, string tbldes) =>
            s.Get<List<MigrarResultado>>("Migracion/GenerarMigracion?bdorg=SunSystemsData&schorg=dbo&bddes=SunSystemsDataMigration&schdes=dbo&untorg=MG1&untdes=MG2&tblorg="
                + Uri.EscapeDataString(tblorg) + "&tbldes=" + tbldes);

        /// <summary>Consulta directa al SQL Server (el stand-in), en el catálogo de destino.</summary>
        private async Task<string> Consultar(string sql)
        {
            // The connection settings come from the same config.ini the server controllers read,
            // under section CONN.
            var config = new Inifile(Path.Combine(s.Raiz, "002_JalnoVoServerControllers", "config.ini"), ";");
            // Initial Catalog is fixed to the target database, so unqualified table names in sql
            // resolve there. Origin tables need three-part names such as
            // SunSystemsData.dbo.MG1_ACNT.
            var cadena = "Data Source=" + config.mostrar("CONN", "servidor") + "; Initial Catalog=SunSystemsDataMigration; User Id=" + config.mostrar("CONN", "usuario")
                + "; Password=" + config.mostrar("CONN", "contrasena") + "; Encrypt=False";
            using (var conexion = new SqlConnection(cadena))
            {
                await conexion.OpenAsync();
                // ExecuteScalarAsync yields the first column of the first row. It is turned into a
                // string, so a count of 3 is compared as "3".
                return Convert.ToString(await new SqlCommand(sql, conexion).ExecuteScalarAsync());
            }
        }

        [Fact]
        public async Task BasesDeDatosDelServidor()
        {
            // Only the name field of each returned row is kept, so the test checks which databases
            // exist, not their order.
            var bases = (await s.Get<List<BaseDeDatosTabla>>("Migracion/GetBasesDatos")).Select(b => b.name).ToList();
            Assert.Contains("SunSystemsData", bases);
            Assert.Contains("SunSystemsDataMigration", bases);
            Assert.Contains("Migracion.Data", bases);
        }

        [Fact]
        public async Task TablasDeLaUnidadPorCategoriaYEnOrden()
        {
            // With ESTADO=1, each row carries name and categoria, and the expected array also
            // fixes the order the endpoint returns.
            var tablas = await Tablas("SunSystemsData", "MG1", "1");
            // MG1_RPT_FMT has no category, so it is absent here and appears only in the ESTADO=0
            // list that follows.
            Assert.Equal(new[] { "MG1_ACNT Maestros", "MG1_ANL_CODE Maestros", "MG1_A_SALFLDG Movimientos" }, tablas.Select(t => t.name + " " + t.categoria));
            // Sin categorías (ESTADO 0) salen todas las tablas de la unidad, también las que la lista no tiene.
            Assert.Equal(new[] { "MG1_ACNT", "MG1_ANL_CODE", "MG1_A_SALFLDG", "MG1_RPT_FMT" }, (await Tablas("SunSystemsData", "MG1", "0")).Select(t => t.name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public async Task MigrarMaestrosCopiaLoQueFaltaConSusCantidades()
        {
            // Como MigrarxTablaMaestros: una llamada por maestro, con el nombre sin el prefijo de la unidad.
            async Task<List<string>> Migrar()
            {
                var resultados = new List<string>();
                // Only rows with category "Maestros" are migrated here. MG1_A_SALFLDG is a
                // "Movimientos" table and is left for the bulk copy.
                foreach (var t in (await Tablas("SunSystemsData", "MG1", "1")).Where(t => t.categoria == "Maestros"))
                {
                    // The prefix is cut at the first underscore, so "MG1_ANL_CODE" becomes
                    // "ANL_CODE" and the same bare name is sent as origin and target.
                    var tabla = t.name.Substring(t.name.IndexOf("_") + 1);
                    // Each call may return several results. They are flattened into one list of
                    // "ACCION origin target count message" strings.
                    resultados.AddRange((await Maestro(tabla, tabla)).Select(r => $"{r.ACCION} {r.TablaOrigen} {r.TablaDestino} {r.Cantidad} {r.Mensaje}"));
                }
                return resultados;
            }
            // MG2_ACNT ya tenía una de las tres cuentas; MG2_ANL_CODE estaba vacía.
            Assert.Equal(new[] { "MIGRADO MG1_ACNT MG2_ACNT 2 OK", "MIGRADO MG1_ANL_CODE MG2_ANL_CODE 3 OK" }, await Migrar());
            // A second run copies 0 rows into both tables, so only rows missing from the target
            // are inserted.
            Assert.Equal(new[] { "MIGRADO MG1_ACNT MG2_ACNT 0 OK", "MIGRADO MG1_ANL_CODE MG2_ANL_CODE 0 OK" }, await Migrar());
            // All 3 target accounts now match the origin on code and description: the 1 that was
            // already there plus the 2 copied.
            Assert.Equal("3", await Consultar("SELECT count(*) FROM MG2_ACNT d WHERE EXISTS (SELECT 1 FROM SunSystemsData.dbo.MG1_ACNT o WHERE o.ACNT_CODE = d.ACNT_CODE AND o.DESCR = d.DESCR)"));
        }

        [Fact]
        public async Task MigrarMovimientosCopiaElLibroAlDestino()
        {
            // Como MigrarxTablaMovimientos: primero Restricciones de cada tabla, luego la copia de cada una.
            var movimientos = (await Tablas("SunSystemsData", "MG1", "1")).Where(t => t.categoria == "Movimientos").Select(t => t.name).ToList();
            // A_SALFLDG is the only MG1 table in category Movimientos.
            Assert.Equal(new[] { "MG1_A_SALFLDG" }, movimientos);
            // The restrictions check takes the target table without its unit prefix. An empty list
            // means it reported nothing.
            Assert.Empty(await s.Get<List<MigrarResultado>>("Migracion/Restricciones?bddes=SunSystemsDataMigration&schdes=dbo&untdes=MG2&tbldes=A_SALFLDG&tipo=movimiento"));
            // Unlike Restricciones, BulkCopia takes the origin table's full name, prefix included.
            var copia = await s.Get<BulkCopyResult>("Migracion/BulkCopia?tabla=MG1_A_SALFLDG");
            // El destino tenía el diario 1 (2 líneas); faltaban los diarios 2 y 3.
            Assert.Equal(("1", 6, 6, 4, "MG2_A_SALFLDG", " "), (copia.Valida, copia.CantidadOrigen, copia.CantidadDestino, copia.CantidadMigrada, copia.Tabla, copia.Mensaje));
            // Worked numbers: the origin has 6 lines, the target had 2, and 4 were migrated, so 2
            // + 4 = 6 target lines now match an origin line on journal, line, account and amount.
            Assert.Equal("6", await Consultar(
                "SELECT count(*) FROM MG2_A_SALFLDG d WHERE EXISTS (SELECT 1 FROM SunSystemsData.dbo.MG1_A_SALFLDG o WHERE o.JRNAL_NO = d.JRNAL_NO AND o.JRNAL_LINE = d.JRNAL_LINE AND o.ACCNT_CODE = d.ACCNT_CODE AND o.AMOUNT = d.AMOUNT)"));
        }

        [Fact]
        public async Task HistorialConElUltimoDiarioDelMasNuevoAlMasViejo()
        {
            // The highest journal number in the target ledger is the value each history call is
            // expected to report.
            var ultimo = int.Parse(await Consultar("SELECT max(JRNAL_NO) FROM MG2_A_SALFLDG"));
            // La página envía el nombre de origen de la tabla: el historial guarda el de destino.
            foreach (var tiempo in new[] { "Tiempo:0H:0m:0s:15ms", "Tiempo:0H:0m:1s:5ms" })
            {
                // Each call returns exactly one result, whose Cantidad carries the last journal
                // number rather than a row count.
                var r = Assert.Single(await s.Get<List<MigrarResultado>>("Migracion/AgregarHistorial?valida=1&bddestino=SunSystemsDataMigration&schemadestino=dbo&tabladestino=MG1_A_SALFLDG"
                    + "&cantidadorigen=6&cantidaddestino=6&cantidadmigrada=4&tiempo=" + tiempo + "&mensaje=OK"));
                Assert.Equal(ultimo, r.Cantidad);
            }
            var historial = await s.Get<List<HistrialMigracion>>("Migracion/MostrarHistorial");
            // The history lists newest first, so the entry added second (1s:5ms) comes before the
            // first (0s:15ms).
            Assert.Equal(new[] { "Tiempo:0H:0m:1s:5ms", "Tiempo:0H:0m:0s:15ms" }, historial.Take(2).Select(h => h.Tiempo));
            var h0 = historial[0];
            // The counts come back as the strings that were sent, and UltimoDiario stores the same
            // journal number that the insert reported.
            Assert.Equal(("1", "MG2_A_SALFLDG", "6", "6", "4", "OK", ultimo), (h0.Valida, h0.Tabla, h0.CantidadOrigen, h0.CantidadDestino, h0.CantidadMigrada, h0.Mensaje, h0.UltimoDiario));
            // Fecha is compared with the local clock, so it must be within the last ten minutes.
            Assert.True(h0.Fecha > DateTime.Now.AddMinutes(-10));
        }

        [Fact]
        public async Task NombresQueElServidorNoTieneNoLleganAUnaSentencia()
        {
            // An unknown database name yields an empty table list rather than an error.
            Assert.Empty(await Tablas("NoExiste", "MG1", "1"));
            // A name containing "].[" does not match any database, so it also yields an empty
            // list.
            Assert.Empty(await Tablas("SunSystemsData].[dbo", "MG1", "0"));
            // A table name carrying a bracket and a second statement returns a single ERROR result
            // with count 0.
            var r = Assert.Single(await Maestro("ACNT]; DELETE FROM [SunSystemsData].[dbo].[MG1_ACNT", "ACNT"));
            Assert.Equal(("ERROR", 0), (r.ACCION, r.Cantidad));
            // The origin table still has its 3 rows, so the DELETE in that name was never run.
            Assert.Equal("3", await Consultar("SELECT count(*) FROM SunSystemsData.dbo.MG1_ACNT"));
            // An unknown target table in the restrictions check gives a single ERROR result.
            Assert.Equal("ERROR", Assert.Single(await s.Get<List<MigrarResultado>>("Migracion/Restricciones?bddes=SunSystemsDataMigration&schdes=dbo&untdes=MG2&tbldes=NO_EXISTE&tipo=movimiento")).ACCION);
            // BulkCopia solo copia tablas de la unidad de origen de [MIGRAR].
            var otra = await s.Get<BulkCopyResult>("Migracion/BulkCopia?tabla=MG2_A_SALFLDG");
            // Valida "0" and 0 migrated rows mean nothing was copied, and the message names the
            // allowed origin unit, MG1.
            Assert.Equal(("0", 0), (otra.Valida, otra.CantidadMigrada));
            Assert.Contains("MG1", otra.Mensaje);
        }
    }
}

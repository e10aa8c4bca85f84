/*
 * Copies the tables of one business unit between catalogs on the same SQL Server and works out
 * which tables take part. It switches the target table's constraints off and back on around a
 * copy, and keeps a history of runs in the migracion catalog. Every copy goes through Copiar,
 * which inserts only the source rows the target lacks, over the columns both tables share. The
 * constraints that Restricciones switches off are switched back on by BulkCopia after its copy.
 * Only SqlException and ArgumentException are turned into results; other exceptions propagate.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using JalnoVo.Shared;
using JalnoVo.Shared.Migracion;
using Dapper;

namespace JalnoVo.Server.Controllers
{
    /// <summary>
    /// Migración de las tablas de una unidad de negocio entre catálogos del mismo servidor (maestros, luego
    /// movimientos) y su historial en Migracion.Data. Los nombres de catálogo y de tabla que llegan en la
    /// petición solo van a una sentencia (entre corchetes) después de hallarlos en las listas del servidor
    /// (sys.databases, INFORMATION_SCHEMA.TABLES); los valores van como parámetros.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class MigracionController : ControllerBase
    {
        public string servidor, cluster, basedatos, usuario, contrasena, _conexion;
        private Inifile configuracion = new Inifile("config.ini", ";");
        public MigracionController()
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "migracion");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");

            // TablasMigracion and HistorialMigracion are queried without a catalog prefix, so they
            // are read from this [BD] migracion catalog. Other catalogs are reached with
            // three-part names over the same connection.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
        }

        [HttpGet("GetBasesDatos")]
        public async Task<List<BaseDeDatosTabla>> GetBasesDatos()
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                db.Open();
                var result = await db.QueryAsync<BaseDeDatosTabla>("SELECT name FROM sys.databases ORDER BY name");
                return result.ToList();
            }
        }

        /// <summary>
        /// Tablas UNIT_... de BD.SCHEMA; con ESTADO "1" solo las de la lista de Migracion.Data, con su
        /// categoría y en su orden.
        /// </summary>
        [HttpGet("GetTablasBasesDatos")]
        public async Task<List<BaseDeDatosTabla>> GetTablasBasesDatos(string SCHEMA, string BD, string UNIT, string ESTADO)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                db.Open();
                // The catalog is checked first because its name is spliced into the FROM clause,
                // and an unknown one gives an empty list, not an error.
                if (!await ExisteBase(db, BD)) return new List<BaseDeDatosTabla>();
                // The '!' escape makes the underscore literal: with UNIT "AB", "AB_X" matches but
                // "ABX_Y" and "ABC_X" do not. Because '%' also matches nothing, the bare "AB_"
                // matches too.
                string query = "SELECT TABLE_NAME AS name FROM " + Corchete(BD) + ".INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @esquema AND TABLE_TYPE = 'BASE TABLE' AND TABLE_NAME LIKE concat(@unidad, '!_%') ESCAPE '!' ORDER BY TABLE_NAME";
                var tablas = await db.QueryAsync<BaseDeDatosTabla>(query, new { esquema = SCHEMA, unidad = UNIT });
                // Any ESTADO other than the exact string "1", null included, returns all matched
                // tables in name order, without a category.
                if (ESTADO != "1") return tablas.ToList();
                var lista = await db.QueryAsync<BaseDeDatosTabla>("SELECT tabla AS name, categoria, orden FROM TablasMigracion");
                // This is an inner join on UNIT + "_" + list name. Tables not in TablasMigracion
                // are dropped, list entries with no table are ignored, and the result follows
                // orden rather than name.
                return (from t in tablas
                        join m in lista on t.name equals UNIT + "_" + m.name
                        orderby m.orden
                        select new BaseDeDatosTabla { name = t.name, categoria = m.categoria, orden = m.orden }).ToList();
            }
        }

        /// <summary>Copia a untdes_tbldes las filas de untorg_tblorg que el destino no tiene.</summary>
        [HttpGet("GenerarMigracion")]
        public async Task<List<MigrarResultado>> GenerarMigracion(string bdorg, string schorg, string bddes, string schdes, string untorg, string untdes, string tblorg, string tbldes)
        {
            // Both names are built as unit_table. When the method returns, it gives one item:
            // MIGRADO with the inserted row count, or ERROR with the message.
            var resultado = new MigrarResultado { TablaOrigen = untorg + "_" + tblorg, TablaDestino = untdes + "_" + tbldes };
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                // Open is outside the try, so a failure to connect propagates instead of becoming
                // an ERROR item.
                db.Open();
                try
                {
                    resultado.Cantidad = await Copiar(db, bdorg, schorg, resultado.TablaOrigen, bddes, schdes, resultado.TablaDestino);
                    resultado.ACCION = "MIGRADO";
                    resultado.Mensaje = "OK";
                }
                catch (Exception ex) when (ex is SqlException || ex is ArgumentException)
                {
                    resultado.ACCION = "ERROR";
                    resultado.Mensaje = ex.Message;
                }
            }
            return new List<MigrarResultado> { resultado };
        }

        /// <summary>
        /// Desactiva las restricciones (claves foráneas y CHECK) de la tabla de movimientos de destino para la
        /// copia; BulkCopia las vuelve a activar. Lista vacía si todo fue bien.
        /// </summary>
        [HttpGet("Restricciones")]
        public async Task<List<MigrarResultado>> Restricciones(string bddes, string schdes, string untdes, string tbldes)
        {
            string destino = untdes + "_" + tbldes;
            var resultado = new List<MigrarResultado>();
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                db.Open();
                try
                {
                    if (!await ExisteTabla(db, bddes, schdes, destino)) throw new ArgumentException("La tabla " + destino + " no existe en " + bddes + "." + schdes);
                    // Disables all foreign key and CHECK constraints of the destination table, and
                    // they stay off until BulkCopia runs CHECK CONSTRAINT ALL.
                    await db.ExecuteAsync("ALTER TABLE " + Nombre(bddes, schdes, destino) + " NOCHECK CONSTRAINT ALL");
                }
                catch (Exception ex) when (ex is SqlException || ex is ArgumentException)
                {
                    resultado.Add(new MigrarResultado { ACCION = "ERROR", TablaDestino = destino, Mensaje = ex.Message });
                }
            }
            return resultado;
        }

        /// <summary>
        /// Copia la tabla de movimientos tabla (con el prefijo de la unidad de origen) a la de la unidad de
        /// destino; catálogos, esquema y unidades salen de [MIGRAR].
        /// </summary>
        [HttpGet("BulkCopia")]
        public async Task<BulkCopyResult> BulkCopia(string tabla)
        {
            string bdorigen = configuracion.mostrar("MIGRAR", "bdorigen");
            string bddestino = configuracion.mostrar("MIGRAR", "bddestino");
            string esquema = configuracion.mostrar("MIGRAR", "esquema");
            string unidadorigen = configuracion.mostrar("MIGRAR", "unidadorigen");
            // Derived before the check below. With [MIGRAR] unidadorigen "AA" and unidaddestino
            // "BB", "AA_MOV" maps to "BB_MOV", and a name without the prefix stays as it is.
            string destino = TablaDestino(tabla);
            // Valida stays "0" unless every step in the try completes.
            var resultado = new BulkCopyResult { Valida = "0", Tabla = destino };
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                db.Open();
                try
                {
                    // This check is inside the try, so a table of another unit becomes the Mensaje
                    // of the result rather than an exception. The same schema is used on both
                    // sides.
                    if (tabla == null || !tabla.StartsWith(unidadorigen + "_")) throw new ArgumentException("La tabla " + tabla + " no es de la unidad " + unidadorigen);
                    resultado.CantidadMigrada = await Copiar(db, bdorigen, esquema, tabla, bddestino, esquema, destino);
                    // Constraints are re-enabled only after Copiar returns. The two counts that
                    // follow are whole-table totals after the copy, not the copied rows.
                    await db.ExecuteAsync("ALTER TABLE " + Nombre(bddestino, esquema, destino) + " CHECK CONSTRAINT ALL");
                    resultado.CantidadOrigen = await db.ExecuteScalarAsync<int>("SELECT count(*) FROM " + Nombre(bdorigen, esquema, tabla));
                    resultado.CantidadDestino = await db.ExecuteScalarAsync<int>("SELECT count(*) FROM " + Nombre(bddestino, esquema, destino));
                    resultado.Valida = "1";
                    resultado.Mensaje = " ";
                }
                catch (Exception ex) when (ex is SqlException || ex is ArgumentException)
                {
                    resultado.Mensaje = ex.Message;
                }
            }
            return resultado;
        }

        /// <summary>
        /// Guarda una copia en el historial, con el último diario (JRNAL_NO) que tiene ahora la tabla de
        /// destino si lo tiene.
        /// </summary>
        [HttpGet("AgregarHistorial")]
        public async Task<List<MigrarResultado>> AgregarHistorial(string valida, string bddestino, string schemadestino, string tabladestino, int cantidadorigen, int cantidaddestino, int cantidadmigrada, string tiempo, string mensaje)
        {
            // The name passes through TablaDestino, so the caller may send the origin unit's table
            // and the history still records the destination one.
            string destino = TablaDestino(tabladestino);
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                db.Open();
                int ultimoDiario = 0;
                if (await ExisteTabla(db, bddestino, schemadestino, destino) && (await Columnas(db, bddestino, schemadestino, destino)).Contains("JRNAL_NO"))
                {
                    // max() over an empty table returns NULL, which becomes 0, the same value a
                    // missing table or a table without JRNAL_NO leaves.
                    ultimoDiario = await db.ExecuteScalarAsync<int?>("SELECT max(JRNAL_NO) FROM " + Nombre(bddestino, schemadestino, destino)) ?? 0;
                }
                // Fecha comes from the server's getdate(), and the three counts are sent as text.
                string query = "INSERT INTO HistorialMigracion (Fecha, Valida, Tabla, CantidadOrigen, CantidadDestino, CantidadMigrada, Tiempo, Mensaje, UltimoDiario) VALUES (getdate(), @valida, @tabla, @cantidadorigen, @cantidaddestino, @cantidadmigrada, @tiempo, @mensaje, @ultimoDiario)";
                var parameters = new
                {
                    valida = valida,
                    tabla = destino,
                    cantidadorigen = cantidadorigen.ToString(),
                    cantidaddestino = cantidaddestino.ToString(),
                    cantidadmigrada = cantidadmigrada.ToString(),
                    tiempo = tiempo,
                    mensaje = mensaje,
                    ultimoDiario = ultimoDiario
                };
                await db.ExecuteAsync(query, parameters);
                // Cantidad carries the recorded last journal number here, not a row count.
                return new List<MigrarResultado> { new MigrarResultado { ACCION = "HISTORIAL", TablaDestino = destino, Cantidad = ultimoDiario, Mensaje = "OK" } };
            }
        }

        [HttpGet("MostrarHistorial")]
        public async Task<List<HistrialMigracion>> MostrarHistorial()
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                db.Open();
                // Runs are listed newest first, and Id breaks ties between runs with the same
                // Fecha.
                string query = "SELECT Id, Fecha, Valida, Tabla, CantidadOrigen, CantidadDestino, CantidadMigrada, Tiempo, Mensaje, UltimoDiario FROM HistorialMigracion ORDER BY Fecha DESC, Id DESC";
                var result = await db.QueryAsync<HistrialMigracion>(query);
                return result.ToList();
            }
        }

        /// <summary>Filas de origen que el destino no tenía y que se copiaron, por las columnas de ambos.</summary>
        private async Task<int> Copiar(IDbConnection db, string bdorg, string schorg, string origen, string bddes, string schdes, string destino)
        {
            // Both tables are checked before Columnas, which reads the named catalog without
            // checking that it exists. A missing table raises an ArgumentException, which the
            // callers turn into a result.
            if (!await ExisteTabla(db, bdorg, schorg, origen)) throw new ArgumentException("La tabla " + origen + " no existe en " + bdorg + "." + schorg);
            if (!await ExisteTabla(db, bddes, schdes, destino)) throw new ArgumentException("La tabla " + destino + " no existe en " + bddes + "." + schdes);
            var columnasOrigen = await Columnas(db, bdorg, schorg, origen);
            // Keeps the destination columns, in ordinal order, that the source also has: source
            // A,B,C and destination A,C,D give "[A], [C]". With no shared columns the list is
            // empty and the statement fails with a SqlException.
            string columnas = string.Join(", ", (await Columnas(db, bddes, schdes, destino)).Where(c => columnasOrigen.Contains(c)).Select(Corchete));
            string query = "INSERT INTO " + Nombre(bddes, schdes, destino) + " (" + columnas + ") SELECT " + columnas + " FROM " + Nombre(bdorg, schorg, origen)
                + " EXCEPT SELECT " + columnas + " FROM " + Nombre(bddes, schdes, destino);
            // EXCEPT keeps only the source rows absent from the destination over these columns,
            // treating NULLs as equal. It also removes duplicates within the source, so identical
            // source rows are inserted once. commandTimeout 0 removes the time limit, and the
            // result is the inserted row count.
            return await db.ExecuteAsync(query, commandTimeout: 0);
        }

        private async Task<bool> ExisteBase(IDbConnection db, string bd)
        {
            return await db.ExecuteScalarAsync<int>("SELECT count(*) FROM sys.databases WHERE name = @bd", new { bd = bd }) > 0;
        }

        private async Task<bool> ExisteTabla(IDbConnection db, string bd, string esquema, string tabla)
        {
            // The catalog must exist before its name goes into the three-part INFORMATION_SCHEMA
            // reference; otherwise the query would throw instead of giving false.
            if (!await ExisteBase(db, bd)) return false;
            // Only base tables count, so a view with this name gives false.
            string query = "SELECT count(*) FROM " + Corchete(bd) + ".INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @esquema AND TABLE_NAME = @tabla AND TABLE_TYPE = 'BASE TABLE'";
            return await db.ExecuteScalarAsync<int>(query, new { esquema = esquema, tabla = tabla }) > 0;
        }

        private async Task<List<string>> Columnas(IDbConnection db, string bd, string esquema, string tabla)
        {
            // A missing table gives an empty list.
            string query = "SELECT COLUMN_NAME FROM " + Corchete(bd) + ".INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = @esquema AND TABLE_NAME = @tabla ORDER BY ORDINAL_POSITION";
            var result = await db.QueryAsync<string>(query, new { esquema = esquema, tabla = tabla });
            return result.ToList();
        }

        /// <summary>La tabla de la unidad de destino de [MIGRAR] para una de la unidad de origen.</summary>
        private string TablaDestino(string tabla)
        {
            string unidadorigen = configuracion.mostrar("MIGRAR", "unidadorigen");
            string unidaddestino = configuracion.mostrar("MIGRAR", "unidaddestino");
            return tabla != null && tabla.StartsWith(unidadorigen + "_") ? unidaddestino + tabla.Substring(unidadorigen.Length) : tabla;
        }

        private static string Corchete(string nombre)
        {
            // Doubles each ']' so the name stays one bracketed identifier: "a]b" becomes "[a]]b]".
            return "[" + nombre.Replace("]", "]]") + "]";
        }

        private static string Nombre(string bd, string esquema, string tabla)
        {
            return Corchete(bd) + "." + Corchete(esquema) + "." + Corchete(tabla);
        }
    }
}

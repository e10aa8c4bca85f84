// Stand-in de SQL Server, parte de datos: los catálogos son bases SQLite (Microsoft.Data.Sqlite), una por
// catálogo, en la carpeta de datos (fuera de git). Se crean desde database/*.sql y stubs/sunsystems/*.sql
// (lotes separados por GO; "USE [Catalogo]" elige el catálogo) cuando faltan. Los CREATE PROCEDURE se
// guardan y se ejecutan para "exec nombre @a,@b" con los valores ligados por posición a los nombres declarados.
//
// Reescrituras de T-SQL a SQLite (solo las que este proyecto envía):
//   Catalogo.dbo.Tabla / [Catalogo].[dbo].[Tabla] -> [Catalogo].Tabla (o main.Tabla para el catálogo del login);
//   dbo.Tabla -> Tabla
//   SELECT TOP(n) ...                   -> SELECT ... LIMIT n            (EF Core)
//   SET NOCOUNT ON; SET IMPLICIT_TRANSACTIONS OFF;   -> se omiten    (EF Core)
//   UPDATE ... OUTPUT 1 WHERE ...                    -> ... WHERE ... RETURNING 1  (EF Core)
//   isnull( -> ifnull(      getdate() -> datetime('now','localtime')
//   @param + '...'  -> @param || '...'  (el "like @tipo + '-%'" de ProveedorController)
//   STRING_AGG(x, s) WITHIN GROUP (ORDER BY o)  -> string_agg(x, s ORDER BY o)   (argumentos sin paréntesis)
//   Funciones de T-SQL que SQLite no tiene, registradas en cada conexión: replicate(s, n), left(s, n), right(s, n).
//   sys.databases                       -> (SELECT name FROM pragma_database_list): los catálogos adjuntos y el
//                                          del login ("main" lleva su nombre; sin catálogo, master)
//   [Cat].INFORMATION_SCHEMA.TABLES / INFORMATION_SCHEMA.TABLES (del catálogo del login)
//                                       -> (SELECT TABLE_CATALOG, 'dbo' TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE
//                                          FROM [Cat].sqlite_master)
//   [Cat].INFORMATION_SCHEMA.COLUMNS    -> (SELECT TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME,
//                                          ORDINAL_POSITION FROM [Cat].sqlite_master, pragma_table_info)
//   ALTER TABLE t NOCHECK|CHECK CONSTRAINT ALL -> se omite: SQLite no apaga restricciones por tabla, y las
//                                          tablas del ERP de stubs/sunsystems no tienen claves foráneas ni CHECK
//   En scripts: int IDENTITY(1,1) -> INTEGER; (max) se quita;
//   los lotes con CREATE DATABASE se omiten.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace JalnoVo.Stubs
{
    public class Procedimiento
    {
        public string Nombre;
        public List<string> Parametros = new List<string>();
        public string Cuerpo;
    }

    public class SqlServerCatalogos
    {
        private readonly Dictionary<string, string> archivos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, Procedimiento>> procedimientos = new Dictionary<string, Dictionary<string, Procedimiento>>(StringComparer.OrdinalIgnoreCase);

        public SqlServerCatalogos(string raiz, string carpetaDatos)
        {
            Directory.CreateDirectory(carpetaDatos);
            var scripts = new List<string>();
            foreach (var carpeta in new[] { Path.Combine(raiz, "database"), Path.Combine(raiz, "stubs", "sunsystems") })
            {
                if (Directory.Exists(carpeta)) scripts.AddRange(Directory.GetFiles(carpeta, "*.sql").OrderBy(a => a, StringComparer.Ordinal));
            }
            // Los catálogos que ya existen en disco no se vuelven a llenar.
            var lotesPorCatalogo = new List<KeyValuePair<string, string>>();
            foreach (var script in scripts)
            {
                string catalogo = null;
                foreach (var lote in Regex.Split(File.ReadAllText(script), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    var uso = Regex.Match(lote, @"^\s*USE\s+\[?([^\]\s;]+)\]?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    if (uso.Success)
                    {
                        catalogo = uso.Groups[1].Value;
                        if (!archivos.ContainsKey(catalogo)) archivos[catalogo] = Path.Combine(carpetaDatos, catalogo + ".db");
                        continue;
                    }
                    if (catalogo == null || string.IsNullOrWhiteSpace(lote) || Regex.IsMatch(lote, @"CREATE\s+DATABASE", RegexOptions.IgnoreCase)) continue;
                    lotesPorCatalogo.Add(new KeyValuePair<string, string>(catalogo, lote));
                }
            }
            var nuevos = new HashSet<string>(archivos.Where(a => !File.Exists(a.Value)).Select(a => a.Key), StringComparer.OrdinalIgnoreCase);
            try
            {
                Crear(lotesPorCatalogo, nuevos);
            }
            catch
            {
                // Un catálogo a medio crear se borra, para crearlo de nuevo en el próximo inicio.
                SqliteConnection.ClearAllPools();
                foreach (var catalogo in nuevos) File.Delete(archivos[catalogo]);
                throw;
            }
        }

        private void Crear(List<KeyValuePair<string, string>> lotesPorCatalogo, HashSet<string> nuevos)
        {
            foreach (var par in lotesPorCatalogo)
            {
                var proc = LeerProcedimiento(par.Value);
                if (proc != null)
                {
                    if (!procedimientos.ContainsKey(par.Key)) procedimientos[par.Key] = new Dictionary<string, Procedimiento>(StringComparer.OrdinalIgnoreCase);
                    procedimientos[par.Key][proc.Nombre] = proc;
                }
                else if (nuevos.Contains(par.Key))
                {
                    using (var conexion = Abrir(par.Key))
                    using (var comando = conexion.CreateCommand())
                    {
                        comando.CommandText = ReescribirScript(Reescribir(par.Value, par.Key));
                        comando.ExecuteNonQuery();
                    }
                }
            }
            foreach (var catalogo in nuevos)
            {
                using (Abrir(catalogo)) { }
            }
        }

        public bool Existe(string catalogo) => archivos.ContainsKey(catalogo);

        /// <summary>Abre el catálogo como main y adjunta los demás con su nombre.</summary>
        public SqliteConnection Abrir(string catalogo)
        {
            var archivo = catalogo != null && archivos.ContainsKey(catalogo) ? archivos[catalogo] : ":memory:";
            var conexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = archivo, Pooling = false, DefaultTimeout = 30 }.ToString());
            conexion.Open();
            conexion.CreateFunction("replicate", (string s, long? n) => s == null || n == null ? null : string.Concat(Enumerable.Repeat(s, (int)Math.Max(0, n.Value))));
            conexion.CreateFunction("left", (string s, long? n) => s == null || n == null ? null : s.Substring(0, (int)Math.Min(s.Length, Math.Max(0, n.Value))));
            conexion.CreateFunction("right", (string s, long? n) => s == null || n == null ? null : s.Substring(s.Length - (int)Math.Min(s.Length, Math.Max(0, n.Value))));
            using (var comando = conexion.CreateCommand())
            {
                var sql = new StringBuilder("PRAGMA journal_mode=WAL;");
                foreach (var otro in archivos.Where(a => !string.Equals(a.Key, catalogo, StringComparison.OrdinalIgnoreCase)))
                {
                    sql.Append("ATTACH DATABASE '").Append(otro.Value.Replace("'", "''")).Append("' AS [").Append(otro.Key).Append("];");
                }
                comando.CommandText = sql.ToString();
                comando.ExecuteNonQuery();
            }
            return conexion;
        }

        public Procedimiento BuscarProcedimiento(string catalogo, string nombre)
        {
            Dictionary<string, Procedimiento> lista;
            Procedimiento proc;
            if (catalogo != null && procedimientos.TryGetValue(catalogo, out lista) && lista.TryGetValue(nombre, out proc)) return proc;
            return null;
        }

        private static Procedimiento LeerProcedimiento(string lote)
        {
            lote = Regex.Replace(lote, @"^\s*--.*$", "", RegexOptions.Multiline);
            var m = Regex.Match(lote, @"^\s*CREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?)\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) return null;
            var proc = new Procedimiento { Nombre = m.Groups[1].Value };
            foreach (Match p in Regex.Matches(m.Groups[2].Value, @"@\w+"))
            {
                proc.Parametros.Add(p.Value);
            }
            var cuerpo = m.Groups[3].Value.Trim();
            var bloque = Regex.Match(cuerpo, @"^BEGIN\b(.*)\bEND\s*;?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            proc.Cuerpo = bloque.Success ? bloque.Groups[1].Value : cuerpo;
            return proc;
        }

        private static string ReescribirScript(string sql)
        {
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", RegexOptions.IgnoreCase);
            return sql;
        }

        /// <summary>Divide en sentencias por ';' fuera de cadenas y corchetes.</summary>
        public static List<string> Sentencias(string sql)
        {
            var lista = new List<string>();
            var actual = new StringBuilder();
            char cierre = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (cierre != '\0')
                {
                    if (c == cierre) cierre = '\0';
                }
                else if (c == '\'') cierre = '\'';
                else if (c == '[') cierre = ']';
                else if (c == '"') cierre = '"';
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    actual.Append('\n');
                    continue;
                }
                else if (c == ';')
                {
                    if (actual.ToString().Trim().Length > 0) lista.Add(actual.ToString().Trim());
                    actual.Clear();
                    continue;
                }
                actual.Append(c);
            }
            if (actual.ToString().Trim().Length > 0) lista.Add(actual.ToString().Trim());
            return lista;
        }

        /// <summary>Reescribe una sentencia (o un lote) de T-SQL a SQLite.</summary>
        public static string Reescribir(string sql, string catalogoActual)
        {
            sql = Regex.Replace(sql, @"\bsys\s*\.\s*databases\b", m =>
                "(SELECT CASE name WHEN 'main' THEN '" + catalogoActual.Replace("'", "''") + "' ELSE name END AS name FROM pragma_database_list WHERE name <> 'temp')",
                RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?:(\[[^\]]+\]|\b\w+)\s*\.\s*)?\bINFORMATION_SCHEMA\s*\.\s*(TABLES|COLUMNS)\b", m =>
            {
                var catalogo = m.Groups[1].Success ? m.Groups[1].Value.Trim('[', ']') : catalogoActual;
                var esquema = string.Equals(catalogo, catalogoActual, StringComparison.OrdinalIgnoreCase) ? "main" : catalogo;
                var texto = "'" + catalogo.Replace("'", "''") + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, ";
                var maestra = "[" + esquema + "].sqlite_master";
                return string.Equals(m.Groups[2].Value, "TABLES", StringComparison.OrdinalIgnoreCase)
                    ? "(SELECT " + texto + "name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM " + maestra
                        + " WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!')"
                    : "(SELECT " + texto + "m.name AS TABLE_NAME, c.name AS COLUMN_NAME, c.cid + 1 AS ORDINAL_POSITION FROM " + maestra
                        + " AS m, pragma_table_info(m.name, '" + esquema.Replace("'", "''") + "') AS c WHERE m.type IN ('table', 'view'))";
            }, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(\[[^\]]+\]|\b\w+)\s*\.\s*(?:\[dbo\]|\bdbo)\s*\.", m =>
            {
                var catalogo = m.Groups[1].Value.Trim('[', ']');
                return string.Equals(catalogo, catalogoActual, StringComparison.OrdinalIgnoreCase) ? "main." : "[" + catalogo + "].";
            }, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<![\w\].])(?:\[dbo\]|dbo)\s*\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(@\w+)\s*\+\s*'", "$1 || '");
            sql = Regex.Replace(sql, @"\bSTRING_AGG\s*\(([^()]*)\)\s*WITHIN\s+GROUP\s*\(\s*(ORDER\s+BY\s+[^()]*?)\s*\)", "string_agg($1 $2)", RegexOptions.IgnoreCase);
            return sql;
        }

        /// <summary>Reescrituras propias de una sola sentencia (TOP, OUTPUT 1, SET); null si se omite.</summary>
        public static string ReescribirSentencia(string sentencia)
        {
            if (Regex.IsMatch(sentencia, @"^SET\s+(NOCOUNT|IMPLICIT_TRANSACTIONS)\b", RegexOptions.IgnoreCase)) return null;
            if (Regex.IsMatch(sentencia, @"^ALTER\s+TABLE\s+.+\s(NO)?CHECK\s+CONSTRAINT\s+ALL$", RegexOptions.IgnoreCase | RegexOptions.Singleline)) return null;
            var top = Regex.Match(sentencia, @"^SELECT\s+TOP\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
            if (top.Success) sentencia = "SELECT" + sentencia.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            var salida = Regex.Match(sentencia, @"\sOUTPUT\s+1\s", RegexOptions.IgnoreCase);
            if (salida.Success) sentencia = sentencia.Remove(salida.Index, salida.Length).Insert(salida.Index, " ") + " RETURNING 1";
            return sentencia;
        }
    }
}

// Stand-in de SQL Server: escucha TDS 7.4 en 127.0.0.1 (sin cifrado; las cadenas de conexión dicen
// Encrypt=False) y pasa el SQL a SQLite a través de SqlServerCatalogos. Responde lotes SQL y RPC
// sp_executesql con parámetros (lo que envían Dapper y EF Core), y convierte los errores de
// SQLite en errores de SQL Server (SqlException en el cliente). El catálogo del login es el de trabajo; uno
// desconocido hace fallar el login. Ejecuta también sp_CCue_CuentasWebService, que en el servidor real hace
// una llamada HTTP con automatización OLE: aquí la hace él mismo (POST del payload a @Url con el SOAPAction).
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace JalnoVo.Stubs
{
    public sealed class SqlServerStandIn : IDisposable
    {
        private readonly SqlServerCatalogos catalogos;
        private readonly TcpListener escucha;
        private readonly string usuario, contrasena;
        private readonly CancellationTokenSource cancelar = new CancellationTokenSource();

        public SqlServerStandIn(string raiz, string carpetaDatos, int puerto, string usuario, string contrasena)
        {
            catalogos = new SqlServerCatalogos(raiz, carpetaDatos);
            escucha = new TcpListener(IPAddress.Loopback, puerto);
            this.usuario = usuario;
            this.contrasena = contrasena;
        }

        public void Start()
        {
            escucha.Start();
            Task.Run(async () =>
            {
                while (!cancelar.IsCancellationRequested)
                {
                    TcpClient cliente;
                    try { cliente = await escucha.AcceptTcpClientAsync(cancelar.Token); }
                    catch { break; }
                    _ = Task.Run(() => new Sesion(this, cliente).Atender());
                }
            });
        }

        public void Dispose()
        {
            cancelar.Cancel();
            escucha.Stop();
        }

        private sealed class Resultado
        {
            public List<string> Nombres = new List<string>();
            public List<object[]> Filas = new List<object[]>();
            public List<string> Tipos = new List<string>();
        }

        private sealed class Sesion
        {
            private readonly SqlServerStandIn servidor;
            private readonly TcpClient cliente;
            private readonly NetworkStream red;
            private int tamanoPaquete = 4096;
            private string catalogo;
            private SqliteConnection conexion;

            public Sesion(SqlServerStandIn servidor, TcpClient cliente)
            {
                this.servidor = servidor;
                this.cliente = cliente;
                red = cliente.GetStream();
            }

            public void Atender()
            {
                try
                {
                    byte tipo;
                    byte[] mensaje;
                    while ((mensaje = LeerMensaje(out tipo)) != null)
                    {
                        switch (tipo)
                        {
                            case 0x12: Enviar(RespuestaPrelogin()); break;
                            case 0x10: if (!Login(mensaje)) return; break;
                            case 0x01: Ejecutar(() => Lote(mensaje)); break;
                            case 0x03: Ejecutar(() => Rpc(mensaje)); break;
                            // Any other packet type ends the session, including an attention
                            // packet (type 6) that a client sends to cancel a running request. SQL
                            // Server instead stops the request and answers with a DONE token
                            // carrying the attention flag, so a client-side cancel or command
                            // timeout closes this connection instead.
                            default: return;
                        }
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                finally
                {
                    conexion?.Dispose();
                    cliente.Dispose();
                }
            }

            private byte[] LeerMensaje(out byte tipo)
            {
                tipo = 0;
                var datos = new MemoryStream();
                var cabecera = new byte[8];
                while (true)
                {
                    if (!LeerExacto(cabecera, 8)) return null;
                    tipo = cabecera[0];
                    int largo = (cabecera[2] << 8) | cabecera[3];
                    var cuerpo = new byte[largo - 8];
                    if (!LeerExacto(cuerpo, cuerpo.Length)) return null;
                    datos.Write(cuerpo, 0, cuerpo.Length);
                    if ((cabecera[1] & 0x01) != 0) return datos.ToArray();
                }
            }

            private bool LeerExacto(byte[] b, int n)
            {
                int leidos = 0;
                while (leidos < n)
                {
                    int r = red.Read(b, leidos, n - leidos);
                    if (r == 0) return false;
                    leidos += r;
                }
                return true;
            }

            private void Enviar(Tds t)
            {
                var datos = t.ToArray();
                int maximo = tamanoPaquete - 8, posicion = 0;
                byte id = 1;
                do
                {
                    int n = Math.Min(maximo, datos.Length - posicion);
                    var paquete = new byte[n + 8];
                    paquete[0] = 0x04;
                    paquete[1] = (byte)(posicion + n >= datos.Length ? 0x01 : 0x00);
                    paquete[2] = (byte)((n + 8) >> 8);
                    paquete[3] = (byte)(n + 8);
                    // The SPID bytes (4 and 5) of each packet header stay 0 here, where SQL Server
                    // puts the session's ID.
                    paquete[6] = id++;
                    Buffer.BlockCopy(datos, posicion, paquete, 8, n);
                    red.Write(paquete, 0, paquete.Length);
                    posicion += n;
                } while (posicion < datos.Length);
            }

            private static Tds RespuestaPrelogin()
            {
                // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS, fin.
                var opciones = new[] { new byte[] { 16, 0, 0x0F, 0xA0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
                var t = new Tds();
                int desplazamiento = opciones.Length * 5 + 1;
                for (int i = 0; i < opciones.Length; i++)
                {
                    t.B((byte)i); t.U16BE(desplazamiento); t.U16BE(opciones[i].Length);
                    desplazamiento += opciones[i].Length;
                }
                t.B(0xFF);
                foreach (var o in opciones) t.Bytes(o);
                return t;
            }

            private bool Login(byte[] m)
            {
                tamanoPaquete = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(m, 8)));
                Func<int, string> texto = p => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, p), BitConverter.ToUInt16(m, p + 2) * 2);
                string nombre = texto(40), bd = texto(68);
                var clave = new byte[BitConverter.ToUInt16(m, 46) * 2];
                Buffer.BlockCopy(m, BitConverter.ToUInt16(m, 44), clave, 0, clave.Length);
                for (int i = 0; i < clave.Length; i++)
                {
                    int b = clave[i] ^ 0xA5;
                    clave[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
                }
                var t = new Tds();
                if (!string.Equals(nombre, servidor.usuario, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(clave) != servidor.contrasena)
                {
                    t.Error(18456, 14, "Login failed for user '" + nombre + "'.");
                    t.Done(0xFD, 0x02, 0);
                    Enviar(t);
                    return false;
                }
                if (bd.Length > 0 && !servidor.catalogos.Existe(bd))
                {
                    t.Error(4060, 11, "Cannot open database \"" + bd + "\" requested by the login. The login failed.");
                    t.Done(0xFD, 0x02, 0);
                    Enviar(t);
                    return false;
                }
                // With no database in the login, the session reports master but runs on an
                // in-memory SQLite database with every catalog attached. This differs from SQL
                // Server, where master is a real database with its own system tables. Anything
                // created there is lost when the session's connection is disposed.
                catalogo = bd.Length > 0 ? bd : "master";
                conexion = servidor.catalogos.Abrir(bd.Length > 0 ? bd : null);
                t.EnvChange(1, catalogo, "master");
                t.EnvChangeBytes(7, Tds.Intercalacion, new byte[0]);
                t.EnvChange(4, tamanoPaquete.ToString(CultureInfo.InvariantCulture), "4096");
                var ack = new Tds();
                ack.B(1); ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); ack.BVarchar("Microsoft SQL Server"); ack.Bytes(new byte[] { 16, 0, 0x0F, 0xA0 });
                t.B(0xAD); t.U16(ack.Largo); t.Bytes(ack.ToArray());
                t.B(0xAE); t.B(0xFF);
                t.Done(0xFD, 0, 0);
                Enviar(t);
                return true;
            }

            private void Ejecutar(Func<Tds> accion)
            {
                Tds t;
                try { t = accion(); }
                catch (Exception ex) when (ex is SqliteException || ex is InvalidOperationException || ex is FormatException || ex is HttpRequestException)
                {
                    // Every caught failure becomes error 50000, severity 16, with the SQLite or
                    // .NET message as its text. SQL Server reports each condition under its own
                    // number (for example 2627 for a duplicate key), so client code that checks
                    // SqlException.Number sees only 50000 here.
                    t = new Tds();
                    t.Error(50000, 16, ex.Message);
                    t.Done(0xFD, 0x02, 0);
                }
                Enviar(t);
            }

            private static int SaltarEncabezados(byte[] m) => BitConverter.ToInt32(m, 0);

            private Tds Lote(byte[] m)
            {
                int inicio = SaltarEncabezados(m);
                var sql = Encoding.Unicode.GetString(m, inicio, m.Length - inicio);
                var t = new Tds();
                EjecutarSql(t, sql, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), false);
                t.Done(0xFD, 0, 0);
                return t;
            }

            /// <summary>
            /// Every RPC request is read as sp_executesql called by procedure ID. The six bytes
            /// after the headers are skipped, the first parameter is run as the SQL text, and the
            /// second, the declaration, is ignored. SQL Server also accepts RPC calls that name any
            /// stored procedure, which this stub would misread.
            /// </summary>
            private Tds Rpc(byte[] m)
            {
                // sp_executesql (ProcID 10): la sentencia, la declaración de los parámetros y sus valores.
                var l = new Lector(m, SaltarEncabezados(m) + 6);
                var parametros = new List<KeyValuePair<string, object>>();
                while (l.Quedan > 0)
                {
                    string nombre = l.Texto(l.B());
                    l.B();
                    parametros.Add(new KeyValuePair<string, object>(nombre, l.Valor()));
                }
                var valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var p in parametros.Skip(2)) valores[p.Key] = p.Value;
                var t = new Tds();
                EjecutarSql(t, Convert.ToString(parametros[0].Value), valores, true);
                // The return status token always carries 0, whatever the statements did, while SQL
                // Server returns the procedure's actual return value.
                t.B(0x79); t.I32(0);
                t.Done(0xFE, 0, 0);
                return t;
            }

            private void EjecutarSql(Tds t, string sql, Dictionary<string, object> valores, bool enProc)
            {
                byte token = enProc ? (byte)0xFF : (byte)0xFD;
                foreach (var original in SqlServerCatalogos.Sentencias(SqlServerCatalogos.Reescribir(sql, catalogo)))
                {
                    var sentencia = SqlServerCatalogos.ReescribirSentencia(original);
                    if (sentencia == null) continue;
                    var llamada = Regex.Match(sentencia, @"^(?:EXEC(?:UTE)?\s+)?(?:\[?dbo\]?\.)?\[?(\w+)\]?(?:\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    var proc = llamada.Success ? servidor.catalogos.BuscarProcedimiento(catalogo, llamada.Groups[1].Value) : null;
                    if (llamada.Success && string.Equals(llamada.Groups[1].Value, "sp_CCue_CuentasWebService", StringComparison.OrdinalIgnoreCase))
                    {
                        var args = Argumentos(llamada.Groups[2].Value, valores);
                        EscribirResultado(t, LlamarServicioWeb(args), token);
                    }
                    else if (proc != null)
                    {
                        var args = Argumentos(llamada.Groups[2].Value, valores);
                        var ligados = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < proc.Parametros.Count; i++) ligados[proc.Parametros[i]] = i < args.Count ? args[i] : null;
                        EjecutarSql(t, proc.Cuerpo, ligados, true);
                    }
                    else if (llamada.Success && Regex.IsMatch(sentencia, @"^EXEC", RegexOptions.IgnoreCase))
                    {
                        throw new InvalidOperationException("Could not find stored procedure '" + llamada.Groups[1].Value + "'.");
                    }
                    else
                    {
                        EjecutarSentencia(t, sentencia, valores, token);
                    }
                }
            }

            private static List<object> Argumentos(string texto, Dictionary<string, object> valores)
            {
                // Los argumentos son parámetros del pedido: "@a,@b".
                object valor;
                return Regex.Matches(texto ?? "", @"@\w+").Cast<Match>().Select(a => valores.TryGetValue(a.Value, out valor) ? valor : null).ToList();
            }

            private void EjecutarSentencia(Tds t, string sentencia, Dictionary<string, object> valores, byte token)
            {
                using (var comando = conexion.CreateCommand())
                {
                    comando.CommandText = sentencia;
                    foreach (var nombre in Regex.Matches(Regex.Replace(sentencia, @"'(?:[^']|'')*'", "''"), @"@\w+").Cast<Match>().Select(x => x.Value).Distinct(StringComparer.Ordinal))
                    {
                        object valor;
                        comando.Parameters.AddWithValue(nombre, valores.TryGetValue(nombre, out valor) && valor != null ? valor : DBNull.Value);
                    }
                    using (var lector = comando.ExecuteReader())
                    {
                        if (lector.FieldCount == 0)
                        {
                            // Con CurCmd de INSERT (0xC3): SqlClient no cuenta las filas de un DONE de SELECT.
                            t.Done(token, 0x11, Math.Max(0, lector.RecordsAffected), 0xC3);
                            return;
                        }
                        var r = new Resultado();
                        for (int i = 0; i < lector.FieldCount; i++) r.Nombres.Add(lector.GetName(i));
                        bool primera = true;
                        while (lector.Read())
                        {
                            if (primera) { for (int i = 0; i < lector.FieldCount; i++) r.Tipos.Add(lector.GetDataTypeName(i)); primera = false; }
                            var fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            r.Filas.Add(fila);
                        }
                        if (primera) for (int i = 0; i < lector.FieldCount; i++) r.Tipos.Add(lector.GetDataTypeName(i));
                        EscribirResultado(t, r, token);
                    }
                }
            }

            private static void EscribirResultado(Tds t, Resultado r, byte token)
            {
                var columnas = new List<Columna>();
                for (int i = 0; i < r.Nombres.Count; i++) columnas.Add(Columna.Para(r.Tipos[i], r.Filas.Select(f => f[i])));
                t.B(0x81); t.U16(columnas.Count);
                for (int i = 0; i < columnas.Count; i++)
                {
                    t.I32(0); t.U16(0x0009);
                    columnas[i].EscribirTipo(t);
                    t.BVarchar(r.Nombres[i]);
                }
                foreach (var fila in r.Filas)
                {
                    t.B(0xD1);
                    for (int i = 0; i < columnas.Count; i++) columnas[i].EscribirValor(t, fila[i]);
                }
                t.Done(token, 0x11, r.Filas.Count);
            }

            private static Resultado LlamarServicioWeb(List<object> args)
            {
                var r = new Resultado();
                r.Nombres.AddRange(new[] { "Status", "Respuesta" });
                r.Tipos.AddRange(new[] { "int", "nvarchar" });
                int estado = 0;
                string respuesta;
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    var pedido = new HttpRequestMessage(HttpMethod.Post, Convert.ToString(args[0]));
                    pedido.Headers.TryAddWithoutValidation("SOAPAction", Convert.ToString(args[2]));
                    pedido.Content = new StringContent(Convert.ToString(args[3]), Encoding.UTF8, "text/xml");
                    var contestacion = http.Send(pedido);
                    var xml = XDocument.Parse(contestacion.Content.ReadAsStringAsync().Result);
                    var falla = xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "faultstring");
                    var valor = xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "response");
                    if (contestacion.IsSuccessStatusCode && falla == null && valor != null)
                    {
                        estado = 1;
                        respuesta = valor.Value;
                    }
                    else respuesta = falla != null ? falla.Value : ((int)contestacion.StatusCode).ToString(CultureInfo.InvariantCulture);
                }
                r.Filas.Add(new object[] { (long)estado, respuesta });
                return r;
            }
        }

        /// <summary>Tipo TDS de una columna de resultado, según el tipo declarado en SQLite o sus valores.</summary>
        private sealed class Columna
        {
            private string clase;
            private int escala;

            public static Columna Para(string declarado, IEnumerable<object> valores)
            {
                var d = (declarado ?? "").ToLowerInvariant();
                var c = new Columna();
                var m = Regex.Match(d, @"\(\s*\d+\s*,\s*(\d+)\s*\)");
                // INTEGER (sin tipo declarado, o la clave que reemplaza a IDENTITY) es int mientras sus valores quepan.
                if (d.Contains("bigint") || (d == "integer" && valores.Any(v => v is long && (long)v != (int)(long)v))) c.clase = "bigint";
                // Una expresión cuya primera fila es entera y otra es real (p. ej. sum de decimales) es float.
                else if (d == "integer" && valores.Any(v => v is double)) c.clase = "float";
                else if (d.Contains("int")) c.clase = "int";
                else if (d == "bit") c.clase = "bit";
                else if (d.StartsWith("decimal")) { c.clase = "decimal"; c.escala = m.Success ? int.Parse(m.Groups[1].Value) : 4; }
                else if (d == "real" || d.StartsWith("float")) c.clase = "float";
                else if (d.StartsWith("datetimeoffset")) c.clase = "datetimeoffset";
                else if (d.StartsWith("datetime")) c.clase = "datetime2";
                else c.clase = "nvarchar";
                foreach (var v in valores)
                {
                    if (v == null || v is DBNull) continue;
                    try { c.Convertir(v); }
                    catch (Exception) { c.clase = "nvarchar"; break; }
                }
                return c;
            }

            private object Convertir(object v)
            {
                var cultura = CultureInfo.InvariantCulture;
                switch (clase)
                {
                    case "bigint": return Convert.ToInt64(v is string ? decimal.Parse((string)v, cultura) : v, cultura);
                    case "int": return checked((int)Convert.ToInt64(v is string ? decimal.Parse((string)v, cultura) : v, cultura));
                    case "bit": return Convert.ToInt64(v, cultura) != 0;
                    case "decimal": return Math.Round(v is string ? decimal.Parse((string)v, NumberStyles.Float, cultura) : Convert.ToDecimal(v, cultura), escala);
                    case "float": return Convert.ToDouble(v, cultura);
                    case "datetimeoffset": return DateTimeOffset.Parse((string)v, cultura, DateTimeStyles.AssumeUniversal);
                    case "datetime2": return DateTime.Parse((string)v, cultura);
                    default: return Convert.ToString(v, cultura);
                }
            }

            public void EscribirTipo(Tds t)
            {
                switch (clase)
                {
                    case "bigint": t.B(0x26); t.B(8); break;
                    case "int": t.B(0x26); t.B(4); break;
                    case "bit": t.B(0x68); t.B(1); break;
                    // Decimal columns are always announced with precision 38, whatever precision
                    // the table declares. Only the scale follows the SQLite declaration, with 4
                    // when none is given. SQL Server reports the declared precision.
                    case "decimal": t.B(0x6A); t.B(17); t.B(38); t.B((byte)escala); break;
                    case "float": t.B(0x6D); t.B(8); break;
                    case "datetimeoffset": t.B(0x2B); t.B(7); break;
                    case "datetime2": t.B(0x2A); t.B(7); break;
                    default: t.B(0xE7); t.U16(0xFFFF); t.Bytes(Tds.Intercalacion); break;
                }
            }

            public void EscribirValor(Tds t, object v)
            {
                bool nulo = v == null || v is DBNull;
                if (clase == "nvarchar")
                {
                    if (nulo) { t.Bytes(BitConverter.GetBytes(ulong.MaxValue)); return; }
                    var datos = Encoding.Unicode.GetBytes((string)Convertir(v));
                    t.Bytes(BitConverter.GetBytes((long)datos.Length));
                    if (datos.Length > 0) { t.I32(datos.Length); t.Bytes(datos); }
                    t.I32(0);
                    return;
                }
                if (nulo) { t.B(0); return; }
                var x = Convertir(v);
                switch (clase)
                {
                    case "bigint": t.B(8); t.Bytes(BitConverter.GetBytes((long)x)); break;
                    case "int": t.B(4); t.I32((int)x); break;
                    case "bit": t.B(1); t.B((bool)x ? (byte)1 : (byte)0); break;
                    case "float": t.B(8); t.Bytes(BitConverter.GetBytes((double)x)); break;
                    case "decimal":
                        {
                            var d = (decimal)x;
                            var entero = new System.Numerics.BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, escala));
                            var bytes = new byte[16];
                            var b = entero.ToByteArray();
                            Buffer.BlockCopy(b, 0, bytes, 0, Math.Min(16, b.Length));
                            t.B(17); t.B(d < 0 ? (byte)0 : (byte)1); t.Bytes(bytes);
                            break;
                        }
                    case "datetime2": t.B(8); Tds.Hora(t, ((DateTime)x).TimeOfDay); Tds.Fecha(t, (DateTime)x); break;
                    case "datetimeoffset":
                        {
                            var o = (DateTimeOffset)x;
                            t.B(10); Tds.Hora(t, o.UtcDateTime.TimeOfDay); Tds.Fecha(t, o.UtcDateTime);
                            t.U16((ushort)(short)o.Offset.TotalMinutes);
                            break;
                        }
                }
            }
        }

        /// <summary>Lee los valores de los parámetros RPC (TYPE_INFO y valor).</summary>
        private sealed class Lector
        {
            private readonly byte[] m;
            private int p;
            public Lector(byte[] m, int p) { this.m = m; this.p = p; }
            public int Quedan => m.Length - p;
            public byte B() => m[p++];
            public int U16() { int v = BitConverter.ToUInt16(m, p); p += 2; return v; }
            public string Texto(int caracteres) { var s = Encoding.Unicode.GetString(m, p, caracteres * 2); p += caracteres * 2; return s; }
            private byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(m, p, b, 0, n); p += n; return b; }

            /// <summary>Los tipos que envían Dapper y EF Core aquí: int, bit, datetime, datetimeoffset y nvarchar.</summary>
            public object Valor()
            {
                byte tipo = B();
                switch (tipo)
                {
                    case 0x26: case 0x68: case 0x6F:
                        {
                            B();
                            int n = B();
                            if (n == 0) return null;
                            var b = Bytes(n);
                            if (tipo == 0x26) return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : BitConverter.ToInt64(b, 0);
                            if (tipo == 0x68) return (long)b[0];
                            return TextoFecha(new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddTicks(BitConverter.ToUInt32(b, 4) * TimeSpan.TicksPerSecond / 300));
                        }
                    case 0x2B:
                        {
                            int escala = B();
                            int n = B();
                            if (n == 0) return null;
                            var b = Bytes(n);
                            int largoHora = escala <= 2 ? 3 : escala <= 4 ? 4 : 5;
                            long unidades = 0;
                            for (int i = largoHora - 1; i >= 0; i--) unidades = (unidades << 8) | b[i];
                            int dias = b[largoHora] | (b[largoHora + 1] << 8) | (b[largoHora + 2] << 16);
                            var fecha = new DateTime(1, 1, 1).AddDays(dias).AddTicks(unidades * (long)Math.Pow(10, 7 - escala));
                            var desfase = TimeSpan.FromMinutes(BitConverter.ToInt16(b, largoHora + 3));
                            return new DateTimeOffset(fecha + desfase, desfase).ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture);
                        }
                    case 0xE7:
                        {
                            int maximo = U16();
                            Bytes(5);
                            if (maximo != 0xFFFF)
                            {
                                int n = U16();
                                return n == 0xFFFF ? null : Encoding.Unicode.GetString(Bytes(n));
                            }
                            ulong total = BitConverter.ToUInt64(m, p); p += 8;
                            if (total == ulong.MaxValue) return null;
                            var ms = new MemoryStream();
                            int trozo;
                            while ((trozo = BitConverter.ToInt32(m, p)) != 0) { p += 4; ms.Write(Bytes(trozo), 0, trozo); }
                            p += 4;
                            return Encoding.Unicode.GetString(ms.ToArray());
                        }
                    default:
                        // Parameters of any other type, such as decimal, float or varbinary, fail
                        // the whole request with error 50000 here, while SQL Server accepts them.
                        throw new InvalidOperationException("Parameter type 0x" + tipo.ToString("X2") + " is not supported by the stand-in.");
                }
            }

            private static string TextoFecha(DateTime f) =>
                f.ToString(f.Ticks % TimeSpan.TicksPerSecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
        }

        /// <summary>Escritor de tokens TDS (little-endian salvo donde se indica).</summary>
        private sealed class Tds
        {
            public static readonly byte[] Intercalacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
            private readonly MemoryStream s = new MemoryStream();
            public int Largo => (int)s.Length;
            public byte[] ToArray() => s.ToArray();
            public void B(byte b) => s.WriteByte(b);
            public void Bytes(byte[] b) => s.Write(b, 0, b.Length);
            public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
            public void U16BE(int v) { B((byte)(v >> 8)); B((byte)v); }
            public void I32(int v) => Bytes(BitConverter.GetBytes(v));
            public void BVarchar(string v) { B((byte)v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }
            public void UsVarchar(string v) { U16(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }

            public void Done(byte token, int estado, long filas, int comando = 0xC1)
            {
                B(token); U16(estado); U16(comando); Bytes(BitConverter.GetBytes(filas));
            }

            public void Error(int numero, byte clase, string texto)
            {
                var e = new Tds();
                e.I32(numero); e.B(1); e.B(clase); e.UsVarchar(texto); e.BVarchar("JALNOVO"); e.BVarchar(""); e.I32(1);
                B(0xAA); U16(e.Largo); Bytes(e.ToArray());
            }

            public void EnvChange(byte tipo, string nuevo, string viejo)
            {
                var e = new Tds();
                e.B(tipo); e.BVarchar(nuevo); e.BVarchar(viejo);
                B(0xE3); U16(e.Largo); Bytes(e.ToArray());
            }

            public void EnvChangeBytes(byte tipo, byte[] nuevo, byte[] viejo)
            {
                B(0xE3); U16(3 + nuevo.Length + viejo.Length); B(tipo);
                B((byte)nuevo.Length); Bytes(nuevo); B((byte)viejo.Length); Bytes(viejo);
            }

            public static void Hora(Tds t, TimeSpan hora)
            {
                long unidades = hora.Ticks;
                for (int i = 0; i < 5; i++) { t.B((byte)unidades); unidades >>= 8; }
            }

            public static void Fecha(Tds t, DateTime fecha)
            {
                int dias = (int)(fecha.Date - DateTime.MinValue).TotalDays;
                t.B((byte)dias); t.B((byte)(dias >> 8)); t.B((byte)(dias >> 16));
            }
        }
    }
}

/*
 * Serves HTTP GET endpoints under the ColgapNiif route. Each endpoint runs one SQL Server stored
 * procedure or query and returns the rows as a list. The constructor builds a connection string
 * from config.ini values, with the catalog taken from the niif key of the BD section. Each action
 * then opens its own connection with that string and binds the caller's query values, plus further
 * config.ini values read on that call, as Dapper parameters. Result columns are mapped onto the
 * shared model types by name. The actions share only the connection string and the config reader,
 * and nothing in this class makes them depend on a call order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Niif = JalnoVo.Shared.Niif;

namespace JalnoVo.Server.Controllers
{
    /// <summary>
    /// The class route drops the Controller suffix, so actions are reached as ColgapNiif/&lt;action
    /// route&gt;, for example ColgapNiif/GetPeriodos?tipo=...
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class ColgapNiifController : ControllerBase
    {
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
        /// <summary>
        /// ASP.NET Core builds a new controller for each request, so these pieces, and the
        /// connection string made from them, are read from config.ini again on every call.
        /// </summary>
        public string servidor;
        public string cluster;
        public string basedatos;
        public string usuario;
        public string contrasena;
        public string _conexion;
        /// <summary>
        /// Reader over config.ini, created with ';' as its second argument; every lookup below
        /// passes a section name and then a key.
        /// </summary>
        Inifile configuracion = new Inifile("config.ini", ";");
        public ColgapNiifController(IConfiguration configuration)
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "niif");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");
            // Joins the values into one SqlClient connection string; Failover Partner names the
            // mirror server the client may switch to when the main server is unavailable.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
            _configuration = configuration;
        }

        /// <summary>
        /// Runs unidadesNiif with the caller's pais and the origen and destino units from the NIIF
        /// section, and returns the rows as Unidad objects.
        /// </summary>
        [HttpGet]
        [Route("GetUnidadesNiif")]
        public async Task<List<Unidad>> GetUnidadesNiif(string pais)
        {
            string origen = configuracion.mostrar("NIIF", "origen");
            string destino = configuracion.mostrar("NIIF", "destino");
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                // The procedure receives its arguments by position, in the order of this string.
                // Dapper fills each @name from the anonymous object's property of the same name,
                // regardless of where that property sits in the object.
                string sql = "exec unidadesNiif @pais,@origen,@destino";
                var param = new { pais = pais, origen = origen, destino = destino};
                // Opened explicitly before the query; the using block disposes the connection when
                // the method returns or throws.
                db.Open();
                IEnumerable<Unidad>
                res = await db.QueryAsync<Unidad>(sql, param);

                
                // An empty result set yields an empty list, not null.
                return res.ToList();
            }
        }

        /// <summary>
        /// Combines the caller's dates and contabilidad with four NIIF settings (origen, destino,
        /// categoria, libro) and returns the rows of movimientosPeriodo.
        /// </summary>
        [HttpGet]
        [Route("MovimientosPeriodo")]
        public async Task<List<Niif.Movimiento>> Get(int fechainicio, int fechafinal, string contabilidad)
        {
            string unidadOrigen = configuracion.mostrar("NIIF", "origen");
            string unidadDestino = configuracion.mostrar("NIIF", "destino");
            string categoria = configuracion.mostrar("NIIF", "categoria");
            string libro = configuracion.mostrar("NIIF", "libro");
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                // Seven positional arguments; the two dates arrive as ints from the query string
                // and are passed unchanged.
                string sql = "exec movimientosPeriodo @unidadOrigen,@unidadDestino,@fechainicio,@fechafinal,@categoria,@libro,@contabilidad";
                var param = new { unidadOrigen = unidadOrigen, unidadDestino = unidadDestino, fechainicio = fechainicio, fechafinal = fechafinal, categoria = categoria, libro = libro,contabilidad=contabilidad };
                db.Open();
                IEnumerable<Niif.Movimiento>
                res = await db.QueryAsync<Niif.Movimiento>(sql, param);


                return res.ToList();
            }
        }


        /// <summary>
        /// Calls integracionNiif for a caller-chosen origin unit, date range and periodo. Here,
        /// unlike the other NIIF actions, the origin unit comes from the request, while destino,
        /// categoria and libro still come from config.ini.
        /// </summary>
        [HttpGet]
        [Route("IntegrarContabilidad")]
        public async Task<List<Insercion>> GetIntegracion(string unidadOrigen, int fechainicio, int fechafinal,int periodo)
        {
            string unidadDestino = configuracion.mostrar("NIIF", "destino");
            string categoria = configuracion.mostrar("NIIF", "categoria");
            string libro= configuracion.mostrar("NIIF", "libro");
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec integracionNiif @unidadOrigen,@unidadDestino,@fechainicio,@fechafinal,@categoria,@libro,@periodo";
                var param = new { unidadOrigen= unidadOrigen,unidadDestino= unidadDestino,fechainicio= fechainicio,fechafinal= fechafinal,categoria= categoria, libro= libro,periodo= periodo};
                db.Open();
                IEnumerable<Insercion>
                res = await db.QueryAsync<Insercion>(sql, param);


                return res.ToList();
            }
        }

        /// <summary>
        /// Calls desIntegracionNiif with only the destino unit and libro from config.ini; it sends
        /// no origin unit and no categoria.
        /// </summary>
        [HttpGet]
        [Route("DesIntegrarContabilidad")]
        public async Task<List<Insercion>> GetDesIntegracion(int fechainicio, int fechafinal, int periodo)
        {
            string unidadDestino = configuracion.mostrar("NIIF", "destino");
            string libro = configuracion.mostrar("NIIF", "libro");
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                // periodo comes before libro in this call even though the object lists libro
                // first; only this string's order decides which procedure argument each value
                // fills.
                string sql = "exec desIntegracionNiif @unidadDestino,@fechainicio,@fechafinal,@periodo,@libro";
                var param = new { unidadDestino = unidadDestino, fechainicio = fechainicio, fechafinal = fechafinal, libro = libro, periodo = periodo };
                db.Open();
                IEnumerable<Insercion>
                res = await db.QueryAsync<Insercion>(sql, param);


                return res.ToList();
            }
        }

        [HttpGet]
        [Route("MovimientosValidacion")]
        public async Task<List<Insercion>> GetValidacion(int fechainicio, int fechafinal, string tipo)
        {
            string unidadDestino = configuracion.mostrar("NIIF", "destino");
            string libro = configuracion.mostrar("NIIF", "libro");
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec movimientosValidacion @unidad,@fechainicio,@fechafinal,@libro,@tipo";
                // The property is called unidad to match @unidad even though it holds the destino
                // unit. Renaming only one side would leave @unidad undeclared, and SQL Server
                // would reject the command.
                var param = new { unidad = unidadDestino, fechainicio = fechainicio, fechafinal = fechafinal, libro = libro,tipo=tipo };
                db.Open();
                IEnumerable<Insercion>
                res = await db.QueryAsync<Insercion>(sql, param);


                return res.ToList();
            }
        }

        /// <summary>
        /// The route is GetLogNiif, not the method name, so clients must call
        /// ColgapNiif/GetLogNiif. The dimension is looked up under ANL using the caller's unidad as
        /// the key.
        /// </summary>
        [HttpGet]
        [Route("GetLogNiif")]
        public async Task<List<LogElrinix>> GetLogElrinix(string unidad, string planos)
        {
            // The key is caller-supplied, e.g. unidad=U1 reads key U1 in section ANL.
            string dim = configuracion.mostrar("ANL", unidad);

            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec logsErroresElrinix @unidad,@dimension,@planos";
                var param = new { unidad = unidad, dimension = dim, planos = planos };
                db.Open();
                IEnumerable<LogElrinix>
                res = await db.QueryAsync<LogElrinix>(sql, param);


                return res.ToList();
            }
        }

        /// <summary>
        /// Returns the rows of periodosDisponibles for the configured origen and destino units,
        /// filtered by the caller's tipo.
        /// </summary>
        [HttpGet]
        [Route("GetPeriodos")]
        public async Task<List<Niif.Periodo>> GetPeriodos(string tipo)
        {
            string unidadOrigen = configuracion.mostrar("NIIF", "origen");
            string unidadDestino = configuracion.mostrar("NIIF", "destino");
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec periodosDisponibles @unidadOrigen,@unidadDestino,@tipo";
                var param = new {unidadOrigen=unidadOrigen, unidadDestino=unidadDestino,tipo=tipo };
                db.Open();
                IEnumerable<Niif.Periodo>
                res = await db.QueryAsync<Niif.Periodo>(sql, param);


                return res.ToList();
            }
        }
        /// <summary>
        /// Reads every row of a SunSystemsData table whose name is the NIIF value for key tipo
        /// followed by _LDG_DEFN. For example, a value X gives SunSystemsData.dbo.X_LDG_DEFN. It is
        /// the only action here that runs a plain query with no parameters instead of a procedure.
        /// </summary>
        [HttpGet]
        [Route("GetPeriodoActivo")]
        public async Task<List<Niif.PeriodoActivo>> GetPeriodoActivo(string tipo)
        {
            string table = configuracion.mostrar("NIIF", tipo);
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "select * from SunSystemsData.dbo."+table+"_LDG_DEFN ";
                
                db.Open();
                IEnumerable<Niif.PeriodoActivo>
                res = await db.QueryAsync<Niif.PeriodoActivo>(sql);


                return res.ToList();
            }
        }
    }
}

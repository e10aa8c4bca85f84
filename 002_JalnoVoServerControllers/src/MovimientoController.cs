/*
 * Exposes GET endpoints under the Movimiento route, each running one sp_CMov_ stored procedure
 * against the catalog named by the elrinix key of the BD section in config.ini. Every action first
 * looks up a dimension in config.ini's ANL section, using the caller's unidad as the key. It then
 * opens its own connection and passes unidad, that dimension and any extra query values as Dapper
 * parameters. The rows come back as lists of Movimientos or LogElrinix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace JalnoVo.Server.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class MovimientoController : ControllerBase
    {
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
        public string servidor;
        public string cluster;
        public string basedatos;
        public string usuario;
        public string contrasena;
        public string _conexion;
        Inifile configuracion = new Inifile("config.ini", ";");
        public MovimientoController(IConfiguration configuration)
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "elrinix");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");
            // Same connection string layout as the other controllers; only the catalog, from
            // BD/elrinix, differs from ColgapNiif.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
            _configuration = configuration;
        }

        /// <summary>
        /// Returns all movements for unidad. The summary and detail actions reuse the Movimientos
        /// model, so any property that a procedure returns no column for keeps its default value.
        /// </summary>
        [HttpGet]
        [Route("GetTodoMovimiento")]
        public async Task<List<Movimientos>> Get(string unidad)
        {
            // The unit code itself is the ANL key; e.g. unidad=U1 reads ANL/U1 and sends that
            // value as @dimension.
            string dim = configuracion.mostrar("ANL", unidad);
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CMov_Movimientos @unidad,@dimension";
                var param = new { unidad = unidad, dimension = dim };
                db.Open();
                IEnumerable<Movimientos>
                res = await db.QueryAsync<Movimientos>(sql, param);


                return res.ToList();
            }
        }
        /// <summary>
        /// Same inputs as the full list but calls sp_CMov_MovimientosResumidos.
        /// </summary>
        [HttpGet]
        [Route("GetIdMovimientoResumido")]
        public async Task<List<Movimientos>> GetResumido(string unidad)
        {
            string dim = configuracion.mostrar("ANL", unidad);

            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CMov_MovimientosResumidos @unidad,@dimension";
                var param = new { unidad = unidad, dimension = dim };
                db.Open();
                IEnumerable<Movimientos>
                res = await db.QueryAsync<Movimientos>(sql, param);


                return res.ToList();
            }
        }
        [HttpGet]
        [Route("GetDetalleMovimiento")]
        public async Task<List<Movimientos>> GetDetalleMovimientoUnidad(string unidad, string nit, string divisa)
        {
            string dim = configuracion.mostrar("ANL", unidad);

            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CMov_MovimientosDetallados @unidad,@nit,@dimension,@divisa";
                var param = new { unidad = unidad, nit = nit, dimension = dim, divisa= divisa };
                db.Open();
                IEnumerable<Movimientos>
                res = await db.QueryAsync<Movimientos>(sql, param);

                
                return res.ToList();
            }
        }


        /// <summary>
        /// The route matches the method name. ColgapNiif has a method of the same name, but it sits
        /// on a different route and calls logsErroresElrinix on the niif catalog.
        /// </summary>
        [HttpGet]
        [Route("GetLogElrinix")]
        public async Task<List<LogElrinix>> GetLogElrinix(string unidad, string planos)
        {
            string dim = configuracion.mostrar("ANL", unidad);

            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CMov_MovimientosLogs @unidad,@dimension,@planos";
                var param = new { unidad = unidad, dimension = dim, planos = planos};
                db.Open();
                IEnumerable<LogElrinix>
                res = await db.QueryAsync<LogElrinix>(sql, param);


                return res.ToList();
            }
        }
    }


}

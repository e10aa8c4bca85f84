/*
 * Serves GET endpoints under the Plano route that return master, detail, header and footer rows
 * for a plano from the catalog named by BD/elrinix in config.ini. Most actions call an sp_CPla_
 * procedure with positional parameters. GetDetails and GetFooter first resolve a dimension from
 * config.ini's ANL section using the caller's unidad. GetSeleccionados instead runs a query that
 * relies on Dapper's list expansion. Each action opens and disposes its own connection, and calls
 * share only the connection string.
 */
using System;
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
    public class PlanoController : ControllerBase
    {
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
        public string servidor;
        public string cluster;
        public string basedatos;
        public string usuario;
        public string contrasena;
        public string _conexion;
        Inifile configuracion = new Inifile("config.ini", ";");
        public PlanoController(IConfiguration configuration)
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN","cluster");
            basedatos = configuracion.mostrar("BD", "elrinix");
            usuario = configuracion.mostrar("CONN","usuario");
            contrasena = configuracion.mostrar("CONN","contrasena");
            _conexion = "Data Source = "+servidor+"; Failover Partner="+cluster+"; Initial Catalog = " +basedatos+"; User Id="+usuario+"; Password="+contrasena+"; Encrypt=False; Integrated Security=False";
            _configuration = configuration;
        }

        /// <summary>
        /// Returns the rows of sp_CPla_PlanoMaestro for unidad and codigoBanco.
        /// </summary>
        [HttpGet]
        [Route("GetPlanoMaster")]
        public async Task<List<PlanoMaster>> Get(string unidad,string codigoBanco,string subCodigoBanco)
        {
                using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CPla_PlanoMaestro @unidad,@codigoBanco";
                var param = new {unidad= unidad, codigoBanco= codigoBanco};
                db.Open();
                IEnumerable<PlanoMaster>
                res = await db.QueryAsync<PlanoMaster>(sql, param);

               
                return res.ToList();
            }
        }
        [HttpGet]
        [Route("GetPlanoMasterSeleccionados")]
        public async Task<List<PlanoMaster>> GetSeleccionados(string codigos)
        {
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                // Dapper expands a list parameter after IN into one parameter per element, giving
                // IN (@codigos1, @codigos2, ...). An empty list matches no rows instead of
                // producing invalid SQL.
                string sql = "select * from MasterPlano where IdPlano in @codigos";
                // A null codigos becomes an empty string, so the value may be omitted. Example:
                // "4, 9,,12" splits into "4", " 9" and "12", dropping the empty piece, and trims
                // to "4", "9", "12". A blank piece such as " " survives the split and becomes ""
                // after Trim.
                var param = new { codigos = (codigos ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).ToList() };
                db.Open();
                IEnumerable<PlanoMaster>
                res = await db.QueryAsync<PlanoMaster>(sql, param);


                return res.ToList();
            }
        }
        [HttpGet]
        [Route("GetPlanoDetails")]
        public async Task<List<Plano>> GetDetails(string unidad, string marcador, int plano, string empresa)
        {
            string dim = configuracion.mostrar("ANL", unidad);

            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CPla_PlanoDetalles @unidad,@marks,@dimension,@codigoPlano,@empresa";
                var param = new { unidad = unidad, marks = marcador, dimension = dim,codigoPlano=plano, empresa = empresa };
                db.Open();
                IEnumerable<Plano>
                res = await db.QueryAsync<Plano>(sql, param);


                return res.ToList();
            }
        }
        [HttpGet]
        [Route("GetPlanoHeader")]
        public async Task<List<Plano>> GetHeader(string unidad, string nit, string codigoBanco, string cuentaBanco, string fecha, int plano)
        {
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CPla_PlanoCabecera @unidad,@nit,@codigoBanco,@cuentaBanco,@fechaPagoWeb,@codigoPlano";
                var param = new { unidad = unidad, nit = nit, codigoBanco = codigoBanco, cuentaBanco = cuentaBanco, fechaPagoWeb = fecha, codigoPlano = plano };
                db.Open();
                IEnumerable<Plano>
                res = await db.QueryAsync<Plano>(sql, param);


                return res.ToList();
            }
        }
        [HttpGet]
        [Route("GetPlanoFooter")]
        public async Task<List<Plano>> GetFooter(string unidad, string allocation, int cantidad, string fecha, int plano)
        {
            string dim = configuracion.mostrar("ANL", unidad);
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                string sql = "exec sp_CPla_PlanoPie @unidad,@allocation,@cantRegistros,@fechaPagoWeb,@codigoPlano,@dimension";
                var param = new { unidad = unidad, allocation = allocation, cantRegistros = cantidad, fechaPagoWeb = fecha, codigoPlano = plano, dimension=dim };
                db.Open();
                IEnumerable<Plano>
                res = await db.QueryAsync<Plano>(sql, param);


                return res.ToList();
            }
        }

    }
}

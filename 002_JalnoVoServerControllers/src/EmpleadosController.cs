/*
 * Serves employee lists for a business unit from the database named by the BD/af setting. Each
 * endpoint runs one stored procedure through Dapper and returns all of its rows as a list. The
 * connection string is built in the constructor from config.ini, and each request opens and
 * disposes its own connection.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using JalnoVo.Shared;
using Dapper;

namespace JalnoVo.Server.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class EmpleadosController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        public string servidor, cluster, basedatos, usuario, contrasena, _conexion;
        private Inifile configuracion = new Inifile("config.ini", ";");
        public EmpleadosController(IConfiguration configuration)
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "af");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");

            // This uses the same shape as the other connection strings but with the af catalog.
            // Failover Partner names the server to try when Data Source is down.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
            _configuration = configuration;
        }
        [HttpGet("GetEmpleados")]
        public async Task<List<Empleado>> GetEmpleados(String unidad)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {  //proceso para Activos Fijos del lado del servidor
                // No EXEC is needed, because SQL Server accepts a procedure called by name alone
                // when it starts the batch. @unidad binds to the anonymous object's unidad
                // property.
                string query = "listadoEmpleadosAF @unidad";
                var parameters = new
                {
                    unidad = unidad
                };
                db.Open();
                var result = await db.QueryAsync<Empleado>(query, parameters);
                return result.ToList();
            }
        }

        [HttpGet("GetDatosEmpleados")]
        public async Task<List<Empleado>> GetDatosEmpleados(String unidad, String id)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {   //proceso para Activos Fijos del lado del servidor
                // Values are passed by position, so @id then @unidad must follow the procedure's
                // own parameter order.
                string query = "listadoEmpleadosAFxId @id,@unidad";
                var parameters = new
                {
                    id = id,
                    unidad = unidad
                };
                db.Open();
                var result = await db.QueryAsync<Empleado>(query, parameters);
                return result.ToList();
            }
        }
    }
}

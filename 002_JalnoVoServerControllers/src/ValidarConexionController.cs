/*
 * Checks whether the configured server accepts a connection to a given database and reports 1 or 0
 * in Conexion.Valida instead of throwing. The server, failover server and login come from
 * config.ini, and the catalog comes from the request.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using JalnoVo.Shared;
using System.Threading.Tasks;
using System.Data;
using Microsoft.Data.SqlClient;


namespace JalnoVo.Server.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class ValidarConexionController : ControllerBase
    {
        public string servidor, cluster, basedatos, usuario, contrasena, _conexion;
        private Inifile configuracion = new Inifile("config.ini", ";");

        public ValidarConexionController()
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");
            // Left empty here, because Get assembles the string on each call.
            _conexion = "";
        }

        [HttpGet("ValidarConexion")]
        public async Task<ActionResult<Conexion>> Get(string bd)
        {
            _conexion = "Data Source = " + servidor + "; Failover Partner = " + cluster + "; User Id = " + usuario + "; Password = " + contrasena + "; Encrypt = False; Integrated Security = False";
            Conexion conexion = new Conexion();
            try
            {
                // The builder stores bd as a single Initial Catalog value, so characters such as ;
                // stay part of the name. A null bd becomes empty, which connects to the login's
                // default database.
                var builder = new SqlConnectionStringBuilder(_conexion) { InitialCatalog = bd ?? "" };
                using (IDbConnection db = new SqlConnection(builder.ConnectionString))
                {
                    db.Open();
                    db.Close();
                    conexion.Valida = 1;
                }
            }
            catch
            {
                // Any failure, from a malformed string to a refused login or a missing database,
                // gives 0.
                conexion.Valida = 0;
            }
            return conexion;
        }
    }
}

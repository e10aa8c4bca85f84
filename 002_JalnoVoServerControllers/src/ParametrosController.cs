/*
 * Serves one GET endpoint, Parametros/GetTodoParametro, which returns every row of the
 * DetailsPlano table from the catalog named by BD/elrinix in config.ini. The constructor builds
 * the connection string. The action opens a connection, runs a fixed query with no parameters and
 * lets Dapper map the columns onto Parametros.
 */
using JalnoVo.Shared;
using Dapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Primitives;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;

namespace JalnoVo.Server.Controllers
{
    [ApiController]
    [Route("[controller]")]
    
    public class ParametrosController : ControllerBase
    {

        public string servidor;
        public string cluster;
        public string basedatos;
        public string usuario;
        public string contrasena;
        public string _conexion;
        Inifile configuracion = new Inifile("config.ini", ";");
        /// <summary>
        /// Takes no injected configuration; every connection value comes from config.ini.
        /// </summary>
        public ParametrosController()
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "elrinix");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
        }

        [HttpGet]
        [Route("GetTodoParametro")]
        public async Task<List<Parametros>> Get()
        {
            using (System.Data.IDbConnection db = new Microsoft.Data.SqlClient.SqlConnection(_conexion))
            {
                /*los campos del modelo se deben llamar exactamente igual que los campos en la bd */
                string sql = "select * from DetailsPlano";
                db.Open();
                IEnumerable<Parametros>
                res = await db.QueryAsync<Parametros>(sql);


                // A column with no matching property is ignored, and a property with no column
                // keeps its default value.
                return res.ToList();
            }
        }



    }
}

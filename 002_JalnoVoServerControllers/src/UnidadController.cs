/*
 * Exposes business-unit data from the database named by BD/elrinix: units by country, a unit's
 * details, its banks and its bank accounts. Each endpoint runs one stored procedure with Dapper
 * and binds its query-string arguments by name. It returns every row the procedure yields as a
 * list, which is empty when nothing matches. The connection string is assembled in the constructor
 * from config.ini.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MailKit.Net.Smtp;
using MimeKit;
using MimeKit.Cryptography;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using System;
using JalnoVo.Shared;
using System.Data;
using Microsoft.Data.SqlClient;
using Dapper;
using System.Linq;
using System.Collections.Generic;

namespace JalnoVo.Server.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class UnidadController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        public string servidor, cluster, basedatos, usuario, contrasena, _conexion;
        private Inifile configuracion = new Inifile("config.ini", ";");
        
        public UnidadController(IConfiguration configuration)
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "elrinix");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");

            // The catalog comes from BD/elrinix, while the server, failover server and login come
            // from the CONN settings.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
            _configuration = configuration;
        }

        /// <summary>
        /// Two actions are named Get. C# tells them apart by their parameter lists, and routing
        /// tells them apart by their route templates, so both must stay unique.
        /// </summary>
        [HttpGet("GetUnidadesNegocio")]
        public async Task<List<Unidad>> Get(String pais)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                string query = "exec sp_CUni_Unidades @pais";
                var parameters = new
                {
                    pais = pais
                };
                db.Open();
                var result = await db.QueryAsync<Unidad>(query, parameters);
                return result.ToList();
            }
        }
        
        [HttpGet("GetDatosUnidadesNegocio")]
        public async Task<List<DatosUnidad>> GetUnidades(String unidad)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                // This is called without EXEC, which SQL Server accepts because the call is the
                // first statement of the batch.
                string query = "sp_CUni_UnidadDatos @unidad";
                var parameters = new
                {
                    unidad = unidad
                };
                db.Open();
                var result = await db.QueryAsync<DatosUnidad>(query, parameters);
                return result.ToList();
            }
        }

        [HttpGet("GetBancosUnidadNegocio")]
        public async Task<List<Banco>> GetBanco(String unidad, String nit)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                // The procedure receives unidad and then nit by position.
                string query = "exec sp_CUni_UnidadBanco @unidad,@nit";
                var parameters = new
                {
                    unidad = unidad,
                    nit = nit
                };
                db.Open();
                var result = await db.QueryAsync<Banco>(query, parameters);
                return result.ToList();
            }
        }

        /// <summary>
        /// The accounts of one bank in a unit map onto Banco, the same type the bank list uses.
        /// Dapper fills only the properties whose names match the returned columns.
        /// </summary>
        [HttpGet("GetCuentasBancosUnidadNegocio")]
        public async Task<List<Banco>> Get(String unidad, String idBanco)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                string query = "exec sp_CUni_UnidadBancoCuenta @unidad,@idBanco";
                var parameters = new
                {
                    unidad = unidad,
                    idBanco = idBanco
                };
                db.Open();
                var result = await db.QueryAsync<Banco>(query, parameters);
                return result.ToList();
            }
        }
    }
}

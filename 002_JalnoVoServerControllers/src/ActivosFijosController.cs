/*
 * Exposes the fixed-asset data of the af catalog as GET endpoints, and each one runs a stored
 * procedure through Dapper, always passing the business unit. Every action goes through Consultar,
 * which opens its own connection per call. The lookups for a single asset, a single person or a
 * single asset's notes fetch the whole unit's list and filter it in memory. The two Save actions
 * catch any exception and return a one-item list with Codigo 1 and the message, while the read
 * actions let exceptions propagate.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using JalnoVo.Shared;
using Dapper;

namespace JalnoVo.Server.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class ActivosFijosController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        public string servidor, cluster, basedatos, usuario, contrasena, _conexion;
        private Inifile configuracion = new Inifile("config.ini", ";");
        public ActivosFijosController(IConfiguration configuration)
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "af");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");

            // The catalog comes from [BD] af and the other parts from [CONN]. A new Inifile and
            // string are built for each controller instance, which ASP.NET Core creates per
            // request.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
            _configuration = configuration;
        }

        [HttpGet("GetTodoActivoFijo")]
        public async Task<List<ActivoFijo>> GetTodoActivoFijo(String unidad)
        {
            // A procedure name at the start of a text batch runs the procedure as EXEC would, and
            // Dapper binds @unidad from the anonymous object's property of the same name.
            return await Consultar<ActivoFijo>("listadoActivosFijos @unidad", new { unidad = unidad });
        }

        [HttpGet("GetGruposActivosFijos")]
        public async Task<List<ActivoFijo>> GetGruposActivosFijos(String unidad)
        {
            return await Consultar<ActivoFijo>("gruposActivosFijos @unidad", new { unidad = unidad });
        }

        [HttpGet("GetDatosActivoFijoResponsable")]
        public async Task<List<ActivoFijo>> GetDatosActivoFijoResponsable(String unidad, String id)
        {
            var activos = await Consultar<ActivoFijo>("listadoActivosFijos @unidad", new { unidad = unidad });
            // The filter uses an exact, case-sensitive string comparison on CEDULA, and no match
            // gives an empty list rather than an error.
            return activos.Where(a => a.CEDULA == id).ToList();
        }

        [HttpGet("GetDatosActivoFijo")]
        public async Task<List<ActivoFijo>> GetDatosActivoFijo(String codigo, String unidad)
        {
            var activos = await Consultar<ActivoFijo>("listadoActivosFijos @unidad", new { unidad = unidad });
            return activos.Where(a => a.ASSET_CODE == codigo).ToList();
        }

        [HttpGet("GetNotasActivoFijo")]
        public async Task<List<NotaActivoFijo>> GetNotasActivoFijo(String codigo, String unidad)
        {
            var notas = await Consultar<NotaActivoFijo>("todoNotasActivoFijo @unidad", new { unidad = unidad });
            // Notes are fetched for the whole unit and then kept only for the given asset code.
            return notas.Where(n => n.ASSET_CODE == codigo).ToList();
        }

        [HttpGet("GetTodoNotasActivoFijo")]
        public async Task<List<NotaActivoFijo>> GetTodoNotasActivoFijo(String unidad)
        {
            return await Consultar<NotaActivoFijo>("todoNotasActivoFijo @unidad", new { unidad = unidad });
        }

        [HttpGet("GetEstadosActivoFijo")]
        public async Task<List<EstadoActivoFijo>> GetEstadosActivoFijo(String unidad)
        {
            return await Consultar<EstadoActivoFijo>("estadosActivoFijo @unidad", new { unidad = unidad });
        }

        [HttpGet("SaveActivoFijo")]
        public async Task<List<Insercion>> SaveActivoFijo(String unidad, String idAF, String idEmpleado, String idEstado)
        {
            try
            {
                // The rows the procedure selects are mapped to Insercion by column name, so the
                // outcome code comes from the procedure and not from this method.
                return await Consultar<Insercion>("actualizarActivoFijo @unidad,@idAF,@idEmpleado,@idEstado",
                    new { unidad = unidad, idAF = idAF, idEmpleado = idEmpleado, idEstado = idEstado });
            }
            catch (Exception ex)
            {
                return new List<Insercion> { new Insercion { Codigo = 1, Error = ex.Message } };
            }
        }

        [HttpGet("SaveNotaActivoFijo")]
        public async Task<List<Insercion>> SaveNotaActivoFijo(String unidad, String idAF, String idEmpleado, String idEstado, String fecIni, String fecFin, String descripcion)
        {
            try
            {
                // The dates are converted by LeerFecha inside the try, so an unknown culture or an
                // unparseable date also ends in the Codigo 1 result. An empty date reaches the
                // procedure as NULL.
                return await Consultar<Insercion>("guardarNotaActivoFijo @unidad,@idAF,@idEmpleado,@idEstado,@fecIni,@fecFin,@descripcion",
                    new { unidad = unidad, idAF = idAF, idEmpleado = idEmpleado, idEstado = idEstado, fecIni = LeerFecha(fecIni), fecFin = LeerFecha(fecFin), descripcion = descripcion });
            }
            catch (Exception ex)
            {
                return new List<Insercion> { new Insercion { Codigo = 1, Error = ex.Message } };
            }
        }

        private async Task<List<T>> Consultar<T>(string query, object parameters)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                db.Open();
                // Dapper's QueryAsync buffers the rows by default, so ToList only copies them
                // before the using block closes the connection.
                var result = await db.QueryAsync<T>(query, parameters);
                return result.ToList();
            }
        }

        // La página manda las fechas con DateTime.ToString() del navegador: en la cultura de su idioma, el
        // primero de Accept-Language. Vacía: sin fecha.
        private DateTime? LeerFecha(String fecha)
        {
            if (String.IsNullOrEmpty(fecha))
            {
                return null;
            }
            // Example: the header "es-EC,es;q=0.9" is split on both ',' and ';' and gives "es-EC",
            // so day-first dates parse. With no header the string is empty and the server's
            // current culture is used.
            String idioma = Request.Headers.AcceptLanguage.ToString().Split(',', ';')[0].Trim();
            CultureInfo cultura = idioma == "" ? CultureInfo.CurrentCulture : CultureInfo.GetCultureInfo(idioma);
            return DateTime.Parse(fecha, cultura);
        }
    }
}

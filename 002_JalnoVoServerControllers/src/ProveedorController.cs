/*
 * Serves supplier, contract and purchase-order data over HTTP, and each action opens its own SQL
 * Server connection using a connection string that the constructor builds from config.ini values.
 * Most actions run a text command through Dapper, which binds anonymous-object properties to the
 * @-named parameters and maps result rows onto shared model types by column name. Several
 * purchase-order queries read tables in another database by three-part name and attach a trimmed
 * "code - name" supplier label. The connection string is the only state the actions share, and the
 * one update action re-reads the row it changed.
 */
using Dapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using JalnoVo.Shared;
using System;
using System.Linq;

namespace JalnoVo.Server.Controllers
{
    /// <summary>
    /// The "[controller]" token makes the base path "Proveedor", so an action such as Get is
    /// reached as GET Proveedor/GetTodoProveedor?unidad=value.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class ProveedorController : ControllerBase
    {
        public string servidor;
        public string cluster;
        public string basedatos;
        public string usuario;
        public string contrasena;
        public string _conexion;
        /// <summary>
        /// Read only by the constructor. ASP.NET Core creates a controller for each request, so the
        /// ini values are read again on every call.
        /// </summary>
        Inifile configuracion = new Inifile("config.ini", ";");
        public ProveedorController()
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "welvilix");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");
            // The pieces are joined as plain text, so a null value from the ini reader adds
            // nothing to the string. Every action below builds its own SqlConnection from this one
            // string.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
        }
        [HttpGet("GetTodoProveedor")]
        public async Task<List<Proveedor>> Get(string unidad)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // The stored procedure runs as a text "exec" command; Dapper fills @unidad from the
            // property of the same name in the anonymous object.
            var sp = @"exec proveedores @unidad";
            var bd = new { unidad };
            // The using declaration disposes the connection when the method returns, including
            // after a query exception.
            db.Open();
            var ph = await db.QueryAsync<Proveedor>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetArchivosProveedor")]
        public async Task<List<ArchivoProveedor>> GetArchivosProveedor(string nit, string unidad)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // The procedure takes its arguments by position, so nit must come before unidad here.
            var sp = @"exec archivosProveedor @nit,@unidad";
            var bd = new { nit, unidad };
            db.Open();
            var ph = await db.QueryAsync<ArchivoProveedor>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetTodoEstadosProveedor")]
        public async Task<List<EstadoProveedor>> GetTodoEstadosProveedor(string estadoActual)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            var sp = @"exec estadosProveedor @estadoActual";
            var bd = new { estadoActual };
            db.Open();
            var ph = await db.QueryAsync<EstadoProveedor>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetTodoProcesos")]
        public async Task<List<Proceso>> GetTodoProcesos()
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // Unfiltered read; every row of Procesos comes back in whatever order the server
            // returns.
            var sp = @"select * from Procesos";
            db.Open();
            var ph = await db.QueryAsync<Proceso>(sp, null, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetUsuarioProcesoId")]
        public async Task<List<UsuarioProceso>> GetUsuarioProcesoId(int idUsuario)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            var sp = @"select * from UsuariosProceso where IdProceso=" + idUsuario;
            db.Open();
            var ph = await db.QueryAsync<UsuarioProceso>(sp, null, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetTodoContratos")]
        public async Task<List<Contrato>> GetTodoContratos()
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // STATUS 0 is labelled 'ABIERTO' and any other value, null included, falls to the else
            // branch and becomes 'NA'.
            var sp = @"select *,isnull((case STATUS when 0 then 'ABIERTO' else 'NA' end),'') as NAME_STATUS from SunSystemsData.dbo.FA1_PURCH_BLNKT_CNTRCT";
            db.Open();
            var ph = await db.QueryAsync<Contrato>(sp, null, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetContratoId")]
        public async Task<List<Contrato>> GetContratoId(int idContrato,string idProveedor)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // The supplier name comes from a scalar subquery keyed by @idProveedor, and isnull
            // turns "no such supplier" into an empty SUPP_NAME instead of null. Every returned
            // contract row carries the same name.
            var sp = @"select *,isnull((select NAME from SunSystemsData.dbo.FA1_SUPP where SUPP_CODE=@idProveedor),'') as SUPP_NAME from SunSystemsData.dbo.FA1_PURCH_BLNKT_CNTRCT where BLNKT_CNTRCT_ID="+idContrato;
            var bd = new { idProveedor };
            db.Open();
            var ph = await db.QueryAsync<Contrato>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetTodoPO")]
        public async Task<List<PO>> GetTodoPO(string tipo)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // LIKE with @tipo + '-%' keeps references that start with the type and a hyphen. For
            // example, tipo "OC" matches "OC-0001" but not "OCX-1". Results are ordered with the
            // most recently changed first.
            var sp = @"select *,(select concat(ltrim(rtrim(SUPP_CODE)),' - ',ltrim(rtrim(NAME))) from SunSystemsData.dbo.FA1_SUPP where SUPP_CODE=po.SUPP_CODE_ORDER_ADDR) as SUPP_NAME from SunSystemsData.dbo.FA1_PO po where PO_TXN_REF like @tipo + '-%' order by LAST_CHANGE_DATETIME desc";
            // A null tipo becomes "", so the pattern is '-%' and only references that begin with a
            // hyphen match.
            var bd = new { tipo = tipo ?? "" };
            db.Open();
            var ph = await db.QueryAsync<PO>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpPut("CambioProveedor")]
        public async Task<List<PO>> CambioProveedor(string proveedor, string idPO)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            var sp = @"update SunSystemsData.dbo.FA1_PO set SUPP_CODE_ORDER_ADDR=@proveedor where PO_TXN_REF=@idPO";
            // Null arguments are replaced with "" before binding, so a missing idPO updates only
            // rows whose reference is empty.
            var bd = new { proveedor = proveedor ?? "", idPO = idPO ?? "" };
            db.Open();
            var ph = await db.QueryAsync(sp, bd, commandType: CommandType.Text);
            // The same connection and parameter object are reused, so the client gets back the
            // changed row with the label of its new supplier.
            sp = @"select *,(select concat(ltrim(rtrim(SUPP_CODE)), ' - ', ltrim(rtrim(NAME))) from SunSystemsData.dbo.FA1_SUPP where SUPP_CODE = po.SUPP_CODE_ORDER_ADDR) as SUPP_NAME from SunSystemsData.dbo.FA1_PO po where PO_TXN_REF=@idPO order by LAST_CHANGE_DATETIME desc";
            var if_ = await db.QueryAsync<PO>(sp, bd, commandType: CommandType.Text);
            return if_.ToList();

        }
        [HttpGet("GetPOId")]
        public async Task<List<PO>> GetPOId(string id)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // Exact match on the reference; the list normally holds zero or one PO, with the
            // supplier label built the same way as in GetTodoPO.
            var sp = @"select *,(select concat(ltrim(rtrim(SUPP_CODE)),' - ',ltrim(rtrim(NAME))) from SunSystemsData.dbo.FA1_SUPP where SUPP_CODE=po.SUPP_CODE_ORDER_ADDR) as SUPP_NAME from SunSystemsData.dbo.FA1_PO po where PO_TXN_REF=@id";
            var bd = new { id = id ?? "" };
            db.Open();
            var ph = await db.QueryAsync<PO>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetPOCtCoRqId")]
        public async Task<List<PO>> GetPOCtCoRqId(string id,string campo,string tipo)
        {

            using IDbConnection db = new SqlConnection(_conexion);
            // Only id takes part in the filter, and this query adds no supplier label.
            var sp = @"select * from SunSystemsData.dbo.FA1_PO where PO_TXN_REF=@id";
            var bd = new { id = id ?? "" };
            db.Open();
            var ph = await db.QueryAsync<PO>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetPOLCtCoRqId")]
        public async Task<List<LineaPO>> GetPOLCtCoRqId(string id,string tipo)
        {
            string adicional = "";
            using IDbConnection db = new SqlConnection(_conexion);
            // For "CO" the line's MISC_REF_1 must also equal the reference; for any other tipo,
            // including null, all lines of the PO are returned.
            if (tipo == "CO")
            {
                adicional = adicional + " and MISC_REF_1=@id";
            }
            // The extra condition reuses @id, so no additional parameter is needed in the object
            // below.
            var sp = @"select *  from SunSystemsData.dbo.FA1_POL where PO_TXN_REF=@id"+adicional;
            var bd = new { id = id ?? "" };
            db.Open();
            var ph = await db.QueryAsync<LineaPO>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();

        }
        [HttpGet("GetLineaPOId")]
        public async Task<List<LineaPO>> GetLineaPOId(string idPO)
        {
            
            using IDbConnection db = new SqlConnection(_conexion);
            // The CTE joins each line to its analysis codes and categories, then turns categories
            // into columns through CASE on the category description. This yields one row per line
            // and code with a single non-null column. The outer GROUP BY collapses those rows into
            // one per line, and MAX picks the non-null value. Lines with no analysis codes are
            // dropped by the inner joins. The two value subqueries read COP entries for the line
            // and differ only in VLAB_ID. STATUS maps 0 to Abierta, 2 to Retenida and anything
            // else to Cerrada.
            var sp = @"with Transp as (select pol.POL_NUM,pol.ITEM_CODE,pol.DESCR,pol.DEMAND_QTY,pol.CURR_CODE,pol.UNIT_OF_PURCH,(select VAL from SunSystemsData.dbo.FA1_POL_VAL_ENTRY v where v.PO_TXN_REF = pol.PO_TXN_REF and v.CURR_CODE = 'COP'and v.TXN_CURR_FLAG = 1 and v.VLAB_ID = 2 and v.POL_NUM = pol.POL_NUM) as VAL_UNITARIO,(select VAL from SunSystemsData.dbo.FA1_POL_VAL_ENTRY v where v.PO_TXN_REF = pol.PO_TXN_REF and v.CURR_CODE = 'COP'and v.TXN_CURR_FLAG = 1 and v.VLAB_ID = 3 and v.POL_NUM = pol.POL_NUM) as VAL_TOTAL,(case pol.STATUS when 0 then 'Abierta' when 2 then 'Retenida' else 'Cerrada' end) as STATUS_W,case when nom.DESCR = 'Origen Geografico' then max(anl.NAME) end as ORIGEN,case when nom.DESCR = 'Centro de Responsabilidad' then max(anl.NAME) end as CENTRORESPONSABILIDAD,case when nom.DESCR = 'Centro Operativo' then max(anl.NAME) end as CENTROOPERATIVO,case when nom.DESCR = 'Presidencia' then max(anl.NAME) end as PRESIDENCIA,case when nom.DESCR = 'Estado' then max(anl.NAME) end as ESTADO,case when nom.DESCR = 'Producto' then max(anl.NAME) end as PRODUCTO,case when nom.DESCR = 'Nit' then max(anl.NAME) end as PROVEEDOR,case when nom.DESCR = 'Nit' then max(anl.ANL_CODE) end as NIT from SunSystemsData.dbo.FA1_POL pol join SunSystemsData.dbo.FA1_POL_ANL_CODE anlpol on anlpol.PO_TXN_REF = pol.PO_TXN_REF and pol.POL_NUM=anlpol.POL_NUM join SunSystemsData.dbo.FA1_ANL_CODE anl on anl.ANL_CAT_ID = anlpol.ANL_CAT_ID and anlpol.ANL_CODE = anl.ANL_CODE join SunSystemsData.dbo.FA1_ANL_CAT nom on nom.ANL_CAT_ID = anlpol.ANL_CAT_ID where pol.PO_TXN_REF = @idPO group by pol.UNIT_OF_PURCH,pol.PO_TXN_REF,pol.ITEM_CODE,pol.DESCR,anl.ANL_CODE,pol.DEMAND_QTY,nom.DESCR,pol.CURR_CODE,pol.POL_NUM,pol.STATUS) select  UNIT_OF_PURCH,VAL_UNITARIO,VAL_TOTAL,STATUS_W,POL_NUM,ITEM_CODE,DESCR,DEMAND_QTY,max(ORIGEN) ORIGEN_GEOGRAFICO,max(CENTRORESPONSABILIDAD) CENTRORESPONSABILIDAD, max(CENTROOPERATIVO) CENTROOPERATIVO, max(PRESIDENCIA) PRESIDENCIA, max(ESTADO) ESTADO,  max(PRODUCTO) PRODUCTO, max(NIT) NIT,max(PROVEEDOR) PROVEEDOR,CURR_CODE From Transp group by UNIT_OF_PURCH,STATUS_W,ITEM_CODE, VAL_UNITARIO,VAL_TOTAL,DESCR, DEMAND_QTY,CURR_CODE,POL_NUM order by ITEM_CODE asc";
            var bd = new { idPO = idPO ?? "" };

            db.Open();
            var ph = await db.QueryAsync<LineaPO>(sp, bd, commandType: CommandType.Text);
            return ph.ToList();


        }
        /// <summary>
        /// idproveedor, estado and unidad come from the URL path. The body is bound to cadena as a
        /// single JSON string.
        /// </summary>
        [HttpPost("PostActualizarEstadoProveedor/{idproveedor}/{estado}/{unidad}")]
        public async Task<IActionResult> Put(string idproveedor, string estado, string unidad, [FromBody] string cadena)
        {
    
            string resp = cadena;
            // Any exception, from opening the connection or from the procedure, is turned into a
            // 500 response whose body carries respuesta "error".
            try { 
            using IDbConnection db = new SqlConnection(_conexion);
            var sp = @"exec actualizarEstadoProveedor @idproveedor,@estado,@unidad";
            var bd = new { idproveedor, estado, unidad };
            db.Open();
            var ph = await db.QueryAsync(sp, bd, commandType: CommandType.Text);
            // A 200 response with respuesta "ok" is returned once the procedure runs without
            // throwing, whatever it returned.
            return Ok(new { respuesta = "ok" });
            }
            catch(Exception)
            {
            return StatusCode(500, new { respuesta = "error" });
            }
        }
    }
}

/*
 * Receives the files posted for a provider and writes each one to the [ARCHIVOS] folder under a
 * unique name. Each file is recorded in ArchivosProveedores of the welvilix catalog with its disk
 * path and its /archivos URL, which the server's Program.cs maps to that folder. Provider,
 * category, state and unit come from the route, and the files come from the multipart form. Every
 * path through the action answers 200 OK, with completed set to "vacio", "ok" or "error".
 */
using Dapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using JalnoVo.Shared;

namespace JalnoVo.Server.Controllers
{
    /// <summary>
    /// Archivos de un proveedor (RadzenUpload de Welvilix/ModalArchivo y Compras/ModalArchivo): se guardan en
    /// [ARCHIVOS] carpeta, que Program.cs sirve en /archivos, y se registran en Welvilix.Data.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class UploadController : ControllerBase
    {
        public string servidor;
        public string cluster;
        public string basedatos;
        public string usuario;
        public string contrasena;
        public string carpeta;
        public string _conexion;
        Inifile configuracion = new Inifile("config.ini", ";");
        public UploadController()
        {
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            basedatos = configuracion.mostrar("BD", "welvilix");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");
            // Resolved once against the working directory, so RutaArchivo is stored as a full
            // path.
            carpeta = Path.GetFullPath(configuracion.mostrar("ARCHIVOS", "carpeta"));
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
        }
        [HttpPost("{idProveedor}/{idCategoria}/{idEstado}/{unidad}")]
        public async Task<IActionResult> Post(string idProveedor, int idCategoria, int idEstado, string unidad, [FromForm] List<IFormFile> files)
        {
            if (files == null || files.Count == 0)
            {
                return Ok(new { completed = "vacio" });
            }
            try
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(carpeta);
                using IDbConnection db = new SqlConnection(_conexion);
                db.Open();
                foreach (var file in files)
                {
                    // El nombre guardado lleva un prefijo único, así dos archivos con el mismo nombre no se pisan.
                    var nombre = Path.GetFileName(file.FileName);
                    // Example: "factura.pdf" is saved as 32 hex digits, then "_", then
                    // "factura.pdf". GetFileName above drops any folder part sent with the name.
                    var guardado = Guid.NewGuid().ToString("N") + "_" + nombre;
                    var ruta = Path.Combine(carpeta, guardado);
                    using (var destino = System.IO.File.Create(ruta))
                    {
                        await file.CopyToAsync(destino);
                    }
                    // The URL escapes the saved name, so a space becomes %20, and it keeps the
                    // request's PathBase so it resolves when the app is hosted under a sub-path.
                    var archivo = new ArchivoProveedor { NombreArchivo = nombre, RutaArchivo = ruta, RutaUrlArchivo = Request.PathBase + "/archivos/" + Uri.EscapeDataString(guardado), IdProveedor = idProveedor, IdCategoria = idCategoria, IdEstado = idEstado, Unidad = unidad };
                    var sp = @"insert into ArchivosProveedores (NombreArchivo, RutaArchivo, RutaUrlArchivo, IdProveedor, IdCategoria, IdEstado, Unidad) values (@NombreArchivo, @RutaArchivo, @RutaUrlArchivo, @IdProveedor, @IdCategoria, @IdEstado, @Unidad)";
                    // Files are written and inserted one at a time without a transaction. When one
                    // fails, the earlier ones stay saved and registered, the failing file may
                    // already be on disk, and the response is only "error".
                    await db.ExecuteAsync(sp, archivo, commandType: CommandType.Text);
                }
                return Ok(new { completed = "ok" });
            }
            catch (Exception)
            {
                return Ok(new { completed = "error" });
            }
        }
    }
}

/*
 * Builds and runs the ASP.NET Core host, which serves the Blazor WebAssembly client, the API
 * controllers and the uploaded provider files. It also sets up ASP.NET Core Identity, stored
 * through Entity Framework in SQL Server on the [BD] auth catalog.
 */
using JalnoVo.Shared;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using System.IO;

namespace JalnoVo.Server
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // Sirve el cliente Blazor desde la salida del build también fuera de Development.
            builder.WebHost.UseStaticWebAssets();

            // La misma cadena de conexión que arma CuentasController con config.ini ([CONN] + [BD] auth).
            var configuracion = new Inifile("config.ini", ";");
            var conexion = "Data Source = " + configuracion.mostrar("CONN", "servidor") + "; Failover Partner=" + configuracion.mostrar("CONN", "cluster")
                + "; Initial Catalog = " + configuracion.mostrar("BD", "auth") + "; User Id=" + configuracion.mostrar("CONN", "usuario")
                + "; Password=" + configuracion.mostrar("CONN", "contrasena") + "; Encrypt=False; Integrated Security=False";

            builder.Services.AddControllers();
            builder.Services.AddDbContext<ApplicationDbContext>(options => options.UseSqlServer(conexion));
            builder.Services.AddIdentity<Usuario, IdentityRole>()
                .AddEntityFrameworkStores<ApplicationDbContext>()
                .AddDefaultTokenProviders();

            var app = builder.Build();

            app.UseBlazorFrameworkFiles();
            app.UseStaticFiles();
            // Los archivos de los proveedores que guarda UploadController ([ARCHIVOS] carpeta), en /archivos.
            var carpetaArchivos = Path.GetFullPath(configuracion.mostrar("ARCHIVOS", "carpeta"));
            // PhysicalFileProvider needs its root folder to exist when it is constructed, so the
            // folder is created first. GetFullPath resolves a relative [ARCHIVOS] carpeta against
            // the working directory, as UploadController does, so both reach the same folder only
            // when started from the same directory.
            Directory.CreateDirectory(carpetaArchivos);
            // Files whose extension has no known content type are still served, as
            // application/octet-stream, so an upload of any type can be fetched.
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(carpetaArchivos), RequestPath = "/archivos", ServeUnknownFileTypes = true, DefaultContentType = "application/octet-stream" });
            app.UseRouting();
            app.MapControllers();
            // The fallback has the lowest priority, so any path that no file or controller matched
            // returns index.html and the client router handles it.
            app.MapFallbackToFile("index.html");

            app.Run();
        }
    }
}

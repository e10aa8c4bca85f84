/*
 * Starts the Blazor WebAssembly client, whose HttpClient calls go to the host that served the app.
 * A single ProveedorAutenticacionJWT per scope is exposed both as AuthenticationStateProvider and
 * as ILoginService, so the notifications from Login and Logout reach the components that read the
 * authentication state.
 */
using JalnoVo.Client.Auth;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace JalnoVo.Client
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");

            builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
            builder.Services.AddRadzenComponents();
            builder.Services.AddAuthorizationCore();
            builder.Services.AddScoped<ProveedorAutenticacionJWT>();
            builder.Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<ProveedorAutenticacionJWT>());
            builder.Services.AddScoped<ILoginService>(sp => sp.GetRequiredService<ProveedorAutenticacionJWT>());

            await builder.Build().RunAsync();
        }
    }
}

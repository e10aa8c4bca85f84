using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Bunit;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Radzen;
using Radzen.Blazor;

namespace JalnoVo.Tests
{
    /// <summary>
    /// Una página del cliente con bUnit, con sus servicios como en Program.cs del cliente, sobre el servidor
    /// de la prueba; anota cada pedido que hace. El usuario PAGINAS tiene las unidades que usan estas pruebas.
    /// </summary>
    public sealed class Pagina : BunitContext
    {
        public readonly List<string> Pedidos = new List<string>();

        public Pagina(ServidorFixture s)
        {
            // Las páginas esperan al servidor de la prueba: sin el segundo por defecto de bUnit.
            DefaultWaitTimeout = TimeSpan.FromSeconds(20);
            JSInterop.Mode = JSRuntimeMode.Loose;
            JSInterop.Setup<bool>("utilidades.confirmar", _ => true).SetResult(true);
            Services.AddSingleton(new HttpClient(new Anotador(Pedidos, s.Fabrica.Server.CreateHandler())) { BaseAddress = s.Http.BaseAddress });
            Services.AddRadzenComponents();
            this.AddAuthorization().SetAuthorized("PAGINAS");
            s.Http.PostAsJsonAsync("Cuentas/Crear", new UserInfo { UserName = "PAGINAS", Email = "paginas@jalnovo.local", Password = "Paginas.1", PaisUsuario = "FA1, CO1, PE1, EC1, MG1, MG2" }).Wait();
        }

        /// <summary>Los mensajes que la página mostró con IJSExtensions.</summary>
        public IEnumerable<string> Mensajes => JSInterop.Invocations.Where(i => i.Identifier == "utilidades.mostrarMensaje").Select(i => (string)i.Arguments[1]);

        /// <summary>Un clic en el botón con ese texto, o ese icono si no tiene texto.</summary>
        public static Task Clic<T>(IRenderedComponent<T> pagina, string texto) where T : class, IComponent =>
            pagina.InvokeAsync(() => pagina.FindComponents<RadzenButton>().First(b => b.Instance.Text == texto || b.Instance.Icon == texto).Instance.Click.InvokeAsync(new MouseEventArgs()));

        /// <summary>Elige valor en el desplegable como lo hace Radzen: ValueChanged y después Change.</summary>
        public static async Task Elegir<T, TValor>(IRenderedComponent<T> pagina, IRenderedComponent<RadzenDropDown<TValor>> desplegable, TValor valor) where T : class, IComponent
        {
            var d = desplegable.Instance;
            await pagina.InvokeAsync(() => d.ValueChanged.InvokeAsync(valor));
            await pagina.InvokeAsync(() => d.Change.InvokeAsync(valor));
        }

        private sealed class Anotador : DelegatingHandler
        {
            private readonly List<string> pedidos;
            public Anotador(List<string> pedidos, HttpMessageHandler interno) : base(interno) { this.pedidos = pedidos; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage pedido, CancellationToken cancelacion)
            {
                lock (pedidos) pedidos.Add(pedido.Method + " " + pedido.RequestUri.PathAndQuery);
                return base.SendAsync(pedido, cancelacion);
            }
        }
    }
}

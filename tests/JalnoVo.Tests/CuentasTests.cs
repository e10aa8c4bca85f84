/*
 * Covers account registration, login, password change and the client's JWT authentication provider
 * against the shared server fixture. Registration first asks Cuentas/GetUsuarioSS for the user's
 * record (status, name, email) and then posts that data with the chosen units to Cuentas/Crear.
 * Login and password change answer with a UserToken whose Token is either a token or a code such
 * as "400". The client provider works on an in-memory localStorage replacement so tokens can be
 * stored, read and removed without a browser, and bUnit pages check that typed passwords do not
 * appear in the recorded requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Bunit;
using JalnoVo.Client.Auth;
using JalnoVo.Client.Pages.Auth;
using JalnoVo.Shared;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Radzen.Blazor;
using Xunit;

namespace JalnoVo.Tests
{
    [Collection("Servidor")]
    public class CuentasTests
    {
        private readonly ServidorFixture s;
        public CuentasTests(ServidorFixture s) { this.s = s; }

        /// <summary>
        /// Posts the user, password and metodo fields to the lookup; metodo is "crear" during
        /// registration and "login" at sign-in, and the tests below read Status, Respuesta and the
        /// flags it returns.
        /// </summary>
        private Task<UserInfo> UsuarioSS(string usuario, string password, string metodo) => s.Post<UserInfo>("Cuentas/GetUsuarioSS", new Dictionary<string, string> { ["usuarioss"] = usuario, ["passwordss"] = password, ["metodo"] = metodo });
        /// <summary>
        /// Token holds a token on success and "400" when the password is refused.
        /// </summary>
        private Task<UserToken> Ingresar(string usuario, string password) => s.Post<UserToken>("Cuentas/Login", new Dictionary<string, string> { ["user"] = usuario, ["password"] = password });
        /// <summary>
        /// The result comes back as a code in Token: "404" for an unknown user, "401" for a
        /// password not accepted, "200" when changed.
        /// </summary>
        private Task<UserToken> CambiarPassword(string usuario, string password) => s.Post<UserToken>("Cuentas/CambioPassword", new Dictionary<string, string> { ["user"] = usuario, ["password"] = password });

        /// <summary>
        /// Follows the page's order: the lookup supplies email and display name, which are sent
        /// with the units string to Cuentas/Crear; a failing status fails the calling test here.
        /// </summary>
        private async Task Registrar(string usuario, string password, string paises)
        {
            var ss = await UsuarioSS(usuario, password, "crear");
            var respuesta = await s.Http.PostAsJsonAsync("Cuentas/Crear", new UserInfo { UserName = usuario, Email = ss.Email, Password = password, NombreUsuario = ss.NombreUsuario, PaisUsuario = paises });
            Assert.True(respuesta.IsSuccessStatusCode);
        }

        [Fact]
        public async Task RegistroConPaisesYUsuarioDeSunSystems()
        {
            var paises = await s.Get<List<Pais>>("Cuentas/GetPaises");
            // Each country carries its business units; Colombia must include FA1.
            Assert.Contains(paises, p => p.NombrePais == "Colombia" && p.Unidades.Contains("FA1"));
            var ss = await UsuarioSS("ADMIN", "Admin.2026", "crear");
            // Status 1 means the lookup accepted the user and password.
            Assert.Equal(1, ss.Status);
            Assert.Equal("Administrador JalnoVo", ss.NombreUsuario);
            Assert.Equal("admin@jalnovo.local", ss.Email);

            // La página valida la contraseña al salir del campo, sin ponerla en la dirección del pedido.
            using (var ctx = new Pagina(s))
            {
                var registro = ctx.Render<Registro>();
                // Waits until the password input is rendered before typing.
                registro.WaitForAssertion(() => registro.Find("input[name=Password]"));
                // The first text box is the user name; ValueChanged sets it as typing would.
                await registro.InvokeAsync(() => registro.FindComponents<RadzenTextBox>()[0].Instance.ValueChanged.InvokeAsync("ADMIN"));
                // Reads the Guardar button's Disabled state afresh each time it runs, so it sees
                // re-renders.
                bool PuedeGuardar() => !registro.FindComponents<RadzenButton>().Single(b => b.Instance.Text == "Guardar").Instance.Disabled;
                await registro.InvokeAsync(() => registro.FindComponent<RadzenPassword>().Instance.ValueChanged.InvokeAsync("Admin.2026"));
                // Leaving the password field triggers validation; WaitForAssertion then waits for
                // the asynchronous check to enable Guardar.
                await registro.Find("input[name=Password]").BlurAsync(new Microsoft.AspNetCore.Components.Web.FocusEventArgs());
                registro.WaitForAssertion(() => Assert.True(PuedeGuardar()));
                // The password must not appear in any recorded request text.
                Assert.DoesNotContain(ctx.Pedidos, p => p.Contains("Admin.2026"));
            }
            // Units are stored as one comma-separated string, returned unchanged below.
            await Registrar("ADMIN", "Admin.2026", "FA1, CO1");
            var otraVez = await UsuarioSS("ADMIN", "Admin.2026", "crear");
            // A second lookup in create mode reports that the user already exists.
            Assert.Equal("existe", otraVez.Respuesta);
            var info = await s.Get<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=ADMIN");
            Assert.Equal("FA1, CO1", Assert.Single(info).PaisUsuario);
            Assert.Equal("admin@jalnovo.local", info[0].Email);
        }

        [Fact]
        public async Task LasRespuestasDeSunSystemsQueLaPaginaDeIngresoDistingue()
        {
            // An unknown user gives Respuesta "vacio".
            Assert.Equal("vacio", (await UsuarioSS("NADIE", "x", "login")).Respuesta);
            // Borrado o bloqueado en SunSystems: no se autentica aunque la contraseña sea la suya.
            var borrado = await UsuarioSS("BORRADO", "Borrado.3", "login");
            // A deleted user gets BorradoUsuario 1 and a null Status, unlike the 0 of a wrong
            // password, even with the right password.
            Assert.Equal((1, null), (borrado.BorradoUsuario, borrado.Status));
            var bloqueado = await UsuarioSS("BLOQUEADO", "Bloqueado.4", "login");
            // A blocked user is reported through EstadoUsuario, again with no Status.
            Assert.Equal((1, null), (bloqueado.EstadoUsuario, bloqueado.Status));
            var errada = await UsuarioSS("JGOMEZ", "otra", "login");
            // A wrong password gives Status 0 and a Respuesta containing "invalid".
            Assert.Equal(0, errada.Status);
            Assert.Contains("invalid", errada.Respuesta);
            var vacia = await UsuarioSS("JGOMEZ", "", "login");
            // An empty password is refused the same way, with Status 0.
            Assert.Equal(0, vacia.Status);
        }

        [Fact]
        public async Task IngresoConTokenYSalida()
        {
            await Registrar("MPEREZ", "Compras.1", "PE1");
            Assert.Equal(1, (await UsuarioSS("MPEREZ", "Compras.1", "login")).Status);
            // A successful login returns a token, so anything other than "400".
            var token = await Ingresar("MPEREZ", "Compras.1");
            Assert.NotEqual("400", token.Token);

            // The provider gets a private LocalStorage, so Login, the state reads and Logout share
            // one store.
            var proveedor = new ProveedorAutenticacionJWT(new LocalStorage());
            // Login stores the token; GetAuthenticationStateAsync reads it back and builds the
            // user from its claims.
            await proveedor.Login(token.Token);
            var estado = await proveedor.GetAuthenticationStateAsync();
            Assert.True(estado.User.Identity.IsAuthenticated);
            Assert.Equal("MPEREZ", estado.User.Identity.Name);
            await proveedor.Logout();
            // After Logout the stored token is gone and the state is anonymous.
            Assert.False((await proveedor.GetAuthenticationStateAsync()).User.Identity.IsAuthenticated);
            // A wrong password yields "400" instead of a token.
            Assert.Equal("400", (await Ingresar("MPEREZ", "mala")).Token);

            // Desde la página de ingreso: usuario y contraseña van en el cuerpo y queda el token.
            using var ctx = new Pagina(s);
            // Registered with bUnit's JS runtime, so every localStorage call the page makes is
            // recorded in JSInterop.Invocations.
            ctx.Services.AddSingleton<ILoginService>(new ProveedorAutenticacionJWT(ctx.JSInterop.JSRuntime));
            var ingreso = ctx.Render<Login>();
            ingreso.WaitForAssertion(() => ingreso.FindComponent<RadzenPassword>());
            await ingreso.InvokeAsync(() => ingreso.FindComponent<RadzenTextBox>().Instance.ValueChanged.InvokeAsync("MPEREZ"));
            await ingreso.InvokeAsync(() => ingreso.FindComponent<RadzenPassword>().Instance.ValueChanged.InvokeAsync("Compras.1"));
            // Submitting the form sends the login and, on success, stores the token.
            await ingreso.Find("form").SubmitAsync();
            // Exactly one setItem call is expected; Arguments[0] is the key and Arguments[1] the
            // stored token.
            var guardado = ctx.JSInterop.Invocations.Single(i => i.Identifier == "localStorage.setItem");
            // The stored token is decoded with the provider from above to confirm it belongs to
            // the user who logged in.
            Assert.Equal("MPEREZ", proveedor.ConstruirAuthenticationState((string)guardado.Arguments[1]).User.Identity.Name);
            Assert.DoesNotContain(ctx.Pedidos, p => p.Contains("Compras.1"));
        }

        [Fact]
        public void UnTokenVencidoOMalFormadoEsAnonimo()
        {
            var proveedor = new ProveedorAutenticacionJWT(new LocalStorage());
            // Builds a three-part token whose first and last parts are arbitrary and whose middle
            // part is Base64 of a name claim and exp 1000, a Unix time long past; trailing "="
            // padding is removed because JWT segments carry none.
            var vencido = "x." + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"" + ClaimTypes.Name + "\":\"A\",\"exp\":1000}")).TrimEnd('=') + ".y";
            // The expired token yields an anonymous user.
            Assert.False(proveedor.ConstruirAuthenticationState(vencido).User.Identity.IsAuthenticated);
            // A string that is not three parts, and null below, also give an anonymous user.
            Assert.False(proveedor.ConstruirAuthenticationState("basura").User.Identity.IsAuthenticated);
            Assert.False(proveedor.ConstruirAuthenticationState(null).User.Identity.IsAuthenticated);
        }

        [Fact]
        public async Task CambioDePassword()
        {
            // Registrado con la contraseña que tenía antes en SunSystems, que ahora es Tesoreria.2.
            Assert.True((await s.Http.PostAsJsonAsync("Cuentas/Crear", new UserInfo { UserName = "JGOMEZ", Email = "jgomez@jalnovo.local", Password = "Anterior.1", PaisUsuario = "CO1" })).IsSuccessStatusCode);
            // Changing the password of an unknown user reports "404".
            Assert.Equal("404", (await CambiarPassword("NADIE", "Nueva.123")).Token);
            // Solo la contraseña que SunSystems acepta para el usuario.
            Assert.Equal("401", (await CambiarPassword("JGOMEZ", "Nueva.123")).Token);
            // The refused change left the stored password alone: the old one still logs in.
            Assert.NotEqual("400", (await Ingresar("JGOMEZ", "Anterior.1")).Token);
            // The change succeeds only with the password the lookup accepts for the user.
            Assert.Equal("200", (await CambiarPassword("JGOMEZ", "Tesoreria.2")).Token);
            // After the change the old password is refused and the new one works.
            Assert.Equal("400", (await Ingresar("JGOMEZ", "Anterior.1")).Token);
            Assert.NotEqual("400", (await Ingresar("JGOMEZ", "Tesoreria.2")).Token);
        }

        /// <summary>El localStorage del navegador, para el proveedor de autenticación del cliente.</summary>
        private sealed class LocalStorage : IJSInProcessRuntime
        {
            /// <summary>
            /// Key-value store for the life of this instance; one instance shared by Login and
            /// Logout keeps the token between calls.
            /// </summary>
            private readonly Dictionary<string, string> datos = new Dictionary<string, string>();

            /// <summary>
            /// Handles only setItem, removeItem and getItem; getItem on a missing key and any other
            /// identifier return null.
            /// </summary>
            public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args)
            {
                object resultado = null;
                if (identifier == "localStorage.setItem") datos[(string)args[0]] = (string)args[1];
                else if (identifier == "localStorage.removeItem") datos.Remove((string)args[0]);
                else if (identifier == "localStorage.getItem") resultado = datos.TryGetValue((string)args[0], out var v) ? v : null;
                // The ValueTask is already completed, so awaiting it never suspends.
                return new ValueTask<TValue>((TValue)resultado);
            }

            /// <summary>
            /// The cancellation token is ignored because every call finishes at once.
            /// </summary>
            public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args) => InvokeAsync<TValue>(identifier, args);

            /// <summary>
            /// Result does not block, because the ValueTask is already completed.
            /// </summary>
            public TResult Invoke<TResult>(string identifier, params object[] args) => InvokeAsync<TResult>(identifier, args).Result;
        }
    }
}

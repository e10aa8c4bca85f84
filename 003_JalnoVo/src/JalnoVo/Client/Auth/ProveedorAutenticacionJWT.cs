/*
 * Keeps the login JWT in the browser's localStorage and turns it into the Blazor authentication
 * state by reading the claims from its payload. Login and Logout change localStorage and then
 * notify subscribers, while GetAuthenticationStateAsync reads the stored token again on each call.
 * A token counts only while its exp claim is in the future.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace JalnoVo.Client.Auth
{
    /// <summary>
    /// Estado de autenticación a partir del JWT de Cuentas/Login guardado en el localStorage.
    /// </summary>
    public class ProveedorAutenticacionJWT : AuthenticationStateProvider, ILoginService
    {
        public static readonly string TOKENKEY = "TOKENKEY";
        private readonly IJSRuntime js;
        private AuthenticationState Anonimo => new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));

        public ProveedorAutenticacionJWT(IJSRuntime js)
        {
            this.js = js;
        }

        // Se lee sin esperar (WebAssembly es en proceso): una lectura pendiente al abrir la aplicación en /logout
        // terminaba después de la salida y los AuthorizeView volvían a mostrar al usuario.
        public override Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            // The cast works only with the in-process WebAssembly runtime. A missing key gives
            // null, which counts as anonymous.
            var token = ((IJSInProcessRuntime)js).Invoke<string>("localStorage.getItem", TOKENKEY);
            return Task.FromResult(ConstruirAuthenticationState(token));
        }

        public async Task Login(string token)
        {
            await js.InvokeVoidAsync("localStorage.setItem", TOKENKEY, token);
            NotifyAuthenticationStateChanged(Task.FromResult(ConstruirAuthenticationState(token)));
        }

        public async Task Logout()
        {
            await js.InvokeVoidAsync("localStorage.removeItem", TOKENKEY);
            NotifyAuthenticationStateChanged(Task.FromResult(Anonimo));
        }

        public AuthenticationState ConstruirAuthenticationState(string token)
        {
            if (string.IsNullOrEmpty(token)) return Anonimo;
            var claims = ParsearClaims(token);
            var exp = claims.FirstOrDefault(c => c.Type == "exp");
            // exp is in Unix seconds. A token without it, or an expired one, is treated as
            // anonymous but is left in localStorage. A non-integer exp makes long.Parse throw.
            if (exp == null || DateTimeOffset.FromUnixTimeSeconds(long.Parse(exp.Value)) <= DateTimeOffset.UtcNow) return Anonimo;
            // Giving the identity an authentication type is what makes IsAuthenticated true;
            // Anonimo has none.
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "jwt")));
        }

        private static List<Claim> ParsearClaims(string token)
        {
            var partes = token.Split('.');
            if (partes.Length != 3) return new List<Claim>();
            var payload = partes[1].Replace('-', '+').Replace('_', '/');
            // Restores base64 from base64url and pads it to a multiple of four: a 10-character
            // payload gets two '=' and a 12-character one gets none. A token without three parts
            // gives no claims and so no exp.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var claims = new List<Claim>();
            using (var json = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload))))
            {
                foreach (var propiedad in json.RootElement.EnumerateObject())
                {
                    // Each top-level property becomes one claim. Arrays and objects become their
                    // raw JSON text, so a list of roles ends up as a single claim.
                    claims.Add(new Claim(propiedad.Name, propiedad.Value.ToString()));
                }
            }
            return claims;
        }
    }
}

/*
 * Supplies a fixed signed-in user after a wait: each call builds a new identity with one Name
 * claim and authentication type "prueba", which makes it count as authenticated.
 */
using Microsoft.AspNetCore.Components.Authorization;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace JalnoVo.Client.Auth
{
    public class AuthStateProviderFalso : AuthenticationStateProvider
    {
        public override async  Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            // The delay runs on every call, not once, so each state query waits three seconds.
            await Task.Delay(3000);
            return await Task.FromResult(new AuthenticationState(
                                            new ClaimsPrincipal(
                                                new ClaimsIdentity(
                                                    new List<Claim>
                                                    {
                                                        new Claim(ClaimTypes.Name, "UsuarioDemo")
                                                    }, "prueba"))));
        }
    }
}

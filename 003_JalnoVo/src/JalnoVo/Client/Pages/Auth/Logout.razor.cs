/*
 * Logs the user out: the page renders only a placeholder text while OnInitializedAsync awaits
 * ILoginService.Logout and then navigates to the root page.
 */
using JalnoVo.Client.Auth;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;

namespace JalnoVo.Client.Pages.Auth
{
    [Route("/logout")]
    public class Logout : ComponentBase
    {
        [Inject]
        private NavigationManager navigationManager { get; set; }

        [Inject] private ILoginService loginService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<text>Deslogueando...</text>");
        }

        protected override async Task OnInitializedAsync()
        {
            await loginService.Logout();
            // Runs only after Logout has completed, because that call is awaited.
            navigationManager.NavigateTo("");
        }
    }
}

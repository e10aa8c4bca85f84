/*
 * Shows a page, open only to authorized users, that lists flat-file field layouts in a grid with
 * filtering, paging and sorting. When the component initializes, it fetches the whole list as JSON
 * from the server and stores it in one shared field. The render tree binds the grid to that field.
 * The first render shows the starting empty list, and the render after the request completes shows
 * the loaded rows.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen.Blazor;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace JalnoVo.Client.Pages.Elrinix
{
    [Authorize]
    [Route("/parametros")]
    public class Parametros : ComponentBase
    {
        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// The list starts empty so the grid has data to show while the request is still pending.
        /// </summary>
        List<JalnoVo.Shared.Parametros> parametros = new List<JalnoVo.Shared.Parametros>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>Parámetros de Archivos Planos</h1>\r\n<br>\r\n\r\n\r\n\r\n<br>\r\n\r\n\r\n");
            builder.AddMarkupContent(1, "<div class=\"col-lg-12 control-section\"><div class=\"content-wrapper\"><div class=\"row\"></div></div></div>");
            // The field layouts of every file, one row per field.
            builder.OpenComponent<RadzenDataGrid<JalnoVo.Shared.Parametros>>(2);
            builder.AddAttribute(3, "Data", parametros);
            builder.AddAttribute(4, "AllowFiltering", true);
            builder.AddAttribute(5, "AllowPaging", true);
            builder.AddAttribute(6, "AllowSorting", true);
            builder.AddAttribute(7, "Columns", (RenderFragment)(columnas =>
            {
                // Each pair maps a model property name to a column title, giving eleven columns.
                // The names are plain strings, so the compiler won't catch one that doesn't match
                // a property.
                foreach (var (propiedad, titulo) in new[] { ("IdPlano", "Plano"), ("IdDetails", "Id"), ("NombreCampoDetails", "Campo"), ("TipoCampoDetails", "Tipo"),
                    ("TablaValorCampoDetails", "Tabla"), ("ValorCampoDetails", "Valor"), ("PosIniCampoDetails", "Pos. Inicial"), ("PosFinalCampoDetails", "Pos. Final"),
                    ("LongCampoDetails", "Longitud"), ("JustifCampoDetails", "Justificación"), ("RellenoCampoDetails", "Relleno") })
                {
                    // Sequence numbers stay fixed inside the loop because they mark a position in
                    // the source, not an iteration; the renderer matches repeated columns by their
                    // order.
                    columnas.OpenComponent<RadzenDataGridColumn<JalnoVo.Shared.Parametros>>(8);
                    columnas.AddAttribute(9, "Property", propiedad);
                    columnas.AddAttribute(10, "Title", titulo);
                    columnas.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await CargarParametros();
        }

        private async Task CargarParametros()
        {
            var query = await Http.GetFromJsonAsync<List<JalnoVo.Shared.Parametros>>("Parametros/GetTodoParametro");
            // The field is replaced rather than filled, and ComponentBase re-renders once
            // OnInitializedAsync completes, so the grid then receives the new list.
            parametros = query;
        }
    }
}

/*
 * Shows the migration history to signed-in users as a sortable, filterable and paged Radzen grid.
 * On initialization it first asks the server whether the database connection is valid. Only when
 * that check returns 1 does it read the user's name from the cascaded authentication state, fetch
 * that user's info, and then fetch the history list. Otherwise it shows an informational
 * SweetAlert message through the JS runtime. The grid is bound to the history field, which starts
 * as an empty list, so the first render shows an empty grid until the data arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using JalnoVo.Client.Helpers;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using Microsoft.JSInterop;
using static System.Net.WebRequestMethods;
using System.Net.Http;
using JalnoVo.Shared;
using System.Net.Http.Json;
using Radzen;
using Radzen.Blazor;

namespace JalnoVo.Client.Pages.Migracion
{
    [Authorize]
    [Route("/HistorialMigracion")]
    public class HistorialMigracion : ComponentBase
    {
		#region "Inyeccion de componente"
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        #endregion
        private List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        private Conexion valida = new();
        private List<HistrialMigracion> historial { get; set; } = new List<HistrialMigracion>();
		[CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        private string user = "";
        private bool loading = true;

        /// <summary>
        /// Each pair maps a HistrialMigracion property name to a column header, and the array order
        /// is the column order. Radzen binds Propiedad by its string name, so a new pair must spell
        /// the property exactly.
        /// </summary>
        private static readonly (string Propiedad, string Titulo)[] columnasHistorial =
        {
            ("Id", "Id Migración"),
            ("Fecha", "Fecha Migración"),
            ("Valida", "Estado"),
            ("Tabla", "Tabla Destino"),
            ("UltimoDiario", "# Último Diario Migrado"),
            ("CantidadOrigen", "Cant. Registros en Origen"),
            ("CantidadDestino", "Cant. Registros en Destino"),
            ("CantidadMigrada", "Cant. Registros Migrados"),
            ("Tiempo", "Tiempo de Ejecución"),
            ("Mensaje", "Mensaje de Error")
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div><h1>Migración de Información</h1></div>\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row justify-content-center");
            builder.AddMarkupContent(3, "<h3>HistorialMigracion</h3>\r\n\r\n    ");

            builder.OpenComponent<RadzenDataGrid<HistrialMigracion>>(4);
            builder.AddAttribute(5, "AllowFiltering", true);
            builder.AddAttribute(6, "AllowPaging", true);
            builder.AddAttribute(7, "PageSize", 10);
            builder.AddAttribute(8, "AllowSorting", true);
            // The grid receives whatever list the field holds at render time. ListaHistorial
            // replaces the field, so the loaded rows appear on the render that follows
            // OnInitializedAsync.
            builder.AddAttribute(9, "Data", (IEnumerable<HistrialMigracion>)historial);
            builder.AddAttribute(10, "SelectionMode", DataGridSelectionMode.Single);
            builder.AddAttribute(11, "FilterMode", FilterMode.Simple);
            builder.AddAttribute(12, "AllowColumnResize", true);
            builder.AddAttribute(13, "Columns", (RenderFragment)(columnas =>
            {
                foreach (var columna in columnasHistorial)
                {
                    // Every iteration reuses sequence numbers 14 to 17, as Blazor expects numbers
                    // tied to a code location rather than to each column.
                    columnas.OpenComponent<RadzenDataGridColumn<HistrialMigracion>>(14);
                    columnas.AddAttribute(15, "Property", columna.Propiedad);
                    columnas.AddAttribute(16, "Title", columna.Titulo);
                    columnas.AddAttribute(17, "TextAlign", TextAlign.Left);
                    columnas.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {

            await ValidarConexion();

            // Usuario must run before CargarInfoUsuario because it fills the user field passed
            // there. The history is loaded last.
            if (valida.Valida == 1)
            {
                await Usuario();
                await CargarInfoUsuario(user);
                await ListaHistorial();
            }
            else
            {

                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración",
                   IJSExtensions.TipoMensajeSweetAlert.info);

            }
        }
        private async Task Usuario()
        {
            var _authenticationState = await authenticationState;
            // This local shadows the user field, so the field is written through this.user below.
            var user = _authenticationState.User;

            if (user.Identity.IsAuthenticated)
            {
                // Acceder a los claims del usuario

                Console.WriteLine(user.Identity.Name);
                this.user = user.Identity.Name;
            }
            else
            {
                // An unauthenticated user leaves an empty name, which CargarInfoUsuario then sends
                // as an empty usuario query value.
                this.user = "";
            }

        }
        private async Task CargarInfoUsuario(string pUsuario)
        {

            loading = true;
            // The name is escaped so spaces or symbols survive in the query string. A null name
            // becomes an empty value.
            var objeto  = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario ?? ""));
            this.usuarioInfo = objeto;

            loading = false;
        }
        private async Task ListaHistorial()
        {
            var objeto = await Http.GetFromJsonAsync<List<HistrialMigracion>>("Migracion/MostrarHistorial");
            this.historial = objeto;
        }
        private async Task ValidarConexion()
        {
            loading = true;
            // GetFromJsonAsync throws on a non-success status, so a failed check ends
            // initialization with an exception instead of reaching the message branch.
            var objeto = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=" + "Migracion.Data");
            this.valida = objeto;
            loading = false;

        }
    }
}

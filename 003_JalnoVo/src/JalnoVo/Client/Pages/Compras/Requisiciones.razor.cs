/*
 * Loads and shows purchase requisitions for the signed-in user. On start it asks the server
 * whether the database connection is valid, reads the user's name from the authentication state,
 * loads that user's info and every order of type "RQ", and, when the route id is not "SN", loads
 * the chosen order and its lines. Each loader fetches JSON with HttpClient into a field that the
 * markup reads, with the loading flag raised around the request. navegar loads the demand lines of
 * the chosen order, lists their references in a dialog and then calls the mail endpoint. Usuario
 * must run before CargarInfoUsuario because it fills user, and poSel must be loaded before navegar
 * or ValidarMail read poSel[0].
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Json;
using System.Collections;
using System.Collections.Generic;
using JalnoVo.Shared;
using JalnoVo.Client.Shared;
using JalnoVo.Client.Helpers;
using System.Collections.Generic;
using OfficeOpenXml;
using OfficeOpenXml.Table;
using OfficeOpenXml.Style;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net.Http.Json;
using JalnoVo.Shared;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using System.Security.Claims;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Components;
namespace JalnoVo.Client.Pages.Compras
{
    [Authorize]
    public partial class Requisiciones : ComponentBase
    {
        /// <summary>
        /// Supplied by the authentication provider; awaited in Usuario to read the current
        /// principal.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        /// <summary>
        /// Route value; "SN" means no order is selected, and any other value is sent as the order
        /// id to CargarPOId and CargarPOGrid.
        /// </summary>
        [Parameter]
        public String id { get; set; }

        /// <summary>
        /// Result of the connection check; initialization loads data only when Valida equals 1.
        /// </summary>
        private Conexion valida = new Conexion();
        private IList<PO> poSel;
        IEnumerable<PO> po;
        IList<LineaPO> poGrid;
        IList<LineaPO> poDistSel;
        IList<PO> poDemanda;
        IList<LineaPO> polDemanda;

        int count;
        bool colapsed = false;
        bool loading = true;
        string user = "";
        bool mostrar = false;
        bool value = true;

        List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        List<ArchivoProveedor> archivosProveedor { get; set; } = new List<ArchivoProveedor>();

        RadzenUpload upload;
        EventConsole console;

        MailResult validam = new MailResult();

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        private DialogService dialogService { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        System.Net.Http.HttpClient Http { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            // When the check fails, no user, order or line data is loaded and only a message is
            // shown.
            if ((valida.Valida == 1))
            {
                loading = false;
                await this.Usuario();
                await this.CargarInfoUsuario(user);
                await this.CargarPO("RQ");

                // A given id sets colapsed to true and loads that order's header and lines.
                if (id != "SN")
                {
                    colapsed = true;
                    await this.CargarPOId(id);
                    await this.CargarPOGrid(id);
                }
                else
                {
                    colapsed = false;
                }
            }
            else
            {
                loading = false;
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }

        async Task ValidarMail()
        {
            // The order reference of the first selected order is sent as "activo" with the fixed
            // novedad COTIZACION; the reply replaces validam.
            var answer = await Http.GetFromJsonAsync<MailResult>("Mail/EnvioMail?mailDestino=compras@correo.example&empleado=USUARIO COMPRAS&activo=" + (poSel[0].PO_TXN_REF).ToString() + "&novedad=COTIZACION");
            validam = answer;

        }
        async Task CargarInfoUsuario(string pUsuario)
        {
            // The name is escaped so that spaces or symbols stay inside one query value.
            var answer = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
            usuarioInfo = answer;
        }

        async Task ValidarConexion()
        {
            var answer = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=Elrinix.Data");
            valida = answer;
        }

        async Task Usuario()
        {
            var state = await authenticationState;
            var user1 = state.User;
            // An unauthenticated user leaves user empty, so CargarInfoUsuario then queries with an
            // empty name.
            if (user1.Identity.IsAuthenticated)
            {
                Console.WriteLine(user1.Identity.Name);
                user = user1.Identity.Name;
            }
            else
            {
                Console.WriteLine("nada");
                user = "";
            }
        }

        async Task CargarPO(String pTipo)
        {
            // loading is set true before the request and false after it; if the request throws,
            // the reset is not reached.
            loading = true;
            var answer = await Http.GetFromJsonAsync<IEnumerable<PO>>("Proveedor/GetTodoPO?tipo=" + pTipo);
            po = answer;

            loading = false;
        }

        async Task CargarPOId(String pId)
        {
            loading = true;
            var answer = await Http.GetFromJsonAsync<IList<PO>>("Proveedor/GetPOId?id=" + pId);
            poSel = answer;

            loading = false;
        }

        async Task CargarPOGrid(String pIdPO)
        {
            loading = true;
            var answer = await Http.GetFromJsonAsync<IList<LineaPO>>("Proveedor/GetLineaPOId?idPO=" + pIdPO);
            poGrid = answer;

            loading = false;
        }

        async Task CargarPODemanda(String pIdPO, String pCampo, String pTipo)
        {
            loading = true;
            // campo and tipo are passed through to the server as given.
            var answer = await Http.GetFromJsonAsync<IList<PO>>("Proveedor/GetPOCtCoRqId?id=" + pIdPO + "&campo=" + pCampo + "&tipo=" + pTipo);
            poDemanda = answer;
            loading = false;
        }

        async Task CargarPOLDemanda(String pIdPO, String pTipo)
        {
            loading = true;
            var answer = await Http.GetFromJsonAsync<IList<LineaPO>>("Proveedor/GetPOLCtCoRqId?id=" + pIdPO + "&tipo=" + pTipo);
            polDemanda = answer;
            loading = false;
        }

        /// <summary>
        /// Reloads the line grid for the newly chosen order id.
        /// </summary>
        async Task CambioPOGrid(String idPo)
        {
            await this.CargarPOGrid((idPo));

            Console.WriteLine("Value changed to " + idPo);
        }

        //Generar Cotizaciones
        async private void navegar()
        {
            mostrar = true;
            string cadena = "";
            await CargarPOLDemanda((poSel[0].PO_TXN_REF).ToString(), "RQ");
            foreach (LineaPO x in polDemanda)
            {
                // Lines whose MISC_REF_1 are "A", null and "B" give " / A /  / B"; a null
                // reference adds an empty segment.
                cadena = cadena + " / " + (x.MISC_REF_1 == null ? "" : (x.MISC_REF_1).ToString());

            }

            await shown("Cotizaciones", "Se generaron las Cotizaciones: " + cadena);

            await ValidarMail();
            _ = InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        /// <summary>
        /// console is set by the markup reference; at 100 percent each uploaded file is logged with
        /// its size.
        /// </summary>
        private void OnProgress(UploadProgressArgs args, string name)
        {
            console.Log($"{args.Progress}% '{name}' / {args.Loaded} of {args.Total} bytes.");

            if (args.Progress == 100)
            {
                foreach (var file in args.Files)
                {
                    console.Log($"Uploaded: {file.Name} / {file.Size} bytes");
                }
            }
        }


        /// <summary>
        /// "ayuda" also uses the error icon but passes 2 as the last argument; any other tipo shows
        /// nothing.
        /// </summary>
        async Task shownOkFail(string titulo, string tipo)
        {
            if (tipo == "success")
            {
                await JS.Confirm(titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.success, 1);
            }
            if (tipo == "fail")
            {
                await JS.Confirm(titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.error, 1);
            }
            if (tipo == "ayuda")
            {
                await JS.Confirm(titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.error, 2);
            }

        }

        async Task shown(string titulo, string descripcion)
        {
            // Every message shown here uses the warning style.
            await JS.MostrarMensaje(titulo, descripcion, IJSExtensions.TipoMensajeSweetAlert.warning);
        }
    }
    
}

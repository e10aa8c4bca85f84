/*
 * Blazor page for authorized users that lets a user pick a business unit and then a provider, see
 * that provider's details and files, change the provider's state and open a file-upload dialog. On
 * start it asks the server whether the database connection is valid. If it is, it reads the
 * signed-in user's name, loads that user's info and the units for the user's country, and
 * subscribes to the dialog service's open and close events. The codes unidadCode, proveedorCode
 * and estadoSelProveedor start at "NADA" and are shared by the dropdowns, the HTTP calls and the
 * dialog. The boolean control flags decide which buttons are disabled, and the whole view is built
 * by hand in BuildRenderTree and two fragment methods.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http.Headers;
using System.IO;
using OfficeOpenXml;

using System;
using System.Net.Http.Json;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Security.Claims;
using Radzen;
using Microsoft.JSInterop;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using JalnoVo.Client.Pages;
using Radzen.Blazor;
using static JalnoVo.Client.Helpers.IJSExtensions;

namespace JalnoVo.Client.Pages.Welvilix
{
    /// <summary>
    /// Only authorized users reach this route, and there is no markup template, so BuildRenderTree
    /// and its two fragment methods are the entire view.
    /// </summary>
    [Authorize()]
    [Microsoft.AspNetCore.Components.RouteAttribute("/welvilix")]
    public class Welvilix : ComponentBase, IDisposable
    {
        /// <summary>
        /// Supplied by an ancestor authentication cascade; Usuario awaits it to read the signed-in
        /// principal.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private DialogService dialogService { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// This runtime is the one the message and confirm helpers are called on throughout the
        /// page.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// Every server call uses a relative path on this client. GetFromJsonAsync throws on a
        /// non-success status, so a failed load surfaces as an exception in whichever handler
        /// awaited it.
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Filled by CargarInfoUsuario. Element 0's PaisUsuario is the country used to load units,
        /// so at least one entry must be present before CargarUnidades runs.
        /// </summary>
        private List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        /// <summary>
        /// Starts true so that the first render, which happens while the connection check is still
        /// awaited, shows only the spinner.
        /// </summary>
        private bool loading = true;
        private string user = "";
        /// <summary>
        /// Replaced wholesale by the server's response; a Valida value of 1 is the only case that
        /// lets initialization go on.
        /// </summary>
        private Conexion valida = new Conexion();
        

        /// <summary>
        /// Fetches the units for a country and swaps the bound list. The dropdown picks up the new
        /// list on the next render.
        /// </summary>
        private async Task CargarUnidades(string pPais)
        {
            var unds = await Http.GetFromJsonAsync<List<Unidad>>("Unidad/GetUnidadesNegocio?pais=" + pPais);

            unidades = unds;
        }


        private List<Unidad> unidades { get; set; } = new List<Unidad>();
        private List<Proveedor> proveedores { get; set; } = new List<Proveedor>();
        private List<ArchivoProveedor> archivosProveedor { get; set; } = new List<ArchivoProveedor>();
        private List<EstadoProveedor> estadosProveedor { get; set; } = new List<EstadoProveedor>();
        private List<Proveedor> proveedorSeleccionado { get; set; } = new List<Proveedor>();

        /// <summary>
        /// While loading is true, a render shows only the spinner and hides both dropdowns, so the
        /// provider list cannot be used half-loaded.
        /// </summary>
        private async Task CargarProveedores(string pUnidad)
        {
            loading = true;
            var provs = await Http.GetFromJsonAsync<List<Proveedor>>("Proveedor/GetTodoProveedor?unidad=" + pUnidad);

            proveedores = provs;

            loading = false;
        }
        /// <summary>
        /// Fetches the files for one provider within one unit, using the NIT as the provider key.
        /// Both the provider change and the dialog's close event call this method.
        /// </summary>
        private async Task CargarArchivosProveedor(string pNit, string pUnidad)
        {
            var archivos = await Http.GetFromJsonAsync<List<ArchivoProveedor>>("Proveedor/GetArchivosProveedor?nit=" + pNit + "&unidad=" + pUnidad);

            archivosProveedor = archivos;
        }

        /// <summary>
        /// Fetches the state list for the provider's current state; DetalleProveedor binds it to
        /// the state dropdown by name and code.
        /// </summary>
        private async Task CargarEstadosProveedor(string pEstadoActual)
        {
            var archivos = await Http.GetFromJsonAsync<List<EstadoProveedor>>("Proveedor/GetTodoEstadosProveedor?estadoActual=" + pEstadoActual);

            estadosProveedor = archivos;
        }


        /// <summary>
        /// Builds the path from the current provider, the new state and the current unit. For
        /// example, 900123, -1 and U01 give Proveedor/PostActualizarEstadoProveedor/900123/-1/U01.
        /// The body is the literal "ok". The raw HttpResponseMessage is returned as an object, and
        /// the caller checks its status.
        /// </summary>
        private async Task<object> ActualizarEstadoProveedor(string pEstado)
        {
            return await Http.PostAsJsonAsync("Proveedor/PostActualizarEstadoProveedor/" + proveedorCode + "/" + pEstado + "/" + unidadCode, "ok");
        }

        /// <summary>
        /// The order of these steps is required. The connection must pass first, the user name must
        /// exist before the user's info can be fetched, and that info supplies the country for the
        /// units.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();

            if (valida.Valida == 1)
            {
                // Clearing the flag here makes the next render show the form instead of the
                // spinner.
                loading = false;

                await Usuario();
                await CargarInfoUsuario(user);
                // Reads the first user-info entry. An empty list throws here, so the units are not
                // loaded and the handlers below are not attached.
                await CargarUnidades(usuarioInfo[0].PaisUsuario);


                // The dialog handlers are attached only when the connection is valid, so Close
                // never reloads files on a page that failed the check. Dispose removes them when
                // the page is left.
                dialogService.OnOpen += Open;
                dialogService.OnClose += Close;

            }
            else
            {
                // With a failed check the form still renders, but unidades stays empty and no
                // dialog handlers are attached.
                loading = false;
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", TipoMensajeSweetAlert.info);
            }

        }

        /// <summary>
        /// Sets user from the cascaded authentication state: the identity's name when
        /// authenticated, otherwise an empty string.
        /// </summary>
        private async Task Usuario()
        {

            var authState = await authenticationState;
            ClaimsPrincipal usuario = authState.User;

            if (usuario.Identity.IsAuthenticated)
            {
                Console.WriteLine(usuario.Identity.Name);
                user = usuario.Identity.Name;

            }
            else
            {
                Console.WriteLine("nada");
                user = "";

            }
        }

        /// <summary>
        /// Removing a delegate that was never added is a no-op for C# events, so this is also
        /// correct after a failed connection check.
        /// </summary>
        public void Dispose()
        {
            dialogService.OnOpen -= Open;
            dialogService.OnClose -= Close;
        }

        /// <summary>
        /// The user name is escaped before it goes into the query string. For example, DOMAIN\jdoe
        /// is sent as DOMAIN%5Cjdoe.
        /// </summary>
        private async Task CargarInfoUsuario(string pUsuario)
        {
            var info = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));

            usuarioInfo = info;
        }


        /// <summary>
        /// Asks the server to check the connection for the named data source. The returned object
        /// replaces valida, which OnInitializedAsync then tests.
        /// </summary>
        private async Task ValidarConexion()
        {
            var val = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=Welvilix.Data");
            valida = val;
        }

        /// <summary>
        /// async void matches the dialog service's event delegate, and nothing awaits it.
        /// InvokeAsync moves StateHasChanged onto the renderer's context, because the event is
        /// raised outside Blazor's own event pipeline.
        /// </summary>
        async void Open(string title, Type type, Dictionary<string, object> parameters, DialogOptions options)
        {

            await InvokeAsync(() =>
            {
                StateHasChanged();
            });

        }

        /// <summary>
        /// Runs on every dialog close, whatever the result, and reloads the files for whichever
        /// provider and unit are current at that moment.
        /// </summary>
        async void Close(dynamic result)
        {
            //2023-12-19 eso recargar el numero de Archivos para el Proveedor
            archivosProveedor.Clear();
            // The list is emptied first, so if the reload throws, the grid shows no rows rather
            // than the old ones.
            await CargarArchivosProveedor(proveedorCode, unidadCode);
            

            // A re-render is needed here because a service event does not trigger one
            // automatically.
            await InvokeAsync(() =>
            {
                StateHasChanged();
            }
            );
        }


        /// <summary>
        /// Opens ModalArchivo with both codes as parameters; for example, its title reads "Nit
        /// Proveedor 900123 Unidad U01". When the dialog closes, the Close handler reloads the file
        /// list.
        /// </summary>
        public async Task OpenArchivos()
        {
            await dialogService.OpenAsync<ModalArchivo>($"Nit Proveedor {proveedorCode} Unidad {unidadCode}",
            new Dictionary<string, object>(){{ "proveedorCode", proveedorCode }, { "unidadCode", unidadCode }},
            new DialogOptions(){Width = "700px",Height = "530px" });

        }

        /// <summary>
        /// Gates the upload button on the selected provider's state and needs proveedorSeleccionado
        /// to hold at least one entry. A "Suspendido" provider gets an error alert and a disabled
        /// button. Any other state enables the button.
        /// </summary>
        public async Task ValidarUpload()
        {
            if (proveedorSeleccionado[0].EstadoProveedor == "Suspendido")
            {
                await shownOkFail("El Proveedor tiene el estado " + proveedorSeleccionado[0].EstadoProveedor + ", no es posible agregar más archivos", "fail");
                controlBotonCarga = true;
            }
            else
            {
                controlBotonCarga = false;
            }

        }

        /// <summary>
        /// Shows a warning message with a separate title and description.
        /// </summary>
        private async Task shown(string titulo, string descripcion)
        {
            await JS.MostrarMensaje(titulo, descripcion, TipoMensajeSweetAlert.warning);
        }

        /// <summary>
        /// Maps tipo to an alert type: "success" to success and "fail" to error, both with last
        /// argument 1, and "ayuda" to error with last argument 2. Any other tipo shows nothing. The
        /// same text serves as both the title and the body.
        /// </summary>
        private async Task shownOkFail(string titulo, string tipo)
        {
            if (tipo == "success")
            {
                await JS.Confirm(titulo, titulo, TipoMensajeSweetAlert.success, 1);
            }

            if (tipo == "fail")
            {

                await JS.Confirm(titulo, titulo, TipoMensajeSweetAlert.error, 1);
            }

            if (tipo == "ayuda")
            {
                await JS.Confirm(titulo, titulo, TipoMensajeSweetAlert.error, 2);
            }



        }

        /// <summary>
        /// Handles a new unit choice. Everything that depends on the old unit is dropped before
        /// anything is loaded, so the provider list, detail card and file grid never show data from
        /// the previous unit.
        /// </summary>
        private async Task ValorUnidadCambiada()
        {
            proveedores.Clear();
            proveedorSeleccionado.Clear();
            archivosProveedor.Clear();

            

            // "NADA" is the starting value meaning no unit has been chosen; in that case the lists
            // stay empty.
            if (unidadCode != "NADA")
            {
                await CargarUnidades(usuarioInfo[0].PaisUsuario);


                loading = true;
                await CargarProveedores(unidadCode);
                loading = false;

                // All three buttons start disabled for the new unit and are only re-enabled by
                // provider-level logic.
                controlBotonCarga = true;
                controlBotonEstado = true;
                controlBotonLista = true;

                // An empty provider list leaves the provider dropdown empty and shows an
                // informational message.
                if (proveedores.Count == 0)
                {
                    await JS.MostrarMensaje("Información", "No hay Proveedores disponibles para la unidad de negocio", TipoMensajeSweetAlert.info);

                }

            }

            

        }

        /// <summary>
        /// Handles a new provider choice. The state dropdown is always reset to "NADA" and Cambiar
        /// Estado is disabled. A cleared or "NADA" selection skips the loads, leaving the files and
        /// states empty.
        /// </summary>
        private async Task ValorProveedorCambiado()
        {
            archivosProveedor.Clear();
            estadosProveedor.Clear();
            estadoSelProveedor = "NADA";
            controlBotonEstado = true;


            if (!string.IsNullOrEmpty(proveedorCode) && proveedorCode != "NADA")
            {
                
                await CargarArchivosProveedor(proveedorCode, unidadCode);

                // Picks the provider record by NIT from the loaded list. Element 0 is read next,
                // so the chosen code must exist in proveedores.
                proveedorSeleccionado = proveedores.Where(o => o.IdNitCc == proveedorCode).ToList();

                // The Validar button is enabled for any state except "Suspendido".
                if(proveedorSeleccionado[0].EstadoProveedor != "Suspendido")
                {
                    controlBotonLista = false;
                }
                else
                {
                    controlBotonLista = true;
                }

                // The state list depends on the provider's current state, so it is fetched after
                // the selection is resolved.
                await CargarEstadosProveedor(proveedorSeleccionado[0].EstadoProveedor);

                // With no files, ValidarUpload is not called here, so the upload button keeps its
                // earlier value, which is disabled after a unit change. It is re-evaluated when
                // the user switches to the Documentos tab.
                if (archivosProveedor.Count == 0)
                {
                    controlTab = true;
                    await JS.MostrarMensaje("Información", "No hay Archivos para el Proveedor seleccionado", TipoMensajeSweetAlert.info);
                }
                else
                {
                    controlTab = false;
                    await ValidarUpload();
                }
            }
        }

        /// <summary>
        /// Enables Cambiar Estado only when estadoSelProveedor reads "NADA" as the selected item
        /// changes. Any other value leaves controlBotonEstado as it is.
        /// </summary>
        private void ValorEstadoCambiado()
        {
            if (estadoSelProveedor == "NADA")
            {
                controlBotonEstado = false;
            }
        }

        /// <summary>
        /// Shared by both buttons after a confirm dialog. "estado" sends the state code chosen in
        /// the dropdown, and any other origin, such as "vencimiento" from Validar, sends "-1". On
        /// success the page reloads the providers, reruns the provider-change logic and re-selects
        /// the provider, so that the detail card, state list and files reflect the update.
        /// </summary>
        private async Task ActualizarEstadoProveedorSeleccionado(string origen)
        {
            

            if (await JS.Confirm("Confirmar", "Esta seguro de actualizar el estado del Proveedor?", TipoMensajeSweetAlert.question, 0))
            {
                string nuevoEstado = "";

                if (origen == "estado")
                {
                    nuevoEstado = estadoSelProveedor;
                }
                else
                {
                    nuevoEstado = "-1";
                }

                // The success message below is shown only when the server accepted the update.
                x = await ActualizarEstadoProveedor(nuevoEstado);
                // x is dynamic and holds the boxed response, so it is cast back to read the
                // status.
                if (!((HttpResponseMessage)x).IsSuccessStatusCode)
                {
                    await shownOkFail("No se actualizó el " + origen + " del Proveedor", "fail");
                    return;
                }

                // Providers must be reloaded before ValorProveedorCambiado runs, because that
                // method filters this list to find the updated record and reads its new state to
                // fetch the state list.
                proveedores.Clear();
                await CargarProveedores(unidadCode);
                await ValorProveedorCambiado();

                proveedorSeleccionado = proveedores.Where(o => o.IdNitCc == proveedorCode).ToList();


                // Forces a render before the success alert is awaited; otherwise the updated
                // details would only appear after the user dismisses the alert.
                await InvokeAsync(() => { StateHasChanged(); });

                await shownOkFail("Se actualizó el " + origen + " del Proveedor", "success");

                
            }

        }



       
        string ayuda = "";
        string ayuda1 = @"
<ul style='text-align:justify!important'>
    <li>Debe seleccionar la unidad de Negocio y posteriormente el marcador</li>
    <li>La aplicación le informará si hay movimientos o no disponibles de acuerdo a su selección</li>
    <li>En la Grilla Maestra(arriba) encontrará la información agrupada por proveedor para su pago</li>
    <li>En la Grilla Detallada(abajo) econtrará los movimientos detallados por proveedor seleccionado.Para ver esta información, haga click sobre una de la celdas de la Grilla Maestra del proveedor que desee.</li>
    <li>Si en la Grilla Maestra hay filas marcadas con un icon de Advertencia, deberá atender estas alertas antes de continuar</li>
    <li>Si no hay Advertencias, haga click sobre la pestaña Generar Dispersión donde derberá seleccionar la cuenta dispersora y a continuación haga click sobre Generar Elrinix</li>
    <li>Existe la posibilidad de generar los Movimientos en Excel.Haga Click sobre el Botón que desee.</li>
</ul>";
        /// <summary>
        /// Today's local date at midnight, taken when the component is created.
        /// </summary>
        public DateTime MinDate { get; set; } = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        public DateTime? valorFecha { get; set; } = DateTime.Now;

        /// <summary>
        /// "NADA" means nothing has been selected yet. Handlers compare against it before making
        /// any server call.
        /// </summary>
        private string unidadCode = "NADA";
        private string proveedorCode = "NADA";
        private string estadoSelProveedor = "NADA";

        /// <summary>
        /// Holds the most recent state-update response.
        /// </summary>
        dynamic x;
        /// <summary>
        /// Each of these three flags feeds a button's Disabled attribute, so true means the button
        /// cannot be clicked.
        /// </summary>
        bool controlBotonCarga = true;
        bool controlBotonEstado = true;
        bool controlBotonLista = true;
        bool controlTab = true;
        bool allowRowSelectOnRowClic = true;

        /// <summary>
        /// The spinner branch returns early, so nothing else renders while loading. Sequence
        /// numbers mark each source position for Blazor's diff; they must stay constant and unique
        /// per position, and reusing or reordering them makes the renderer mismatch frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div><h1>Gestión de Proveedores</h1></div>");

            if (loading)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "row justify-content-center");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(5, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenImage>(6);
                builder.AddAttribute(7, "Path", "img/loading-11.gif");
                builder.AddAttribute(8, "Style", "width:100px;");
                builder.CloseComponent();
                builder.AddMarkupContent(9, "\r\n                ");
                builder.AddMarkupContent(10, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row justify-content-center");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-md-9");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "card");
            builder.AddMarkupContent(17, "<div class=\"card-header\">\r\n                        Parámetros de Selección\r\n                    </div>\r\n                    ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card-body");

            builder.OpenElement(20, "div");
            builder.AddMarkupContent(21, "<label class=\"col-form-label\">Unidad de Negocio</label>\r\n                            ");
            builder.OpenComponent<RadzenDropDown<string>>(22);
            builder.AddAttribute(23, "Placeholder", "Seleccione Unidad de Negocio");
            builder.AddAttribute(24, "AllowFiltering", true);
            // The dropdown's values are the units' BuCode strings, written into unidadCode through
            // the ValueChanged callback.
            builder.AddAttribute(25, "Data", (System.Collections.IEnumerable)unidades);
            builder.AddAttribute(26, "ValueProperty", "BuCode");
            builder.AddAttribute(27, "TextProperty", "BuNameConcat");
            builder.AddAttribute(28, "Style", "margin-bottom: 10px; width:100%");
            builder.AddAttribute(29, "Change", EventCallback.Factory.Create<object>(this, args => ValorUnidadCambiada()));
            builder.AddAttribute(30, "AllowClear", true);
            builder.AddAttribute(31, "Value", (object)unidadCode);
            // ValueChanged writes the selection into the field, and ValueExpression identifies
            // that field for the component's binding.
            builder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => unidadCode = value));
            builder.AddAttribute(33, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => unidadCode));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(34, "\r\n                        ");
            builder.OpenElement(35, "div");
            builder.AddMarkupContent(36, "<label class=\"col-form-label\">Proveedores</label>\r\n                            ");
            builder.OpenComponent<RadzenDropDown<string>>(37);
            builder.AddAttribute(38, "AllowFiltering", true);
            // Virtualization renders only the visible rows of a long provider list.
            builder.AddAttribute(39, "AllowVirtualization", true);
            builder.AddAttribute(40, "Placeholder", "Seleccione Proveedor");
            builder.AddAttribute(41, "Data", (System.Collections.IEnumerable)proveedores);
            builder.AddAttribute(42, "ValueProperty", "IdNitCc");
            builder.AddAttribute(43, "TextProperty", "NombreProveedorConcat");
            builder.AddAttribute(44, "Style", " margin-bottom: 10px; width:100%");
            builder.AddAttribute(45, "Change", EventCallback.Factory.Create<object>(this, args => ValorProveedorCambiado()));
            builder.AddAttribute(46, "AllowClear", true);
            builder.AddAttribute(47, "Value", (object)proveedorCode);
            builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => proveedorCode = value));
            builder.AddAttribute(49, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => proveedorCode));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(50, "<br>\r\n            ");
            builder.OpenElement(51, "div");
            builder.OpenComponent<RadzenTabs>(52);
            // In client mode every tab's content is rendered up front, so the Documentos content
            // exists before it is shown. This is why the upload check runs when the tab changes.
            builder.AddAttribute(53, "RenderMode", TabRenderMode.Client);
            // Radzen 11 sets its own onclick on the tab button over the item's attributes, so the click
            // on Documentos (index 1) is taken here, before the tab changes.
            builder.AddAttribute(156, "CanChange", EventCallback.Factory.Create<TabsCanChangeEventArgs>(this, args => args.NewIndex == 1 ? ValidarUpload() : Task.CompletedTask));
            // Información is always present. Documentos is added only while a provider is
            // selected, which guarantees that ValidarUpload's read of element 0 has an entry when
            // tab index 1 is chosen.
            builder.AddAttribute(54, "Tabs", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<RadzenTabsItem>(55);
                tabs.AddAttribute(56, "Text", "Información");
                tabs.AddAttribute(57, "ChildContent", (RenderFragment)(contenido =>
                {
                    contenido.OpenComponent<RadzenCard>(58);
                    contenido.AddAttribute(59, "Style", "margin-bottom: 20px;");
                    contenido.AddAttribute(60, "ChildContent", (RenderFragment)DetalleProveedor);
                    contenido.CloseComponent();
                }));
                tabs.CloseComponent();

                if (proveedorSeleccionado.Count > 0)
                {
                    tabs.OpenComponent<RadzenTabsItem>(154);
                    tabs.AddAttribute(155, "Text", "Documentos");
                    tabs.AddAttribute(157, "ChildContent", (RenderFragment)DocumentosProveedor);
                    tabs.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the upload button and, only when files are loaded, a paged, sortable and
        /// filterable grid of them.
        /// </summary>
        private void DocumentosProveedor(RenderTreeBuilder builder)
        {
            builder.OpenElement(158, "div");
            builder.AddAttribute(159, "class", "row");
            builder.OpenElement(160, "div");
            builder.AddAttribute(161, "class", "card");
            builder.AddAttribute(162, "style", "width:100%");

            builder.OpenElement(163, "div");
            builder.AddAttribute(164, "class", "card-header");
            builder.OpenComponent<RadzenButton>(165);
            builder.AddAttribute(166, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(167, "Text", "Subir Archivo(s)");
            // Opening the upload dialog ends, when closed, in the Close handler, which refreshes
            // archivosProveedor.
            builder.AddAttribute(168, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, OpenArchivos));
            builder.AddAttribute(169, "Icon", "auto_awesome_motion");
            // controlBotonCarga is true after a unit change or for a "Suspendido" provider, so
            // uploads stay blocked in those cases.
            builder.AddAttribute(170, "Disabled", controlBotonCarga);
            builder.CloseComponent();
            builder.CloseElement();

            if (archivosProveedor.Count > 0)
            {
                builder.OpenElement(171, "div");
                builder.AddAttribute(172, "class", "card-body");
                builder.OpenComponent<RadzenDataGrid<ArchivoProveedor>>(173);
                builder.AddAttribute(174, "ColumnWidth", "200px");
                builder.AddAttribute(175, "AllowFiltering", true);
                builder.AddAttribute(176, "AllowPaging", true);
                builder.AddAttribute(177, "PageSize", 10);
                builder.AddAttribute(178, "AllowSorting", true);
                builder.AddAttribute(179, "Data", (IEnumerable<ArchivoProveedor>)archivosProveedor);
                builder.AddAttribute(180, "AllowRowSelectOnRowClick", allowRowSelectOnRowClic);
                builder.AddAttribute(181, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<ArchivoProveedor>>(182);
                    columnas.AddAttribute(183, "Width", "100px");
                    columnas.AddAttribute(184, "Property", "NombreArchivo");
                    columnas.AddAttribute(185, "Title", "Nombre Archivo");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<ArchivoProveedor>>(187);
                    columnas.AddAttribute(188, "Width", "100px");
                    columnas.AddAttribute(189, "Property", "IdProveedor");
                    columnas.AddAttribute(190, "Title", "NIT");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<ArchivoProveedor>>(192);
                    columnas.AddAttribute(193, "Width", "100px");
                    columnas.AddAttribute(194, "Property", "IdCategoria");
                    columnas.AddAttribute(195, "Title", "Categoria");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<ArchivoProveedor>>(197);
                    columnas.AddAttribute(198, "Width", "100px");
                    columnas.AddAttribute(199, "Property", "IdEstado");
                    columnas.AddAttribute(200, "Title", "Estado");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<ArchivoProveedor>>(202);
                    columnas.AddAttribute(203, "Width", "100px");
                    columnas.AddAttribute(204, "Property", "Unidad");
                    columnas.AddAttribute(205, "Title", "Unidad de Negocio");
                    columnas.CloseComponent();

                    columnas.OpenComponent<RadzenDataGridColumn<ArchivoProveedor>>(207);
                    columnas.AddAttribute(208, "Width", "100px");
                    columnas.AddAttribute(209, "Property", "RutaArchivo");
                    columnas.AddAttribute(210, "Title", "Hyper");
                    // The column sorts and filters on RutaArchivo, but the link points at
                    // RutaUrlArchivo; a null URL gives an empty href. The file opens in a new
                    // browser tab.
                    columnas.AddAttribute(211, "Template", (RenderFragment<ArchivoProveedor>)(data => enlace =>
                    {
                        enlace.OpenElement(212, "a");
                        enlace.AddAttribute(213, "href", data.RutaUrlArchivo ?? "");
                        enlace.AddAttribute(214, "target", "_blank");
                        enlace.OpenComponent<RadzenIcon>(215);
                        enlace.AddAttribute(216, "Icon", "attach_file");
                        enlace.CloseComponent();
                        enlace.CloseElement();
                    }));
                    columnas.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders nothing until a provider is selected. After that it shows the first selected
        /// record's fields, the state dropdown with Cambiar Estado, and the Validar button.
        /// </summary>
        private void DetalleProveedor(RenderTreeBuilder builder)
        {
            if (proveedorSeleccionado.Count > 0)
            {
                var proveedor = proveedorSeleccionado[0];

                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "card");

                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "card-header");
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "row justify-content-center");
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "col-md-4");
                builder.AddMarkupContent(69, "\r\n                                                    Estado del Proveedor: ");
                builder.OpenElement(70, "h2");
                // AddContent writes the value as encoded text, unlike the AddMarkupContent calls,
                // which insert raw markup.
                builder.AddContent(71, proveedor.EstadoProveedor);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(72, "\r\n                                                ");
                builder.OpenElement(73, "div");
                builder.AddAttribute(74, "class", "col-md-4");
                builder.AddMarkupContent(75, "\r\n                                                    Fecha de Vigencia: ");
                builder.OpenElement(76, "h2");
                builder.AddContent(77, proveedor.VencimientoProveedor);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(78, "\r\n                                        ");
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "card-body");
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "row");

                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "col-md-3");
                builder.AddMarkupContent(85, "<div>Proveedor:</div>\r\n                                                    ");
                builder.OpenElement(86, "b");
                builder.AddContent(87, proveedor.NombreProveedor);
                builder.CloseElement();
                builder.AddMarkupContent(88, "\r\n                                                    ");
                builder.AddMarkupContent(89, "<div style=\"margin-top:20px\">Identificación:</div>\r\n                                                    ");
                builder.OpenElement(90, "b");
                builder.AddContent(91, proveedor.IdNitCc);
                builder.CloseElement();
                builder.AddMarkupContent(92, "\r\n                                                    <br>\r\n                                                    ");
                builder.AddMarkupContent(93, "<div style=\"margin-top:20px\">Estado para Compras:</div>\r\n                                                    ");
                builder.OpenElement(94, "b");
                builder.AddContent(95, proveedor.EstadoProveedor2);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(96, "\r\n                                                ");
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "col-md-3");
                builder.AddMarkupContent(99, "<div>Dirección:</div>\r\n                                                    ");
                builder.OpenElement(100, "b");
                builder.AddContent(101, proveedor.Direccion1Proveedor);
                builder.CloseElement();
                builder.AddMarkupContent(102, "\r\n                                                    ");
                builder.AddMarkupContent(103, "<div style=\"margin-top:20px\">Pais:</div>\r\n                                                    ");
                builder.OpenElement(104, "b");
                builder.AddContent(105, proveedor.PaisProveedor);
                builder.CloseElement();
                builder.AddMarkupContent(106, "\r\n                                                    ");
                builder.AddMarkupContent(107, "<div style=\"margin-top:20px\">Departamento:</div>\r\n                                                    ");
                builder.OpenElement(108, "b");
                builder.AddContent(109, proveedor.ProvinciaProveedor);
                builder.CloseElement();
                builder.AddMarkupContent(110, "\r\n                                                    ");
                builder.AddMarkupContent(111, "<div style=\"margin-top:20px\">Teléfono:</div>\r\n                                                    ");
                builder.OpenElement(112, "b");
                builder.AddContent(113, proveedor.TelefonoProveedor);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(114, "\r\n                                                ");
                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "class", "col-md-6");

                builder.OpenElement(117, "div");
                builder.AddAttribute(118, "class", "row");
                builder.OpenElement(119, "div");
                builder.AddAttribute(120, "class", "col-md-6");
                builder.OpenComponent<RadzenDropDown<string>>(121);
                builder.AddAttribute(122, "AllowClear", true);
                // Items come from estadosProveedor. The shown text is NombreEstadoProveedor, and
                // the chosen CodigoEstadoProveedorSS is written into estadoSelProveedor.
                builder.AddAttribute(123, "Data", (System.Collections.IEnumerable)estadosProveedor);
                builder.AddAttribute(124, "TextProperty", "NombreEstadoProveedor");
                builder.AddAttribute(125, "ValueProperty", "CodigoEstadoProveedorSS");
                builder.AddAttribute(126, "SelectedItemChanged", EventCallback.Factory.Create<object>(this, args => ValorEstadoCambiado()));
                builder.AddAttribute(127, "Style", "width:100%");
                builder.AddAttribute(128, "Value", (object)estadoSelProveedor);
                builder.AddAttribute(129, "ValueChanged", EventCallback.Factory.Create<string>(this, value => estadoSelProveedor = value));
                builder.AddAttribute(130, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => estadoSelProveedor));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(131, "\r\n                                                        ");
                builder.OpenElement(132, "div");
                builder.AddAttribute(133, "class", "col-md-6");
                builder.OpenComponent<RadzenButton>(134);
                builder.AddAttribute(135, "ButtonStyle", ButtonStyle.Secondary);
                builder.AddAttribute(136, "Style", "width:100%;");
                builder.AddAttribute(137, "Text", "Cambiar Estado");
                // The "estado" origin sends the dropdown's chosen code as the new state.
                builder.AddAttribute(138, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ActualizarEstadoProveedorSeleccionado("estado")));
                builder.AddAttribute(139, "Icon", "update");
                builder.AddAttribute(140, "Disabled", controlBotonEstado);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(141, "\r\n                                                    ");
                builder.OpenElement(142, "div");
                builder.AddAttribute(143, "class", "row");
                builder.AddMarkupContent(144, "<div class=\"col-md-6\">\r\n                                                            Fecha de Vigencia\r\n                                                        </div>\r\n                                                        ");
                builder.OpenElement(145, "div");
                builder.AddAttribute(146, "class", "col-md-6");
                builder.OpenComponent<RadzenButton>(147);
                builder.AddAttribute(148, "ButtonStyle", ButtonStyle.Secondary);
                builder.AddAttribute(149, "Style", "width:100%;");
                builder.AddAttribute(150, "Text", "Validar");
                // This origin is not "estado", so the update sends "-1" as the state segment.
                builder.AddAttribute(151, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ActualizarEstadoProveedorSeleccionado("vencimiento")));
                builder.AddAttribute(152, "Icon", "schedule");
                builder.AddAttribute(153, "Disabled", controlBotonLista);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }



}

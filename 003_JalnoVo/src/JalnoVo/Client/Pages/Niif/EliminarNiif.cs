/*
 * Blazor page for deleting NIIF accounting entries of one period, for the origin and destination
 * units assigned to the user. On start it checks the database connection. If the check passes, it
 * loads the user, the user's info, the active period, the units and the periods that can be
 * deleted, each from a server endpoint. "Consultar" loads the period's movements and shows the
 * "Gestión" tab. From that tab, "Eliminar Movimientos" asks for confirmation, calls
 * DesIntegrarContabilidad for a chosen journal range or for every journal, and then resets the
 * page through CargarUnidadInicial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using JalnoVo;
using JalnoVo.Shared.Niif;
using System.Security.Claims;
using System.Net.Http;
using System.Net.Http.Json;
using Radzen;
using Radzen.Blazor;

namespace JalnoVo.Client.Pages.Niif
{
    /// <summary>
    /// Only authenticated users reach the page at /EliminarNiif, and its markup is built by hand in
    /// BuildRenderTree and RenderGestion instead of a Razor template.
    /// </summary>
    [Authorize]
    [Route("/EliminarNiif")]

    public class EliminarNiif : ComponentBase
    {
        /// <summary>
        /// Thin grey rule placed under each card heading, concatenated into the raw markup blocks.
        /// </summary>
        private const string Separador = "<hr style=\"border: none; background-color: rgba(0,0,0,.08); height: 1px; margin: 1rem 0;\">";

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        HttpClient Http { get; set; }
        /// <summary>
        /// Only index 0 is read, for its PaisUsuario, when CargarUnidadInicial loads the units.
        /// </summary>
        List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        /// <summary>
        /// Filled by Movimientos for the selected period; it feeds the journal dropdowns and the
        /// Min/Max range used when every journal is deleted.
        /// </summary>
        List<Movimiento> movimientosNiif { get; set; } = new List<Movimiento>();
        /// <summary>
        /// Data of the period dropdown, bound through the PERIOD property for both value and text.
        /// </summary>
        List<Periodo> periodosIniciales { get; set; } = new List<Periodo>();
        List<PeriodoActivo> periodoActivo { get; set; } = new List<PeriodoActivo>();
        /// <summary>
        /// Only the first unit is used, for its code and for the origin and destination names shown
        /// in the header.
        /// </summary>
        List<Unidad> unidades { get; set; } = new List<Unidad>();
        List<LogElrinix> logs { get; set; } = new List<LogElrinix>();

        /// <summary>
        /// Filled by Eliminar; GenerarEliminacion treats Codigo 0 in the first element as success.
        /// </summary>
        List<Insercion> resultado { get; set; } = new List<Insercion>();

        /// <summary>
        /// Overwritten from the first unit's BuCode; a null value there makes CargarUnidadInicial
        /// show the "no parameters" message and keep the controls disabled.
        /// </summary>
        string unidadCode = "NADA";
        string unidadCodeDestino = "NADA";
        string nombreUnidadOrigen = "";
        string nombreUnidadDestino = "";
        /// <summary>
        /// True hides the tab; BuildRenderTree renders the RadzenTabs only when this is false.
        /// </summary>
        bool habilitarTab = true;
        /// <summary>
        /// True disables the period dropdown.
        /// </summary>
        bool habilitarFechaInicial = true;
        /// <summary>
        /// True disables the "Consultar" button.
        /// </summary>
        bool habilitarBoton = true;
        bool habilitarBotonTran = true;
        bool habilitarBotonElim = true;
        bool disabled = true;
        /// <summary>
        /// Zero means no period is selected, and Movimientos refuses to query in that case.
        /// </summary>
        int valorPeriodoInicial;
        int valorPeriodoFinal;
        /// <summary>
        /// Journal range chosen in the tab; Movimientos resets both ends to 0 before each query, so
        /// the user must choose them again.
        /// </summary>
        int valorDiarioInicial;
        int valorDiarioFinal = 999999999;
        /// <summary>
        /// Filled by ValidarConexion; only Valida == 1 lets OnInitializedAsync go on loading data.
        /// </summary>
        Conexion valida = new Conexion();
        private string user = "";
        /// <summary>
        /// Starts true so the first render shows the spinner; each loader sets it to true and then
        /// back to false when its request returns.
        /// </summary>
        bool loading = true;

        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }

        /// <summary>
        /// The top row holds two cards: units plus the period selector, and the active period.
        /// Below them, the tab is shown only once movements are loaded. Sequence numbers are fixed
        /// literals per call site, as the render tree diff needs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div><h1>Eliminación Transferencia NIIF</h1></div>\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row justify-content-center");
            // While a request is pending, a spinner and a "validating connection" heading take the
            // place of both cards.
            if (loading)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(7, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenImage>(8);
                builder.AddAttribute(9, "Path", "img/loading-11.gif");
                builder.AddAttribute(10, "Style", "width:100px;");
                builder.CloseComponent();
                builder.AddMarkupContent(11, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "row");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "col-md-6");
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "card");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "card-body");
                builder.AddMarkupContent(20, "<div class=\"row\"><div class=\"col\"><b>Unidad Origen</b>" + Separador + "</div>"
                    + "<div class=\"col\"><b>Unidad Destino</b>" + Separador + "</div></div>");
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "row");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "col");
                builder.OpenElement(25, "h4");
                builder.AddAttribute(26, "class", "mb-0");
                builder.AddContent(27, nombreUnidadOrigen);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "col");
                builder.OpenElement(30, "h4");
                builder.AddAttribute(31, "class", "mb-0");
                builder.AddContent(32, nombreUnidadDestino);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "card-footer");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "row");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "col-md-6");
                // The selected period is only stored here; nothing is queried until "Consultar"
                // runs Movimientos.
                builder.OpenComponent<RadzenDropDown<int>>(39);
                builder.AddAttribute(40, "Placeholder", "Seleccione...");
                builder.AddAttribute(41, "AllowFiltering", true);
                builder.AddAttribute(42, "Data", periodosIniciales);
                builder.AddAttribute(43, "ValueProperty", "PERIOD");
                builder.AddAttribute(44, "TextProperty", "PERIOD");
                builder.AddAttribute(45, "Disabled", habilitarFechaInicial);
                builder.AddAttribute(46, "AllowClear", true);
                // Focusing the dropdown hides the tab, so a newly picked period cannot be deleted
                // with movements loaded for the previous one.
                builder.AddAttribute(47, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, mostrarTab));
                // Value, ValueChanged and ValueExpression together make the two-way binding to
                // valorPeriodoInicial.
                builder.AddAttribute(48, "Value", (object)valorPeriodoInicial);
                builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { valorPeriodoInicial = value; }));
                builder.AddAttribute(50, "ValueExpression", (Expression<Func<int>>)(() => valorPeriodoInicial));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "col-md-6");
                builder.OpenComponent<RadzenButton>(53);
                builder.AddAttribute(54, "ButtonStyle", ButtonStyle.Secondary);
                builder.AddAttribute(55, "Text", "Consultar");
                builder.AddAttribute(56, "Icon", "search");
                builder.AddAttribute(57, "Disabled", habilitarBoton);
                builder.AddAttribute(58, "Style", "margin-bottom:20px");
                // Runs Movimientos, which validates the period and loads its movements.
                builder.AddAttribute(59, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Movimientos));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "col-md-6");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "card");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "card-body");
                builder.AddMarkupContent(66, "<div class=\"row\"><div class=\"col\"><b>Período Activo</b>" + Separador + "</div>"
                    + "<div class=\"col\"><b>Período Inicio</b>" + Separador + "</div>"
                    + "<div class=\"col\"><b>Período Final</b>" + Separador + "</div></div>");
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "row");
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "col");
                builder.OpenElement(71, "h4");
                builder.AddAttribute(72, "class", "mb-0");
                // Index 0 is read only when CargarPeriodoActivo returned a row; otherwise the
                // values stay empty, as when the connection check fails.
                builder.AddContent(73, periodoActivo.Count > 0 ? (object)periodoActivo[0].CURRENT_PERD : null);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "col");
                builder.OpenElement(76, "h4");
                builder.AddAttribute(77, "class", "mb-0");
                builder.AddContent(78, periodoActivo.Count > 0 ? (object)periodoActivo[0].OPEN_PERD_FROM : null);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(79, "div");
                builder.AddAttribute(80, "class", "col");
                builder.OpenElement(81, "h4");
                builder.AddAttribute(82, "class", "mb-0");
                builder.AddContent(83, periodoActivo.Count > 0 ? (object)periodoActivo[0].OPEN_PERD_TO : null);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(84, "<div class=\"row\"><p>&nbsp;</p></div>");
                // Fixed note shown to the user; nothing in this component reads that file.
                builder.AddMarkupContent(85, "<div class=\"row\"><div class=\"col\"><h6 class=\"mb-0\">**La configuración de Origen y Destino, se encuentra en el archivo config.ini</h6></div></div>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(86, "\r\n<br>");
            // Movimientos sets habilitarTab to false only when the period returned at least one
            // movement.
            if (!habilitarTab)
            {
                builder.OpenComponent<RadzenTabs>(87);
                // Server render mode renders the tab content in Blazor rather than switching it on
                // the client.
                builder.AddAttribute(88, "RenderMode", TabRenderMode.Server);
                builder.AddAttribute(89, "Tabs", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<RadzenTabsItem>(90);
                    tabs.AddAttribute(91, "Text", "Gestión");
                    tabs.AddAttribute(92, "Disabled", habilitarTab);
                    // The only tab's content comes from RenderGestion, a separate fragment with
                    // its own sequence numbers.
                    tabs.AddAttribute(93, "ChildContent", (RenderFragment)RenderGestion);
                    tabs.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.AddMarkupContent(94, "<br>");
        }

        /// <summary>
        /// Builds the tab body with two journal dropdowns, the "all movements" switch and the
        /// delete button. All of it reads the current movimientosNiif and the range fields on each
        /// render.
        /// </summary>
        private void RenderGestion(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-12");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-body");
            builder.AddMarkupContent(6, "<div class=\"row justify-content-center\"><div class=\"col\"><b>Diario Inicial</b></div>"
                + "<div class=\"col\"><b>Diario Final</b></div>"
                + "<div class=\"col\"><b>Todos los Movimientos</b></div></div>");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row justify-content-center");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col");
            builder.OpenComponent<RadzenDropDown<int>>(11);
            builder.AddAttribute(12, "Placeholder", "");
            builder.AddAttribute(13, "AllowFiltering", true);
            // Duplicate journal numbers collapse to one entry, so movements in journals 40, 40 and
            // 41 give the options 40 and 41.
            builder.AddAttribute(14, "Data", movimientosNiif.Select(o => o.JRNAL_NO).Distinct());
            // The switch and both dropdowns share the disabled field, so switching "all" on locks
            // the range pickers.
            builder.AddAttribute(17, "Disabled", disabled);
            builder.AddAttribute(18, "AllowClear", true);
            builder.AddAttribute(19, "Value", (object)valorDiarioInicial);
            builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { valorDiarioInicial = value; }));
            builder.AddAttribute(21, "ValueExpression", (Expression<Func<int>>)(() => valorDiarioInicial));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col");
            builder.OpenComponent<RadzenDropDown<int>>(24);
            builder.AddAttribute(25, "Placeholder", "");
            builder.AddAttribute(26, "AllowFiltering", true);
            builder.AddAttribute(27, "Data", movimientosNiif.Select(o => o.JRNAL_NO).Distinct());
            builder.AddAttribute(30, "Disabled", disabled);
            builder.AddAttribute(31, "AllowClear", true);
            builder.AddAttribute(32, "Value", (object)valorDiarioFinal);
            builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { valorDiarioFinal = value; }));
            builder.AddAttribute(34, "ValueExpression", (Expression<Func<int>>)(() => valorDiarioFinal));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col");
            // Turning the switch on writes true into disabled, which both disables the dropdowns
            // and makes GenerarEliminacion delete every journal.
            builder.OpenComponent<RadzenSwitch>(37);
            builder.AddAttribute(38, "style", "margin-left: 1rem");
            builder.AddAttribute(39, "Value", disabled);
            builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { disabled = value; }));
            builder.AddAttribute(41, "ValueExpression", (Expression<Func<bool>>)(() => disabled));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "card-footer");
            builder.OpenComponent<RadzenButton>(44);
            builder.AddAttribute(45, "ButtonStyle", ButtonStyle.Danger);
            builder.AddAttribute(46, "Text", "Eliminar Movimientos");
            builder.AddAttribute(47, "Icon", "trash");
            builder.AddAttribute(48, "Style", "margin-bottom:20px");
            // The lambda discards the mouse arguments and runs the delete flow.
            builder.AddAttribute(49, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GenerarEliminacion()));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Loads the user's info rows by user name; the name is escaped with Uri.EscapeDataString
        /// before it goes into the query string.
        /// </summary>
        private async Task CargarInfoUsuario(string pUsuario)
        {
            loading = true;
            List<UserInfo> result = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
            usuarioInfo = result;
            loading = false;
        }

        /// <summary>
        /// Asks the server to check the connection to the Elrinix.Data database and stores the
        /// answer for OnInitializedAsync.
        /// </summary>
        private async Task ValidarConexion()
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=Elrinix.Data");
            valida = result;
            loading = false;
        }
                
        /// <summary>
        /// Loads the units for a country code, which is appended to the query string as given.
        /// </summary>
        private async Task CargarUnidades(string pPais)
        {
            loading = true;

            var result = await Http.GetFromJsonAsync<List<Unidad>>("ColgapNiif/GetUnidadesNiif?pais=" + pPais);
            unidades = result;
            loading = false;
        }
       
        private async Task Transferir(string pUnidad, int pFechaInicio, int pFechaFinal, int pPeriodo)
        {
            loading = true;

            var result = await Http.GetFromJsonAsync<List<Insercion>>(string.Format("ColgapNiif/IntegrarContabilidad?unidadOrigen={0}&fechainicio={1}&fechafinal={2}&periodo={3}"
                , pUnidad, pFechaInicio, pFechaFinal, pPeriodo));
            resultado = result;
            loading = false;
        }

        /// <summary>
        /// Sends the journal range in the fechainicio and fechafinal query parameters, along with
        /// the period. The server's result list replaces resultado, which the caller then checks.
        /// </summary>
        private async Task Eliminar(int pFechaInicio, int pFechaFinal, int pPeriodo)
        {
            loading = true;

            var result = await Http.GetFromJsonAsync<List<Insercion>>(string.Format("ColgapNiif/DesIntegrarContabilidad?fechainicio={0}&fechafinal={1}&periodo={2}"
               , pFechaInicio, pFechaFinal, pPeriodo));
            resultado = result;
            loading = false;
        }
        
        /// <summary>
        /// The tipo=eliminar argument asks the server for the periods offered for deletion.
        /// </summary>
        private async Task CargarPeriodos()
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<List<Periodo>>("ColgapNiif/GetPeriodos?tipo=eliminar");
            periodosIniciales = result;
            loading = false;
        }
      
        private async Task CargarPeriodoActivo()
        {
            loading = true;
            // The tipo=destino argument loads the destination's active period; its first row is
            // shown in the second card.
            var result = await Http.GetFromJsonAsync<List<PeriodoActivo>>("ColgapNiif/GetPeriodoActivo?tipo=destino");
            periodoActivo = result;
            loading = false;
        }

        private async Task GetLogElrinix(string pUnidad, string pPlanos)
        {
            loading = true;

            var result = await Http.GetFromJsonAsync<List<LogElrinix>>("Movimiento/GetLogElrinix?unidad=" + pUnidad + "&planos=" + pPlanos);
            logs = result;
            loading = false;
        }
        
        /// <summary>
        /// Each step needs the one before it: the user name for the info, the info for the country,
        /// and the country for the units and periods.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            if (valida.Valida == 1)
            {
                await Usuario();
                await CargarInfoUsuario(user);
                await CargarPeriodoActivo();
                // The active period is loaded before the units. BuildRenderTree shows
                // periodoActivo[0] once loading is false, or nothing when the result is empty.
                await CargarUnidadInicial();
            }
            else
            {
                // On a failed check nothing else is loaded, and the period controls stay disabled
                // from their initial values.
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }

        private async Task shown(string titulo, string descripcion)
        {
            await JS.MostrarMensaje(titulo, descripcion, IJSExtensions.TipoMensajeSweetAlert.warning);
        }
       
        private async Task shownOkFail(string titulo, string tipo)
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

        /*metodo para capturar el name del usuario*/
        private async Task Usuario()
        {
            // Awaits the cascading authentication state and keeps the identity name in user, or an
            // empty string when not authenticated.
            var authState = await authenticationState;
            var userPrincipal = authState.User;
            if (userPrincipal.Identity.IsAuthenticated)
            {

                // Writes the name to the browser console as well as storing it.
                System.Console.WriteLine(userPrincipal.Identity.Name);
                user = userPrincipal.Identity.Name;
            }
            else
            {
                user = "";
            }
        }

        /*Cargue inicial de unidades indicadas por el usuario*/
        private async Task CargarUnidadInicial()
        {
            // Resets every control to disabled and hides the tab before reloading. This puts the
            // page back in its first state after a deletion as well as on start.
            habilitarFechaInicial = true;
            habilitarBoton = true;
            habilitarTab = true;
            habilitarBotonTran = true;

            // Old movements are dropped so the journal dropdowns and the Min/Max range cannot use
            // data from an earlier query.
            movimientosNiif.Clear();

            // The switch starts on, so by default a deletion covers every journal of the period.
            disabled = true;
            // The country of the first user info row selects the units to load.
            await CargarUnidades(usuarioInfo[0].PaisUsuario);
            // Only the first unit is taken; its code decides whether the page can proceed.
            unidadCode = unidades[0].BuCode;

            if (unidadCode == null)
            {
                habilitarFechaInicial = true;
                habilitarBoton = true;
                habilitarTab = true;
                await JS.MostrarMensaje("Información", "No hay parámetros de selección para esta Unidad o no tiene Permisos.", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else
            {
                // Header texts join code and name, for example code 10 and name Centro give
                // "10-Centro".
                nombreUnidadOrigen = unidades[0].BuCode + "-" + unidades[0].BuName;
                nombreUnidadDestino = unidades[0].BuCodeDestino + "-" + unidades[0].BuNameDestino;
                habilitarFechaInicial = false;
                habilitarBoton = false;
                // Periods are loaded only after a unit code is found; the dropdown and button are
                // enabled first and disabled again below if none come back.
                await CargarPeriodos();

                // With no periods, the selector and button are locked again and a message explains
                // why.
                if (periodosIniciales.Count == 0)
                {
                    habilitarFechaInicial = true;
                    habilitarBoton = true;
                    habilitarTab = true;
                    await JS.MostrarMensaje("Información", "No hay períodos disponibles para esta Unidad.", IJSExtensions.TipoMensajeSweetAlert.info);
                }
                else
                {
                    habilitarFechaInicial = false;
                    habilitarBoton = false;
                }
            }
        }

        /// <summary>
        /// Handler of "Consultar": hides the tab, clears the journal range, and loads the NIIF
        /// movements of the selected period.
        /// </summary>
        private async Task Movimientos()
        {
            habilitarTab = true;
            habilitarBotonTran = true;

            valorDiarioInicial = 0;
            valorDiarioFinal = 0;

            // Period 0 is the unselected value, so the request is skipped and a message asks for a
            // period.
            if (valorPeriodoInicial == 0)
            {
                await JS.MostrarMensaje("Información", "Debe seleccionar un período para continuar.", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else
            {
                // The selected period is sent as both fechainicio and fechafinal, so only that
                // single period is queried, and contabilidad=nif limits the query to NIIF
                // movements.
                var x = await Http.GetFromJsonAsync<List<Movimiento>>("ColgapNiif/MovimientosPeriodo?" + string.Format("&fechainicio={0}", valorPeriodoInicial) + string.Format("&fechafinal={0}", valorPeriodoInicial)+
                "&contabilidad=nif");
                movimientosNiif = x;
                // This request does not go through a loader, so the flag is cleared here directly.
                loading = false;

                // With no movements the tab stays hidden and the message suggests the entries are
                // not in NIIF.
                if (movimientosNiif.Count == 0)
                {
                    habilitarBotonTran = true;
                    habilitarTab = true;
                    await JS.MostrarMensaje("Información", "No hay movimientos NIIF disponibles para ser Eliminados. Verifique si ya están en NIIF", IJSExtensions.TipoMensajeSweetAlert.info);
                }
                else
                {
                    // At least one movement exists, so the tab with the delete controls is shown.
                    habilitarBotonTran = false;
                    habilitarTab = false;
                }
            }
        }

        /// <summary>
        /// Hides the tab whenever the period dropdown gets focus; Movimientos shows it again after
        /// a successful query.
        /// </summary>
        void mostrarTab()
        {
            habilitarTab = true;
        }

        /// <summary>
        /// Runs after the user confirms. With the switch off it uses the chosen journal range; with
        /// it on it covers every loaded journal. In both paths the page is then reset through
        /// CargarUnidadInicial.
        /// </summary>
        private async Task GenerarEliminacion()
        {

            // The switch is off here, so the user's own range is used.
            if (disabled == false)
            {
                // Rejects a cleared end (0) or a start above the end. For example, 120 to 95 is
                // refused, while 95 to 120 and 120 to 120 pass.
                if (valorDiarioInicial == 0 || valorDiarioFinal == 0 || valorDiarioInicial > valorDiarioFinal || valorDiarioFinal < valorDiarioInicial)
                {
                    await JS.MostrarMensaje("Información", "Debe seleccionar un rango válido", IJSExtensions.TipoMensajeSweetAlert.info);
                }
                else
                {
                    // The question names the journal range and the period; the deletion runs only
                    // if Confirm returns true.
                    if (await JS.Confirm("Confirmar", string.Format("Esta seguro de realizar la Eliminación del Diario {0} al {1} del Período {2} de la Contabilidad NIIF?"
                                                                , valorDiarioInicial, valorDiarioFinal, valorPeriodoInicial), IJSExtensions.TipoMensajeSweetAlert.question, 0))
                    {
                        // The chosen journal range goes to the server as the fechainicio and
                        // fechafinal parameters, with the selected period.
                        await Eliminar(valorDiarioInicial, valorDiarioFinal, valorPeriodoInicial);

                        // A Codigo of 0 in the first result row is success; any other value shows
                        // the error message.
                        if (resultado[0].Codigo == 0)
                        {
                            await JS.MostrarMensaje("Eliminación Exitosa", "Se eliminó la contabilidad NIIF sin problemas", IJSExtensions.TipoMensajeSweetAlert.success);
                        }
                        else
                        {
                            await JS.MostrarMensaje("Eliminación Errónea", "Se presentaron fallas al eliminar la contabilidad. Verifique con el Administrador", IJSExtensions.TipoMensajeSweetAlert.error);
                        }
                    }
                    // Runs whether or not the user confirmed, as long as the range was valid, so
                    // the tab closes and the period must be queried again.
                    await CargarUnidadInicial();
                }
            }
            else
            {
                // The switch is on, so the whole period is deleted after a confirmation that says
                // so.
                if (await JS.Confirm("Confirmar", string.Format("Esta seguro de realizar la eliminación de Todos los diarios del Período {0} de Contabilidad NIIF?"
                                                                 , valorPeriodoInicial), IJSExtensions.TipoMensajeSweetAlert.question, 0))
                {
                    // The range covers the loaded movements, from the lowest to the highest
                    // journal number. For example, journals 40, 41 and 57 are sent as 40 to 57.
                    int diarioInicial = movimientosNiif.Min(o => o.JRNAL_NO);
                    int diarioFinal = movimientosNiif.Max(o => o.JRNAL_NO);
                    await Eliminar(diarioInicial, diarioFinal, valorPeriodoInicial);
                    // The result is judged the same way as in the range path, by the first row's
                    // Codigo.
                    if (resultado[0].Codigo == 0)
                    {
                        await JS.MostrarMensaje("Eliminación Exitosa", "Se Eliminó la contabilidad NIIF sin problemas", IJSExtensions.TipoMensajeSweetAlert.success);
                    }
                    else
                    {
                        await JS.MostrarMensaje("Eliminación Errónea", "Se presentaron fallas al eliminar la contabilidad. Verifique con el Administrador", IJSExtensions.TipoMensajeSweetAlert.error);
                    }
                }
                // Runs even when the user declines, so the page always returns to its first state
                // after this branch.
                await CargarUnidadInicial();
            }
        }
    }
}

/*
 * Blazor page that moves accounting movements from a source unit into the NIIF books by calling
 * server endpoints over HTTP, with a render tree built by hand instead of Razor markup. On start
 * it checks the database connection, then loads the signed-in user, the active period, the first
 * available unit and that unit's periods. The user picks a period and presses Consultar, and the
 * page fetches that period's movements. When rows come back, a tab appears where the user either
 * picks a journal range or keeps the switch on to send every journal. After any transfer attempt
 * the page reloads the unit and locks the controls again. Many boolean fields are passed straight
 * to Disabled attributes, so true means the control is locked.
 */
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using JalnoVo.Shared.Niif;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace JalnoVo.Client.Pages.Niif
{
    /// <summary>
    /// Only authorised users reach this page at the /IntegrarNiif route. All of its state lives in
    /// private fields, and each await inside a handler or lifecycle method lets Blazor re-render
    /// with the values set so far.
    /// </summary>
    [Authorize]
    [Route("/IntegrarNiif")]
    public class IntegrarNiif : ComponentBase
    {
        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        IJSRuntime JS { get; set; }

        [Inject]
        HttpClient Http { get; set; }

        /// <summary>
        /// Supplied by a cascading authentication state higher in the component tree; Usuario
        /// awaits it to read the signed-in name.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }

        /// <summary>
        /// Filled from the account endpoint; only its first element is read, for the country that
        /// selects the units.
        /// </summary>
        List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        /// <summary>
        /// Entry lines of the queried period. They feed both journal dropdowns and give the minimum
        /// and maximum journal numbers when every journal is transferred. An empty list keeps the
        /// tab hidden.
        /// </summary>
        List<Movimiento> movimientosColgap { get; set; } = new List<Movimiento>();
        List<Movimiento> movimientosNiif { get; set; } = new List<Movimiento>();
        /// <summary>
        /// Periods offered in the first dropdown; each item's PERIOD is used as both the value and
        /// the visible text.
        /// </summary>
        List<Periodo> periodosIniciales { get; set; } = new List<Periodo>();
        /// <summary>
        /// Only the first element is shown, and the three header cells stay blank while the list is
        /// empty.
        /// </summary>
        List<PeriodoActivo> periodoActivo { get; set; } = new List<PeriodoActivo>();

        /// <summary>
        /// Units for the user's country; CargarUnidadInicial reads only the first one.
        /// </summary>
        List<Unidad> unidades { get; set; } = new List<Unidad>();
        List<LogElrinix> logs { get; set; } = new List<LogElrinix>();
        /// <summary>
        /// Reply to a transfer. Only the Codigo of the first element is read: 0 counts as success,
        /// 2 as a range that was already transferred, and any other value as a failure.
        /// </summary>
        List<Insercion> resultado { get; set; } = new List<Insercion>();
        List<Insercion> resultadoValida { get; set; } = new List<Insercion>();

        /// <summary>
        /// Holds the text NADA until CargarUnidadInicial replaces it with the first unit's BuCode;
        /// Transferir sends it as unidadOrigen.
        /// </summary>
        string unidadCode = "NADA";
        string unidadCodeDestino = "NADA";
        /// <summary>
        /// Shown in the source and destination header cells, built as code, a dash and the name.
        /// </summary>
        string nombreUnidadOrigen = "";
        string nombreUnidadDestino = "";
        /// <summary>
        /// Each of these flags is passed as a Disabled value, so true locks its control.
        /// habilitarTab also decides whether the tabs are rendered at all, since they appear only
        /// while it is false.
        /// </summary>
        bool habilitarTab = true;
        bool habilitarFechaInicial = true;
        bool habilitarBoton = true;
        bool habilitarBotonTran = true;
        bool habilitarBotonElim = true;
        /// <summary>
        /// Bound both to the switch and to the Disabled attribute of the two journal dropdowns.
        /// True locks the dropdowns and makes GenerarTransferencia send every journal of the
        /// period; false requires a picked range.
        /// </summary>
        bool disabled = true;

        /// <summary>
        /// Result of the connection check; OnInitializedAsync continues loading only when its
        /// Valida equals 1.
        /// </summary>
        Conexion valida = new Conexion();

        /// <summary>
        /// Sequence numbers must stay constant literals for each source position because Blazor
        /// diffs renders by them. Gaps are allowed, but reusing a number for a different element
        /// would confuse the diff.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div><h1>Transferencia COLGAP a NIIF</h1></div>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row justify-content-center");
            // While a request is running, a loading image and message replace the unit and period
            // cards. Each loader sets loading back to false only after its awaited request
            // returns.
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
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "row");

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "col-md-6");
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "card");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "card-body");
                builder.AddMarkupContent(21, "<div class=\"row\"><div class=\"col\"><b>Unidad Origen</b>"
                    + "<hr style=\"border: none; background-color: rgba(0,0,0,.08); height: 1px; margin: 1rem 0;\"></div>"
                    + "<div class=\"col\"><b>Unidad Destino</b>"
                    + "<hr style=\"border: none; background-color: rgba(0,0,0,.08); height: 1px; margin: 1rem 0;\"></div></div>");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "row");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "col");
                builder.OpenElement(26, "h4");
                builder.AddAttribute(27, "class", "mb-0");
                builder.AddContent(28, nombreUnidadOrigen);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "col");
                builder.OpenElement(32, "h4");
                builder.AddAttribute(33, "class", "mb-0");
                builder.AddContent(34, nombreUnidadDestino);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "card-footer");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "row");
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "col-md-6");
                builder.OpenComponent<RadzenDropDown<int>>(42);
                builder.AddAttribute(43, "Placeholder", "Seleccione...");
                builder.AddAttribute(44, "AllowFiltering", true);
                builder.AddAttribute(45, "Data", periodosIniciales);
                builder.AddAttribute(46, "ValueProperty", "PERIOD");
                builder.AddAttribute(47, "TextProperty", "PERIOD");
                builder.AddAttribute(48, "Disabled", habilitarFechaInicial);
                builder.AddAttribute(49, "AllowClear", true);
                // Focusing the period dropdown calls mostrarTab, which hides the tabs. A new
                // period therefore cannot be transferred with journals left over from the previous
                // query.
                builder.AddAttribute(50, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, mostrarTab));
                builder.AddAttribute(51, "Value", valorPeriodoInicial);
                // Writes the picked period into valorPeriodoInicial. Because this is an
                // EventCallback on this component, the page re-renders after the assignment.
                builder.AddAttribute(52, "ValueChanged", EventCallback.Factory.Create<int>(this, (int valor) => valorPeriodoInicial = valor));
                // Gives the dropdown the expression of the bound field, as @bind-Value would do in
                // Razor markup.
                builder.AddAttribute(53, "ValueExpression", (Expression<Func<int>>)(() => valorPeriodoInicial));
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "col-md-6");
                builder.OpenComponent<RadzenButton>(57);
                builder.AddAttribute(58, "ButtonStyle", ButtonStyle.Secondary);
                builder.AddAttribute(59, "Text", "Consultar");
                builder.AddAttribute(60, "Icon", "search");
                builder.AddAttribute(61, "Disabled", habilitarBoton);
                builder.AddAttribute(62, "Style", "margin-bottom:20px");
                // Consultar runs Movimientos, which reads valorPeriodoInicial and fetches that
                // period's movements.
                builder.AddAttribute(63, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Movimientos));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "class", "col-md-6");
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "card");
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "card-body");
                builder.AddMarkupContent(71, "<div class=\"row\"><div class=\"col\"><b>Período Activo</b>"
                    + "<hr style=\"border: none; background-color: rgba(0,0,0,.08); height: 1px; margin: 1rem 0;\"></div>"
                    + "<div class=\"col\"><b>Período Inicio</b>"
                    + "<hr style=\"border: none; background-color: rgba(0,0,0,.08); height: 1px; margin: 1rem 0;\"></div>"
                    + "<div class=\"col\"><b>Período Final</b>"
                    + "<hr style=\"border: none; background-color: rgba(0,0,0,.08); height: 1px; margin: 1rem 0;\"></div></div>");
                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "row");
                builder.OpenElement(74, "div");
                builder.AddAttribute(75, "class", "col");
                builder.OpenElement(76, "h4");
                builder.AddAttribute(77, "class", "mb-0");
                // The cast to object lets the conditional yield null on an empty list, and null
                // content renders nothing in the cell.
                builder.AddContent(78, periodoActivo.Count > 0 ? (object)periodoActivo[0].CURRENT_PERD : null);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "col");
                builder.OpenElement(82, "h4");
                builder.AddAttribute(83, "class", "mb-0");
                builder.AddContent(84, periodoActivo.Count > 0 ? (object)periodoActivo[0].OPEN_PERD_FROM : null);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "col");
                builder.OpenElement(88, "h4");
                builder.AddAttribute(89, "class", "mb-0");
                builder.AddContent(90, periodoActivo.Count > 0 ? (object)periodoActivo[0].OPEN_PERD_TO : null);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(92, "<div class=\"row\"><p>&nbsp;</p></div>");
                builder.AddMarkupContent(93, "<div class=\"row\"><div class=\"col\"><h6 class=\"mb-0\">**La configuración de Origen y Destino, se encuentra en el archivo config.ini</h6></div></div>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(94, "<br>");
            // The tab block is left out of the tree entirely while habilitarTab is true, so it is
            // created again after each successful query.
            if (!habilitarTab)
            {
                builder.OpenComponent<RadzenTabs>(95);
                builder.AddAttribute(96, "RenderMode", TabRenderMode.Client);
                builder.AddAttribute(97, "Tabs", (RenderFragment)(tabs =>
                {
                    tabs.OpenComponent<RadzenTabsItem>(98);
                    tabs.AddAttribute(99, "Text", "Gestión");
                    tabs.AddAttribute(100, "Disabled", habilitarTab);
                    // The Gestión tab's content comes from RenderGestion, passed as a
                    // RenderFragment through a method group.
                    tabs.AddAttribute(101, "ChildContent", (RenderFragment)RenderGestion);
                    tabs.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.AddMarkupContent(155, "<br>");
        }

        /// <summary>
        /// Builds the transfer panel. It has two journal dropdowns for a range, a switch that
        /// chooses between the picked range and all journals, and the button that starts the
        /// transfer.
        /// </summary>
        void RenderGestion(RenderTreeBuilder builder)
        {
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "col-md-12");
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "card");
            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "card-body");
            builder.AddMarkupContent(108, "<div class=\"row justify-content-center\"><div class=\"col\"><b>Diario Inicial</b></div>"
                + "<div class=\"col\"><b>Diario Final</b></div>"
                + "<div class=\"col\"><b>Todos los Movimientos</b></div></div>");
            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "row justify-content-center");

            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "col");
            builder.OpenComponent<RadzenDropDown<int>>(113);
            builder.AddAttribute(114, "Placeholder", "");
            builder.AddAttribute(115, "AllowFiltering", true);
            // Duplicate journal numbers are removed because one journal can have many entry lines.
            builder.AddAttribute(116, "Data", movimientosColgap.Select(o => o.JRNAL_NO).Distinct());
            // The dropdown is locked while the switch is on, because in that mode the range is
            // taken from the movements rather than chosen.
            builder.AddAttribute(119, "Disabled", disabled);
            builder.AddAttribute(120, "AllowClear", true);
            builder.AddAttribute(121, "Value", valorDiarioInicial);
            builder.AddAttribute(122, "ValueChanged", EventCallback.Factory.Create<int>(this, (int valor) => valorDiarioInicial = valor));
            builder.AddAttribute(123, "ValueExpression", (Expression<Func<int>>)(() => valorDiarioInicial));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "col");
            builder.OpenComponent<RadzenDropDown<int>>(127);
            builder.AddAttribute(128, "Placeholder", "");
            builder.AddAttribute(129, "AllowFiltering", true);
            // Offers the same distinct journal numbers as the first dropdown, so any journal can
            // serve as either end of the range.
            builder.AddAttribute(130, "Data", movimientosColgap.Select(o => o.JRNAL_NO).Distinct());
            builder.AddAttribute(133, "Disabled", disabled);
            builder.AddAttribute(134, "AllowClear", true);
            builder.AddAttribute(135, "Value", valorDiarioFinal);
            builder.AddAttribute(136, "ValueChanged", EventCallback.Factory.Create<int>(this, (int valor) => valorDiarioFinal = valor));
            builder.AddAttribute(137, "ValueExpression", (Expression<Func<int>>)(() => valorDiarioFinal));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(139, "div");
            builder.AddAttribute(140, "class", "col");
            builder.OpenComponent<RadzenSwitch>(141);
            builder.AddAttribute(142, "style", "margin-left: 1rem");
            // The switch shows the disabled flag itself. Turning it off sets disabled to false,
            // which unlocks both dropdowns on the next render.
            builder.AddAttribute(143, "Value", disabled);
            builder.AddAttribute(144, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool valor) => disabled = valor));
            builder.AddAttribute(145, "ValueExpression", (Expression<Func<bool>>)(() => disabled));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(147, "div");
            builder.AddAttribute(148, "class", "card-footer");
            builder.OpenComponent<RadzenButton>(149);
            builder.AddAttribute(150, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(151, "Text", "Transferir Movimientos");
            builder.AddAttribute(152, "Icon", "upload");
            builder.AddAttribute(153, "Style", "margin-bottom:20px");
            builder.AddAttribute(154, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, GenerarTransferencia));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Loading runs in a fixed order. User info must arrive before CargarUnidadInicial, which
        /// indexes usuarioInfo[0] for the country. If the connection check fails, nothing else
        /// loads, loading is already false, and the form is shown with its controls locked.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();

            if (valida.Valida == 1)
            {
                await Usuario();

                await CargarInfoUsuario(user);
                await CargarPeriodoActivo();
                await CargarUnidadInicial();
            }
            else
            {
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }

        async Task shown(string titulo, string descripcion)
        {
            await JS.MostrarMensaje(titulo, descripcion, IJSExtensions.TipoMensajeSweetAlert.warning);
        }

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

        string user = "";
        /// <summary>
        /// Sets user to the signed-in identity's name, or to an empty string when the identity is
        /// not authenticated. The name is also written to the console.
        /// </summary>
        private async Task Usuario()
        {
            var authState = await authenticationState;
            var user1 = authState.User;

            if (user1.Identity.IsAuthenticated)
            {
                Console.WriteLine(user1.Identity.Name);
                user = user1.Identity.Name;
            }
            else
            {

                user = "";

            }
        }

        bool loading = true;

        async Task CargarInfoUsuario(string pUsuario)
        {
            loading = true;
            // The user name is escaped before it goes into the query string, so spaces or
            // ampersands in it cannot split the parameter.
            usuarioInfo = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));

            loading = false;
        }

        async Task ValidarConexion()
        {
            loading = true;

            valida = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=" + "BusNiif.Data");
            loading = false;
        }


        async Task CargarUnidades(string pPais)
        {
            loading = true;
            unidades = await Http.GetFromJsonAsync<List<Unidad>>("ColgapNiif/GetUnidadesNiif?pais=" + pPais);
            loading = false;
        }

        /// <summary>
        /// The two journal numbers are sent in the fechainicio and fechafinal query parameters, and
        /// the period goes in periodo. The server's reply replaces resultado.
        /// </summary>
        async Task Transferir(string pUnidad, int pFechaInicio, int pFechaFinal, int pPeriodo)
        {
            loading = true;
            resultado = await Http.GetFromJsonAsync<List<Insercion>>("ColgapNiif/IntegrarContabilidad?unidadOrigen="
                + pUnidad
                + "&fechainicio="
                + pFechaInicio
                + "&fechafinal="
                + pFechaFinal
                + "&periodo="
                + pPeriodo);
            loading = false;
        }

        async Task Eliminar(int pFechaInicio, int pFechaFinal)
        {
            loading = true;
            resultado = await Http.GetFromJsonAsync<List<Insercion>>("ColgapNiif/DesIntegrarContabilidad?fechainicio="
            + pFechaInicio + "&fechafinal="
             + pFechaFinal);
            loading = false;
        }

        async Task Validacion(int pFechaInicio, int pFechaFinal, string pTipo)
        {
            loading = true;
            resultadoValida = await Http.GetFromJsonAsync<List<Insercion>>("ColgapNiif/MovimientosValidacion?fechainicio="
            + pFechaInicio + "&fechafinal="
            + pFechaFinal + "&tipo="
            + pTipo);
            loading = false;
        }

        async Task CargarPeriodos()
        {
            loading = true;
            
            // Asks for the periods of type integrar. The caller treats an empty list as no periods
            // available and keeps the controls locked.
            periodosIniciales = await Http.GetFromJsonAsync<List<Periodo>>("ColgapNiif/GetPeriodos?tipo=integrar");
     
            loading = false;
        }

        async Task CargarPeriodoActivo()
        {
            loading = true;
            periodoActivo = await Http.GetFromJsonAsync<List<PeriodoActivo>>("ColgapNiif/GetPeriodoActivo?tipo=origen");
            loading = false;

        }

        async Task GetLogElrinix(string pUnidad, string pPlanos)
        {

            loading = true;


            logs = await Http.GetFromJsonAsync<List<LogElrinix>>("Movimiento/GetLogElrinix?unidad="
                + pUnidad
                + "&planos="
                + pPlanos
                );


            loading = false;
        }
        /// <summary>
        /// Puts the page back into its locked starting state before reloading. Tabs are hidden,
        /// Consultar and the period dropdown are locked, queried movements are cleared and the
        /// switch returns to all journals. Because the flags are set before the first await, the
        /// locked state is rendered while the units load. The period dropdown and Consultar are
        /// unlocked only when a unit code and at least one period are found.
        /// </summary>
        async Task CargarUnidadInicial()
        {

            habilitarFechaInicial = true;
            habilitarBoton = true;
            habilitarTab = true;

            habilitarBotonTran = true;
            movimientosColgap.Clear();

            disabled = true;

            await CargarUnidades(usuarioInfo[0].PaisUsuario);
            // Only the first unit is used. A null BuCode on it is treated as no parameters or no
            // permission.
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
                // For example, BuCode A1 and BuName Norte give the header text A1-Norte.
                nombreUnidadOrigen = unidades[0].BuCode + "-" + unidades[0].BuName;
                nombreUnidadDestino = unidades[0].BuCodeDestino + "-" + unidades[0].BuNameDestino;

                habilitarFechaInicial = false;
                habilitarBoton = false;

                await CargarPeriodos();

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
        /// valorPeriodoInicial stays 0 until a period is picked, and Movimientos treats 0 as
        /// nothing selected. Movimientos also resets both journal values to 0, so their starting
        /// values are replaced before the tab can appear.
        /// </summary>
        int valorPeriodoInicial;
        int valorPeriodoFinal;
        int valorDiarioInicial;
        int valorDiarioFinal = 999999999;

        /// <summary>
        /// Fetches the COLGAP movements of the chosen period. The tab is shown only when at least
        /// one row comes back. Hiding the tab and zeroing the journal range first means an empty or
        /// failed query leaves no stale selection that could be transferred.
        /// </summary>
        async Task Movimientos()
        {
            habilitarTab = true;
            habilitarBotonTran = true;


            valorDiarioInicial = 0;
            valorDiarioFinal = 0;

            if (valorPeriodoInicial == 0)
            {
                await JS.MostrarMensaje("Información", "Debe seleccionar un período para continuar.", IJSExtensions.TipoMensajeSweetAlert.info);

            }
            else
            {


                // The chosen period is sent as both fechainicio and fechafinal, so the query
                // covers that single period, and contabilidad=col asks for the COLGAP side.
                List<Movimiento> mivarp = await Http.GetFromJsonAsync<List<Movimiento>>
                    ("ColgapNiif/MovimientosPeriodo?"
                    + $"&fechainicio={valorPeriodoInicial}"
                    + $"&fechafinal={valorPeriodoInicial}"
                    + "&contabilidad=" + "col"
                    );
                movimientosColgap = mivarp;


                loading = false;




                if (movimientosColgap.Count == 0)
                {
                    habilitarBotonTran = true;
                    habilitarTab = true;

                    await JS.MostrarMensaje("Información", "No hay movimientos COLGAP disponibles para ser Transferidos. Verifique si ya están en NIIF o si no hay movimientos ingresados en COLGAP", IJSExtensions.TipoMensajeSweetAlert.info);
                }
                else
                {

                    habilitarBotonTran = false;
                    habilitarTab = false;
                }
            }
        }
        /// <summary>
        /// Hides the tabs. The user has to press Consultar again before any transfer is possible.
        /// </summary>
        void mostrarTab()
        {

            habilitarTab = true;


        }
        /// <summary>
        /// Chooses the transfer range from the switch. When it is off, the picked range is checked
        /// and used; when it is on, the range spans the lowest to highest journal number in the
        /// queried movements. Both branches ask for confirmation, map resultado's first Codigo to a
        /// message, and then call CargarUnidadInicial.
        /// </summary>
        async Task GenerarTransferencia()
        {

            if (!disabled)
            {
                // Rejects a missing end or a reversed range. For example, 120 to 115 is refused,
                // while 115 to 120, or 115 to 115, goes on to confirmation.
                if (valorDiarioInicial == 0 || valorDiarioFinal == 0 || valorDiarioInicial > valorDiarioFinal || valorDiarioFinal < valorDiarioInicial)
                {
                    await JS.MostrarMensaje("Información", "Debe seleccionar un rango válido", IJSExtensions.TipoMensajeSweetAlert.info);
                }
                else
                {
                    if (await JS.Confirm("Confirmar",
                  $"Esta seguro de realizar la transferencia del Diario {valorDiarioInicial} al {valorDiarioFinal} del Período {valorPeriodoInicial} a Contabilidad NIIF?", IJSExtensions.TipoMensajeSweetAlert.question))
                    {
                        await Transferir(unidadCode, valorDiarioInicial, valorDiarioFinal, valorPeriodoInicial);

                        if (resultado[0].Codigo == 0)
                        {
                            await JS.MostrarMensaje("Transferencia Exitosa", "Se cargó la contabilidad NIIF sin problemas", IJSExtensions.TipoMensajeSweetAlert.success);
                        }
                        else
                        {

                            if (resultado[0].Codigo == 2)
                            {
                                await JS.MostrarMensaje("Transferencia Errónea", "Ya existe el rango de Período(s) transferido. Seleccione otro rango", IJSExtensions.TipoMensajeSweetAlert.error);
                            }
                            else
                            {
                                await JS.MostrarMensaje("Transferencia Errónea", "Se presentaron fallas al transferir la contabilidad. Verifique con el Administrador", IJSExtensions.TipoMensajeSweetAlert.error);
                            }


                        }
                    }
                    // Runs even when the confirmation is declined, so every attempt ends with the
                    // page locked and a fresh Consultar required.
                    await CargarUnidadInicial();
                }

            }
            else
            {
                if (await JS.Confirm("Confirmar",
                 $"Esta seguro de realizar la transferencia del Todos los diarios del Período {valorPeriodoInicial} a Contabilidad NIIF?", IJSExtensions.TipoMensajeSweetAlert.question))
                {
                    // The range covers every number between the extremes. With journals 101, 102
                    // and 105 the request sends 101 to 105, so 103 and 104 also fall inside the
                    // range given to the server.
                    int DIARIO_INICIAL = movimientosColgap.Min(o => o.JRNAL_NO);
                    int DIARIO_FINAL = movimientosColgap.Max(o => o.JRNAL_NO);



                    await Transferir(unidadCode, DIARIO_INICIAL, DIARIO_FINAL, valorPeriodoInicial);

                    if (resultado[0].Codigo == 0)
                    {
                        await JS.MostrarMensaje("Transferencia Exitosa", "Se cargó la contabilidad NIIF sin problemas", IJSExtensions.TipoMensajeSweetAlert.success);
                    }
                    else
                    {

                        if (resultado[0].Codigo == 2)
                        {
                            await JS.MostrarMensaje("Transferencia Errónea", "Ya existe el rango de Período(s) transferido. Seleccione otro rango", IJSExtensions.TipoMensajeSweetAlert.error);
                        }
                        else
                        {
                            await JS.MostrarMensaje("Transferencia Errónea", "Se presentaron fallas al transferir la contabilidad. Verifique con el Administrador", IJSExtensions.TipoMensajeSweetAlert.error);
                        }


                    }
                }
                // As in the range branch, the reset runs whether or not the user confirmed.
                await CargarUnidadInicial();
            }
        }
    }
}

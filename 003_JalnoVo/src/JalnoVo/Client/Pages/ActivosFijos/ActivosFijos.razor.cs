/*
 * Blazor page for browsing a business unit's fixed assets, with its render tree built by hand in
 * BuildRenderTree instead of markup. On start it checks the database connection, reads the
 * signed-in user and loads the business units for that user's country. Choosing a unit loads the
 * unit's assets, the per-type groups, the unit's employees and the totals. A switch chooses
 * between two views: a grid of asset-type groups, where an expanded row shows that type's assets,
 * or an employee dropdown with the assets held by that employee. The loading flag is shared by the
 * loaders and the renderer, and while it is true the page shows only a spinner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Radzen;
using Radzen.Blazor;

namespace JalnoVo.Client.Pages.ActivosFijos
{
    /// <summary>
    /// Requires an authenticated user and serves the /ActivosFijos route; Usuario reads the name
    /// from the cascading authentication state below.
    /// </summary>
    [Authorize]
    [Route("/ActivosFijos")]
    public class ActivosFijos : ComponentBase
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private DialogService dialogService { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Every interop helper this class calls (MostrarMensaje, Confirm, GuardarComo) goes
        /// through this JS runtime.
        /// </summary>
        [Inject]
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// Every load in this class is a GET through this client that deserializes the JSON reply
        /// with GetFromJsonAsync.
        /// </summary>
        [Inject]
        private HttpClient Http { get; set; }

        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        /// <summary>
        /// Filled by CargarInfoUsuario. Only its first entry is read, for the country that decides
        /// which units load, so an empty list makes that indexing throw.
        /// </summary>
        private List<UserInfo> usuarioInfo { get; set; } = new();
        /// <summary>
        /// Starts true so the first render shows the connection-check spinner. OnInitializedAsync
        /// clears it in both branches, and each asset loader sets it around its request.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Holds the authenticated identity name, or an empty string when the user is not
        /// authenticated.
        /// </summary>
        private string user = "";

        /// <summary>
        /// Selected row of the asset grids. After each unit or employee load it becomes a list with
        /// the first loaded asset, or an empty list when nothing came back.
        /// </summary>
        private IList<ActivoFijo> selectedAF;
        /// <summary>
        /// Assets of the currently expanded group. RowExpand sets it, and the group grid's detail
        /// template draws it.
        /// </summary>
        private IList<ActivoFijo> selectedAF1;
        /// <summary>
        /// Both the group grid and every asset grid capture into this one field, so it refers to
        /// whichever of them rendered last; OnAfterRender expands a row through it.
        /// </summary>
        private RadzenDataGrid<ActivoFijo> grid;
        bool allowRowSelectOnRowClick = true;
        /// <summary>
        /// Stays a default instance until ValidarConexion replaces it; only Valida == 1 counts as a
        /// working connection.
        /// </summary>
        Conexion valida = new();

        /// <summary>
        /// Sequence numbers are fixed literals that are distinct within this method, so the
        /// renderer's diff matches the same frames from one render to the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div><h1>Gestión de Activos Fijos</h1></div>");
            // While loading, only the title and the spinner are emitted, and the method returns
            // before any form or grid is built.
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
                builder.AddMarkupContent(9, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row justify-content-center");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-md-9");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "card");
            builder.AddMarkupContent(16, "<div class=\"card-header\">Parámetros de Selección</div>");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card-body");
            builder.OpenElement(19, "div");
            builder.AddMarkupContent(20, "<label class=\"col-form-label\">Unidad de Negocio</label>");
            builder.OpenComponent<RadzenDropDown<string>>(21);
            builder.AddAttribute(22, "Placeholder", "Seleccione Unidad de Negocio");
            builder.AddAttribute(23, "AllowFiltering", true);
            builder.AddAttribute(24, "Data", unidades);
            // The dropdown stores the chosen BuCode in unidadCode. Change then runs
            // ValorUnidadCambiada, which reads unidadCode, so it depends on ValueChanged having
            // stored the new code first.
            builder.AddAttribute(25, "ValueProperty", "BuCode");
            builder.AddAttribute(26, "TextProperty", "BuNameConcat");
            builder.AddAttribute(27, "Style", "margin-bottom: 10px; width:100%");
            builder.AddAttribute(28, "Change", EventCallback.Factory.Create<object>(this, args => ValorUnidadCambiada()));
            builder.AddAttribute(29, "AllowClear", true);
            builder.AddAttribute(30, "Value", (object)unidadCode);
            builder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => unidadCode = value));
            builder.AddAttribute(32, "ValueExpression", (Expression<Func<string>>)(() => unidadCode));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // These closes match the inner div, card-body, card, column and row opened for the
            // unit selector.
            builder.CloseElement();

            builder.AddMarkupContent(33, "<br>");
            builder.OpenElement(34, "div");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "card");
            builder.AddAttribute(39, "style", "width:100%");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "card-body");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "row p-4");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-md-3");
            builder.OpenComponent<RadzenButton>(46);
            builder.AddAttribute(47, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(48, "Size", ButtonSize.Medium);
            builder.AddAttribute(49, "Text", "Excel con todos los AF");
            builder.AddAttribute(50, "Icon", "grid_on");
            builder.AddAttribute(51, "Style", "margin-bottom:20px");
            // Exports every asset loaded for the current unit, whichever view is shown.
            builder.AddAttribute(52, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => ExportarExcel()));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col-md-3");
            builder.OpenComponent<RadzenSwitch>(55);
            builder.AddAttribute(56, "style", "margin-bottom:auto");
            // Despite its name, disabled starts true and picks the group view when on; switching
            // it off shows the employee view.
            builder.AddAttribute(57, "Value", disabled);
            builder.AddAttribute(58, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => disabled = value));
            builder.AddAttribute(59, "ValueExpression", (Expression<Func<bool>>)(() => disabled));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Only one of the two views is in the tree at a time, so switching views discards the
            // other grid and its state.
            if (disabled)
            {
                builder.OpenComponent<RadzenDataGrid<ActivoFijo>>(60);
                builder.AddAttribute(61, "AllowFiltering", true);
                builder.AddAttribute(62, "AllowPaging", true);
                builder.AddAttribute(63, "PageSize", 50);
                builder.AddAttribute(64, "AllowSorting", true);
                builder.AddAttribute(65, "RowRender", new Action<RowRenderEventArgs<ActivoFijo>>(RowRender));
                builder.AddAttribute(66, "ExpandMode", DataGridExpandMode.Single);
                builder.AddAttribute(67, "Data", grupoActivoFijo);
                builder.AddAttribute(68, "RowExpand", EventCallback.Factory.Create<ActivoFijo>(this, RowExpand));
                // The template ignores the row passed to it and draws selectedAF1, which RowExpand
                // fills for the row being expanded. Single expand mode keeps only one group open,
                // so one list is enough.
                builder.AddAttribute(69, "Template", (RenderFragment<ActivoFijo>)(a => detalle => RenderGridActivos(detalle, selectedAF1)));
                // The footers of these columns show the unit-wide cantidad and suma, not values
                // computed from the grid rows.
                builder.AddAttribute(70, "Columns", (RenderFragment)RenderColumnasGrupos);
                builder.AddComponentReferenceCapture(71, value => grid = (RadzenDataGrid<ActivoFijo>)value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<RadzenDropDown<string>>(72);
                builder.AddAttribute(73, "Placeholder", "Seleccione Responsable");
                builder.AddAttribute(74, "AllowFiltering", true);
                // Lists the unit's employees. ANL_CODE goes into empleadoCode, and Change then
                // loads that employee's assets.
                builder.AddAttribute(75, "Data", empleadosActivoFijo);
                builder.AddAttribute(76, "ValueProperty", "ANL_CODE");
                builder.AddAttribute(77, "TextProperty", "CODNAME");
                builder.AddAttribute(78, "Style", "margin-bottom: 10px; width:100%");
                builder.AddAttribute(79, "Change", EventCallback.Factory.Create<object>(this, args => ValorEmpleadoCambiado()));
                builder.AddAttribute(80, "AllowClear", true);
                builder.AddAttribute(81, "Value", (object)empleadoCode);
                builder.AddAttribute(82, "ValueChanged", EventCallback.Factory.Create<string>(this, value => empleadoCode = value));
                builder.AddAttribute(83, "ValueExpression", (Expression<Func<string>>)(() => empleadoCode));
                builder.CloseComponent();
                // OpenRegion gives RenderGridActivos its own sequence space, so its numbers, which
                // start at 0, do not clash with the numbers in this method.
                builder.OpenRegion(84);
                RenderGridActivos(builder, datosActivoFijoResponsable);
                builder.CloseRegion();
            }

            // Closes the card-body, card, row and outer div opened before the buttons row.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shared by both views. It shows the given rows with advanced column filters joined with
        /// Or, case-insensitive matching, 100 rows per page and single selection bound to
        /// selectedAF.
        /// </summary>
        private void RenderGridActivos(RenderTreeBuilder builder, IEnumerable<ActivoFijo> datos)
        {
            builder.OpenComponent<RadzenDataGrid<ActivoFijo>>(0);
            builder.AddAttribute(1, "ColumnWidth", "200px");
            builder.AddAttribute(2, "AllowFiltering", true);
            builder.AddAttribute(3, "AllowGrouping", false);
            builder.AddAttribute(4, "AllowPaging", true);
            builder.AddAttribute(5, "FilterMode", FilterMode.Advanced);
            builder.AddAttribute(6, "PageSize", 100);
            builder.AddAttribute(7, "AllowSorting", true);
            builder.AddAttribute(8, "Data", datos);
            // OnRender asks the page for one more render once this grid has first rendered.
            builder.AddAttribute(9, "Render", new Action<DataGridRenderEventArgs<ActivoFijo>>(OnRender));
            builder.AddAttribute(10, "SelectionMode", DataGridSelectionMode.Single);
            builder.AddAttribute(11, "AllowRowSelectOnRowClick", true);
            builder.AddAttribute(12, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
            builder.AddAttribute(13, "ExpandMode", DataGridExpandMode.Single);
            builder.AddAttribute(14, "LogicalFilterOperator", LogicalFilterOperator.Or);
            builder.AddAttribute(15, "Value", selectedAF);
            builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<IList<ActivoFijo>>(this, value => selectedAF = value));
            builder.AddAttribute(17, "EmptyTemplate", (RenderFragment)(vacio =>
                vacio.AddMarkupContent(0, "<p style=\"color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;\">No hay datos para Mostrar.</p>")));
            // The header reads as column title, group key (empty when the key is null) and item
            // count, for example "Estado: X, Cantidad items por Grupo: 3".
            builder.AddAttribute(18, "GroupHeaderTemplate", (RenderFragment<Group>)(context => cabecera =>
            {
                cabecera.AddContent(0, context.GroupDescriptor.GetTitle());
                cabecera.AddContent(1, ": ");
                cabecera.AddContent(2, context.Data.Key ?? "");
                cabecera.AddContent(3, ", Cantidad items por Grupo: ");
                cabecera.AddContent(4, context.Data.Count);
            }));
            builder.AddAttribute(19, "Columns", (RenderFragment)RenderColumnasActivos);
            builder.AddComponentReferenceCapture(20, value => grid = (RadzenDataGrid<ActivoFijo>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the asset grid's columns: a per-row button that opens the notes dialog, five
        /// plain text columns, then identification and cost with group footers.
        /// </summary>
        private void RenderColumnasActivos(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGridColumn<ActivoFijo>>(0);
            builder.AddAttribute(1, "Width", "70px");
            builder.AddAttribute(2, "Groupable", false);
            builder.AddAttribute(3, "Filterable", false);
            builder.AddAttribute(4, "Sortable", false);
            builder.AddAttribute(5, "Template", (RenderFragment<ActivoFijo>)(data => boton =>
            {
                boton.OpenComponent<RadzenButton>(0);
                boton.AddAttribute(1, "Icon", "settings");
                boton.AddAttribute(2, "Text", "Novedades");
                boton.AddAttribute(3, "ButtonStyle", ButtonStyle.Info);
                boton.AddAttribute(4, "Size", ButtonSize.Small);
                // The lambda captures its own row's ASSET_CODE, so each button opens the notes for
                // the row it sits on.
                boton.AddAttribute(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenNotas(data.ASSET_CODE)));
                boton.CloseComponent();
            }));
            builder.CloseComponent();

            // Bases step by 10 and RenderColumna uses base through base+3, so no two frames share
            // a number; the next hand-written column continues at 60.
            RenderColumna(builder, 10, "ASSET_CODE", "Código");
            RenderColumna(builder, 20, "S_HEAD", "Titulo");
            RenderColumna(builder, 30, "ESTADO", "Estado");
            RenderColumna(builder, 40, "ORIGEN_GEOGRAFICO", "Localización");
            RenderColumna(builder, 50, "RESPONSABLE", "Responsable");

            builder.OpenComponent<RadzenDataGridColumn<ActivoFijo>>(60);
            builder.AddAttribute(61, "Width", "100px");
            builder.AddAttribute(62, "Property", "CEDULA");
            builder.AddAttribute(63, "Title", "Identificación");
            builder.AddAttribute(64, "GroupFooterTemplate", (RenderFragment<Group>)(context => pie => pie.AddMarkupContent(0, "Costo:")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<ActivoFijo>>(70);
            builder.AddAttribute(71, "Width", "100px");
            builder.AddAttribute(72, "Property", "BASE_GROSS");
            builder.AddAttribute(73, "Title", "Costo");
            builder.AddAttribute(74, "TextAlign", TextAlign.Right);
            // Cost is formatted as en-US currency whatever the browser culture is; for example,
            // 1234.5 shows as $1,234.50.
            builder.AddAttribute(75, "Template", (RenderFragment<ActivoFijo>)(actfij => celda =>
                celda.AddContent(0, string.Format(new System.Globalization.CultureInfo("en-US"), "{0:C}", actfij.BASE_GROSS))));
            builder.AddAttribute(76, "GroupFooterTemplate", (RenderFragment<Group>)(context => pie =>
            {
                pie.OpenElement(0, "b");
                // The group footer adds up BASE_GROSS over that group's items only, formatted the
                // same way as the cells.
                pie.AddContent(1, string.Format(new System.Globalization.CultureInfo("en-US"), "{0:C}", context.Data.Items.Cast<ActivoFijo>().Sum(o => o.BASE_GROSS)));
                pie.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one fixed-width text column at sequence through sequence+3, so callers must space
        /// their bases at least four apart.
        /// </summary>
        private static void RenderColumna(RenderTreeBuilder builder, int sequence, string property, string title)
        {
            builder.OpenComponent<RadzenDataGridColumn<ActivoFijo>>(sequence);
            builder.AddAttribute(sequence + 1, "Width", "100px");
            builder.AddAttribute(sequence + 2, "Property", property);
            builder.AddAttribute(sequence + 3, "Title", title);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the group grid's columns for type name, count and value. Their footers show the
        /// unit-wide totals that ValorUnidadCambiada stores in cantidad and suma.
        /// </summary>
        private void RenderColumnasGrupos(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGridColumn<ActivoFijo>>(0);
            builder.AddAttribute(1, "Property", "NAME");
            builder.AddAttribute(2, "Title", "Tipo Activo");
            builder.AddAttribute(3, "Width", "120px");
            builder.AddAttribute(4, "FooterTemplate", (RenderFragment)(pie => pie.AddMarkupContent(0, "<b style=\"text-align:right\">Totales</b>")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<ActivoFijo>>(10);
            builder.AddAttribute(11, "Property", "CANTIDAD");
            builder.AddAttribute(12, "Title", "Cantidad");
            builder.AddAttribute(13, "Width", "120px");
            builder.AddAttribute(14, "TextAlign", TextAlign.Right);
            builder.AddAttribute(15, "FooterTemplate", (RenderFragment)(pie =>
            {
                pie.OpenElement(0, "b");
                // cantidad is the number of individual assets loaded for the unit, not a sum of
                // the CANTIDAD cells.
                pie.AddContent(1, cantidad);
                pie.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenDataGridColumn<ActivoFijo>>(20);
            builder.AddAttribute(21, "Property", "VALOR");
            builder.AddAttribute(22, "Title", "Costo");
            builder.AddAttribute(23, "Width", "120px");
            builder.AddAttribute(24, "TextAlign", TextAlign.Right);
            builder.AddAttribute(25, "Template", (RenderFragment<ActivoFijo>)(actfij => celda =>
                celda.AddContent(0, string.Format(new System.Globalization.CultureInfo("en-US"), "{0:C}", actfij.VALOR))));
            builder.AddAttribute(26, "FooterTemplate", (RenderFragment)(pie =>
            {
                pie.OpenElement(0, "b");
                // suma is the BASE_GROSS total of all loaded assets, formatted as en-US currency.
                pie.AddContent(1, string.Format(new System.Globalization.CultureInfo("en-US"), "{0:C}", suma));
                pie.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Replaces the unit list with the server's units for the given country, which is appended
        /// to the query string as given.
        /// </summary>
        private async Task CargarUnidades(string pPais)
        {
            unidades = await Http.GetFromJsonAsync<List<Unidad>>("Unidad/GetUnidadesNegocio?pais=" + pPais);
        }
        /// <summary>
        /// Loads every asset of the unit into activosFijos. The loading flag around the request
        /// lets a render during the await show the spinner.
        /// </summary>
        private async Task CargarActivosFijos(string pUnidad)
        {
            loading = true;
            activosFijos = await Http.GetFromJsonAsync<List<ActivoFijo>>("ActivosFijos/GetTodoActivoFijo?unidad=" + pUnidad);
            loading = false;
        }

        /// <summary>
        /// Loads the assets held by one employee in one unit; both codes are appended to the query
        /// string.
        /// </summary>
        private async Task CargarActivosFijosResponsable(string pUnidad, string pId)
        {
            loading = true;
            datosActivoFijoResponsable = await Http.GetFromJsonAsync<List<ActivoFijo>>("ActivosFijos/GetDatosActivoFijoResponsable?unidad=" + pUnidad + "&id=" + pId);
            loading = false;
        }

        /// <summary>
        /// Loads the group rows, one ActivoFijo per asset type, whose NAME, CANTIDAD and VALOR
        /// fields are what the group grid columns read.
        /// </summary>
        private async Task CargarGruposActivosFijos(string pUnidad)
        {
            loading = true;
            grupoActivoFijo = await Http.GetFromJsonAsync<List<ActivoFijo>>("ActivosFijos/GetGruposActivosFijos?unidad=" + pUnidad);
            loading = false;
        }
        /// <summary>
        /// Replaces the employee list for the chosen unit; the responsible dropdown draws from it.
        /// </summary>
        private async Task CargarEmpleadosActivoFijo(string pUnidad)
        {
            empleadosActivoFijo = await Http.GetFromJsonAsync<List<Empleado>>("Empleados/GetEmpleados?unidad=" + pUnidad);
        }
        /// <summary>
        /// Runs in order because each step needs the previous result: the connection check, then
        /// the user name, then the user info for that name, then the units for that info's country.
        /// When the check fails, the page only shows a message.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            if (valida.Valida == 1)
            {
                // Cleared before the remaining awaits, so a render while they complete already
                // shows the form instead of the spinner.
                loading = false;
                await Usuario();
                await CargarInfoUsuario(user);
                await CargarUnidades(usuarioInfo[0].PaisUsuario);
            }
            else
            {
                loading = false;
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);

            }

        }
        /// <summary>
        /// Requests one page re-render on the grid's first render, after the grid exists and its
        /// reference has been captured.
        /// </summary>
        private void OnRender(DataGridRenderEventArgs<ActivoFijo> args)
        {
            if (args.FirstRender)
            {
                StateHasChanged();
            }
        }
        /// <summary>
        /// Marks every group row it is given as expanded.
        /// </summary>
        void OnGroupRowRender(GroupRowRenderEventArgs args)
        {
            args.Expanded = true;
        }
        private IEnumerable<ActivoFijo> activosFijos;
        private IEnumerable<ActivoFijo> grupoActivoFijo;
        private IEnumerable<ActivoFijo> datosActivoFijoResponsable;
        private bool? groupsExpanded;
        /// <summary>
        /// suma and cantidad are unit-wide totals. Every unit change resets them to 0, and they are
        /// set again only when the unit has assets.
        /// </summary>
        private Decimal suma;
        private int cantidad;
        /// <summary>
        /// Stores the authenticated name in the user field, or an empty string otherwise. The local
        /// variable named user hides the field, hence this.user.
        /// </summary>
        private async Task Usuario()
        {
            var authstate = await authenticationState;
            var user = authstate.User;
            if (user.Identity.IsAuthenticated)
            {
                Console.WriteLine(user.Identity.Name);
                this.user = user.Identity.Name;
            }
            else
            {
                Console.WriteLine("nada");
                this.user = "";
            }
        }
        /// <summary>
        /// The user name is escaped before it goes into the query string; the reply replaces
        /// usuarioInfo.
        /// </summary>
        private async Task CargarInfoUsuario(string pUsuario)
        {
            usuarioInfo = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
        }
        /// <summary>
        /// Asks the server whether the named database connection works, and keeps the reply in
        /// valida.
        /// </summary>
        private async Task ValidarConexion()
        {
            valida = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=Welvilix.Data");
        }
        /// <summary>
        /// Opens ModalActivoFijo in a 95% by 95% dialog and passes the asset code and the current
        /// unit code as parameters; the await lasts until the dialog closes.
        /// </summary>
        public async Task OpenNotas(string codigo)
        {

            var result = await dialogService.OpenAsync<ModalActivoFijo>("Notas de Activos Fijos",
                new Dictionary<string, object> { { "activoFijoCode", codigo }, { "unidadCode", unidadCode } },
                new DialogOptions() { Width = "95%", Height = "95%" });

        }

        /// <summary>
        /// Shows a warning alert with the given title and text.
        /// </summary>
        private async Task shown(string titulo, string descripcion)
        {
            await JS.MostrarMensaje(titulo, descripcion, IJSExtensions.TipoMensajeSweetAlert.warning);
        }

        /// <summary>
        /// Maps tipo to an alert: "success" to success, "fail" to error, "ayuda" to error with 2 as
        /// the last argument instead of 1; any other value shows nothing.
        /// </summary>
        private async Task shownOkFail(string titulo, string tipo)
        {
            if (tipo == "success")
                await JS.Confirm(titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.success, 1);
            if (tipo == "fail")
                await JS.Confirm(titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.error, 1);
            if (tipo == "ayuda")
                await JS.Confirm(titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.error, 2);
        }

        private List<Unidad> unidades { get; set; } = new();
        private List<Empleado> empleadosActivoFijo { get; set; } = new();
        /// <summary>
        /// "NADA" is the starting value of these codes, and the change handlers treat it as no
        /// selection.
        /// </summary>
        private string unidadCode = "NADA";
        private string activoFijoCode = "NADA";
        private string empleadoCode = "NADA";

        private async Task ValorUnidadCambiada()
        {
            // Cleared first so the export, RowExpand, the groups, the employees and the totals never
            // show the previous unit's data once a new unit is chosen.
            activosFijos = null;
            grupoActivoFijo = null;
            datosActivoFijoResponsable = null;
            empleadosActivoFijo = new();
            suma = 0;
            cantidad = 0;
            // Loads in order: the units again for the same country, then the assets. The groups,
            // the employees and the totals load only when the unit has at least one asset.
            if (unidadCode != "NADA")
            {
                await CargarUnidades(usuarioInfo[0].PaisUsuario);
                await CargarActivosFijos(unidadCode);
                // Take(1) yields a one-item list, or an empty list when there are no assets, so an
                // empty result does not throw here.
                selectedAF = activosFijos.Take(1).ToList();
                if (activosFijos.Count() == 0)
                {
                    await JS.MostrarMensaje("Información", "No hay Activos Fijos disponibles para la unidad de negocio",
                    IJSExtensions.TipoMensajeSweetAlert.info);
                }
                else
                {
                    await CargarGruposActivosFijos(unidadCode);
                    await CargarEmpleadosActivoFijo(unidadCode);
                    // For example, three assets costing 100, 250.50 and 0 give suma 350.50 and
                    // cantidad 3.
                    suma = activosFijos.Sum(o => o.BASE_GROSS);
                    cantidad = activosFijos.Count();
                    // A unit can have assets and still return no groups, in which case the same
                    // message is shown.
                    if (grupoActivoFijo.Count() == 0)
                    {
                        await JS.MostrarMensaje("Información", "No hay Activos Fijos disponibles para la unidad de negocio", IJSExtensions.TipoMensajeSweetAlert.info);
                    }

                }
            }
        }

        /// <summary>
        /// Clears the previous employee's rows, then loads the assets for the chosen employee
        /// within the current unidadCode. It sets the selection the same way as the unit handler
        /// and shows a message when nothing comes back.
        /// </summary>
        private async Task ValorEmpleadoCambiado()
        {
            datosActivoFijoResponsable = null;
            if (empleadoCode != "NADA")
            {
                await CargarActivosFijosResponsable(unidadCode, empleadoCode);
                selectedAF = datosActivoFijoResponsable.Take(1).ToList();
                if (datosActivoFijoResponsable.Count() == 0)
                {
                    await JS.MostrarMensaje("Información", "No hay Activos Fijos disponibles para el Empleado Seleccionado",
                    IJSExtensions.TipoMensajeSweetAlert.info);
                }
            }
        }

        /// <summary>
        /// Exports every asset of the current unit regardless of the active view or grid filters.
        /// activosFijos is null until a unit has been loaded, and the file then has only the header.
        /// </summary>
        private void ExportarExcel()
        {
            using (var excelPackage = new ExcelPackage())
            {
                //Create the WorkSheet
                var worksheet = excelPackage.Workbook.Worksheets.Add("Activos Fijos");

                // With the header flag set, the names of the anonymous type's properties become
                // row 1 starting at A1, followed by one row per asset; the returned range covers
                // header and data, which is styled below.
                var datos = worksheet.Cells["A1:A1"].LoadFromCollection(
                (from item in activosFijos ?? Enumerable.Empty<ActivoFijo>()
                 select new
                 {
                     // The ten properties fix the column order A to J, and the header range below
                     // assumes exactly ten, so adding a property needs a wider range there.
                     COMPRA = item.ASSET_CODE,
                     TITULO = item.S_HEAD,
                     ESTADO = item.STATUS,
                     DESCRIPCIÓN = item.DESCRAF,
                     COSTO = item.BASE_GROSS,
                     RESPONSABLE = item.RESPONSABLE,
                     LOCALIZACIÓN = item.ORIGEN_GEOGRAFICO,
                     TIPO = item.TIPO_ACTIVO,
                     GRUPO = item.GRUPO_ACTIVO,
                     SUBGRUPO = item.SUBGRUPO_ACTIVO
                 }), true);
                var modelTable = worksheet.Cells["A1:J1"];

                // Sets the width of every column in the sheet.
                worksheet.DefaultColWidth = 55;
                datos.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                datos.Style.Fill.PatternType = ExcelFillStyle.Solid;
                datos.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.WhiteSmoke);
                // Draws one medium border around the whole block, not around each cell.
                datos.Style.Border.BorderAround(ExcelBorderStyle.Medium);

                //Style the header
                modelTable.Style.Font.Bold = true;
                // The header is styled after the body so its white text on dark blue replaces the
                // WhiteSmoke fill the body range also gave the header row.
                modelTable.Style.Font.Color.SetColor(System.Drawing.Color.White);
                modelTable.Style.Fill.PatternType = ExcelFillStyle.Solid;
                modelTable.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.DarkBlue);

                // The file name carries the local time as yyyyMMdd_HHmmss. GetAsByteArray
                // serializes the workbook before the package is disposed at the end of the using
                // block.
                JS.GuardarComo("Excel " + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx", excelPackage.GetAsByteArray());
            }

        }
        /// <summary>
        /// A group row can expand only when ASSET_CODE is not the empty string; a null code still
        /// counts as expandable.
        /// </summary>
        void RowRender(RowRenderEventArgs<ActivoFijo> args)
        {
            args.Expandable = args.Data.ASSET_CODE != "";
        }
        /// <summary>
        /// The detail rows for a group are the loaded assets whose TIPO_ACTIVO equals the group's
        /// NAME, drawn through selectedAF1; this needs activosFijos to be loaded.
        /// </summary>
        void RowExpand(ActivoFijo act)
        {
            selectedAF1 = activosFijos.Where(o => o.TIPO_ACTIVO == act.NAME).ToList();

        }
        /// <summary>
        /// Starts true, so the group view is the one shown first.
        /// </summary>
        bool disabled = true;
        /// <summary>
        /// On the first render only, and only when assets are already loaded, expands the first
        /// asset in the captured grid and asks for another render.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender && activosFijos != null)
            {
                grid.ExpandRow(activosFijos.FirstOrDefault());
                StateHasChanged();
                base.OnAfterRender(firstRender);
            }
        }

    }
}

/*
 * Drives a page that copies tables from a chosen source database and business unit to a target one
 * by calling server endpoints over HTTP. On start it checks the database connection, then loads
 * the signed-in user's info, the database list and the business units for that user's country.
 * Choosing a source database and unit fetches its table list, which in the default mode (onoff
 * set) is split into master and movement tables. A master run enables the movement run, which
 * performs a restriction step, then bulk-copies each table and records a history entry. Results
 * build up in shared lists that the hand-built render tree shows, with flags such as loading,
 * espere and grilla switching views.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System;
using System.Diagnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using Radzen;
using Radzen.Blazor;
using Microsoft.JSInterop;
using JalnoVo.Shared.Migracion;
using System.Collections;

namespace JalnoVo.Client.Pages.Migracion
{

    /// <summary>
    /// Only authenticated users reach this component; it is served at the /Migracion route and
    /// builds its markup in code rather than from a template.
    /// </summary>
    [Authorize]
    [Route("/Migracion")]
    public class Migrar : ComponentBase
    {
        [Inject]
        NavigationManager NavigationManager { get; set; }
        [Inject]
        IJSRuntime JS { get; set; }
        /// <summary>
        /// Every server call in this page goes through this client as a relative GET whose JSON
        /// body is decoded into the target type.
        /// </summary>
        [Inject]
        HttpClient Http { get; set; }
        /// <summary>
        /// Supplied by an authentication state provider higher in the component tree; Usuario
        /// awaits it to get the signed-in name.
        /// </summary>
        [CascadingParameter]
        Task<AuthenticationState> authenticationState { get; set; }
        /// <summary>
        /// Filled by CargarInfoUsuario; OnInitializedAsync reads the country of entry 0, so the
        /// response must hold at least one entry.
        /// </summary>
        List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        /// <summary>
        /// Business units for the user's country, the data for both unit dropdowns, where BuCode is
        /// the stored value and BuNameConcat the shown text.
        /// </summary>
        List<Unidad> unidades { get; set; } = new List<Unidad>();
        /// <summary>
        /// Shared by the source and destination database dropdowns; each item's name is both its
        /// value and its label.
        /// </summary>
        List<BaseDeDatosTabla> basesDeDatos { get; set; } = new List<BaseDeDatosTabla>();
        /// <summary>
        /// Current selection of the multi-select list shown when onoff is false; MigrarxTabla walks
        /// it by index.
        /// </summary>
        IEnumerable<string> multipleTablas = new string[] { };        
        List<LogElrinix> logs { get; set; } = new List<LogElrinix>();
        /// <summary>
        /// Holds the rows of the most recent Migracion or Restricciones call; each call replaces
        /// it, so the master and table runs copy it into totalResultados before the next call.
        /// </summary>
        List<MigrarResultado> resultado { get; set; } = new List<MigrarResultado>();
        /// <summary>
        /// Rows of a whole master or table run, cleared at the start of each run and bound to the
        /// results grid.
        /// </summary>
        List<MigrarResultado> totalResultados { get; set; } = new List<MigrarResultado>();
        /// <summary>
        /// Rows returned by the latest Historial call.
        /// </summary>
        List<MigrarResultado> historial { get; set; } = new List<MigrarResultado>();

        //Variables
        private string baseOrigen = "NADA";
        /// <summary>
        /// Destination database and unit, set from the destination dropdowns and passed to every
        /// migration, restriction and history request.
        /// </summary>
        private string baseDestino = "NADA";
        private string unidadCodeOrigen = "NADA";
        private string unidadCodeDestino = "NADA";
        /// <summary>
        /// Comma-joined text of the last multi-select change, built in OnChangeOrigen.
        /// </summary>
        private string listaTablasOrigen = "";
        /// <summary>
        /// When false, an extra heading is drawn at the bottom of the page; focusing either
        /// database dropdown sets it back to true, as does a missing source choice in
        /// CargarTablasBaseDatos.
        /// </summary>
        bool habilitarTab = true;
        bool habilitarTablaOrigen = true;
        /// <summary>
        /// Selects the page mode: when true, tables are shown as fixed master and movement lists
        /// with separate buttons; when false, a virtualized multi-select list and a single button
        /// are shown instead.
        /// </summary>
        bool onoff = true;
        string mensaje = "";
        /// <summary>
        /// Result of the most recent bulk copy, read right after each copy in
        /// MigrarxTablaMovimientos.
        /// </summary>
        BulkCopyResult validaCopia = new BulkCopyResult();
        /// <summary>
        /// Connection check result; a Valida of 1 lets initialization go on.
        /// </summary>
        Conexion valida = new Conexion();
        private string user = "";
        /// <summary>
        /// Starts true so the first render shows the spinner view instead of the form; each loader
        /// sets it true before its request and false after.
        /// </summary>
        private bool loading = true;

        //Iconos
        string icono = "pending";

        //VARIABLES TABLAS SQL ORIGEN                                
        private IEnumerable<BaseDeDatosTabla> tablasBasesDatosOrigen;
        /// <summary>
        /// Current page of the loaded tables after filtering, bound to the virtualized list and
        /// rebuilt by virtualizacion.
        /// </summary>
        private IEnumerable<BaseDeDatosTabla> ctablasBasesDatosOrigen;
        /// <summary>
        /// Loaded tables whose categoria contains "Maestros", walked by the master run.
        /// </summary>
        private IEnumerable<BaseDeDatosTabla> ctablasBasesDatosOrigenMaestras;
        /// <summary>
        /// Loaded tables whose categoria contains "Movimientos", walked by the movement run.
        /// </summary>
        private IEnumerable<BaseDeDatosTabla> ctablasBasesDatosOrigenMovimientos;
        private string estado;

        /// <summary>
        /// Number of tables matching the current filter, given to the virtualized list so it can
        /// size itself; set in virtualizacion.
        /// </summary>
        int count;
        /// <summary>
        /// Progress figure built up by the master and table runs; see MigrarxTablaMaestros for how
        /// it reaches 100.
        /// </summary>
        double valor = 0;
        /// <summary>
        /// Disabled flag of the master button. With the starting values masters are enabled and
        /// movements disabled; a finished master run swaps them.
        /// </summary>
        bool boton1 = false;
        /// <summary>
        /// Disabled flag of the movement button; a finished movement run sets it back to true.
        /// </summary>
        bool boton2 = true;
        /// <summary>
        /// Shows the small spinner with the latest tiempo text beneath it.
        /// </summary>
        bool espere = false;
        /// <summary>
        /// Shows the results grid; the master run turns it on and the movement run turns it off.
        /// </summary>
        bool grilla = false;
        bool grilla2 = false;
        /// <summary>
        /// Elapsed time of the last bulk copy, formatted in MigrarxTablaMovimientos and shown under
        /// the spinner.
        /// </summary>
        private string tiempo = "";

        /// <summary>
        /// Builds the page by hand: a heading, then either the loading view or the source and
        /// destination cards, buttons, wait indicator and results grid. Sequence numbers are fixed
        /// per call site rather than per output position, which keeps Blazor's diffing stable when
        /// branches appear or vanish; each Open must be matched by a Close in the same branch.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div><h1>Migración de Información</h1></div>\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row justify-content-center");
            // While any loader runs, a spinner and a connection message replace the whole form.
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
                builder.AddMarkupContent(11, "\r\n                ");
                builder.AddMarkupContent(12, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                //Parámetros de origen
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "col-md-6");
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "card");
                builder.AddMarkupContent(17, "<div class=\"card-header\">\r\n                    Parámetros de Selección Origen\r\n                </div>\r\n                ");
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "card-body");
                builder.OpenElement(20, "div");
                builder.AddMarkupContent(21, "<label class=\"col-form-label\">Base de Datos</label>\r\n                        <br>\r\n                        ");
                builder.OpenComponent<RadzenDropDown<string>>(22);
                builder.AddAttribute(23, "Placeholder", "Seleccione...");
                builder.AddAttribute(24, "AllowFiltering", true);
                builder.AddAttribute(25, "Data", (object)basesDeDatos);
                builder.AddAttribute(26, "ValueProperty", "name");
                builder.AddAttribute(27, "TextProperty", "name");
                builder.AddAttribute(28, "Disabled", false);
                builder.AddAttribute(29, "AllowClear", true);
                // Any change of the source database reloads the table lists through
                // CargarTablasBaseDatos, which first checks that both a database and a unit are
                // chosen.
                builder.AddAttribute(30, "Change", EventCallback.Factory.Create<object>(this, args => CargarTablasBaseDatos()));
                builder.AddAttribute(31, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, mostrarTab));
                builder.AddAttribute(32, "Class", "w-100");
                // Value, ValueChanged and ValueExpression together form a two-way binding;
                // clearing the dropdown gives null, which is turned back into "NADA" so the checks
                // in CargarTablasBaseDatos see no choice.
                builder.AddAttribute(33, "Value", (object)baseOrigen);
                builder.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { baseOrigen = value ?? "NADA"; }));
                builder.AddAttribute(35, "ValueExpression", (Expression<Func<string>>)(() => baseOrigen));
                builder.CloseComponent();
                builder.CloseElement();
                // The unit dropdown appears only for these two database names; with any other
                // database no unit can be picked here, and CargarTablasBaseDatos needs one before
                // it loads tables.
                if (baseOrigen == "SunSystemsData" || baseOrigen == "SunSystemsDataMigration")
                {
                    builder.OpenElement(36, "div");
                    builder.AddMarkupContent(37, "<label class=\"col-form-label\">Unidad de Negocio</label>\r\n                            <br>\r\n                            ");
                    builder.OpenComponent<RadzenDropDown<string>>(38);
                    builder.AddAttribute(39, "Placeholder", "Seleccione Unidad de Negocio");
                    builder.AddAttribute(40, "AllowFiltering", true);
                    builder.AddAttribute(41, "Data", (object)unidades);
                    builder.AddAttribute(42, "ValueProperty", "BuCode");
                    builder.AddAttribute(43, "TextProperty", "BuNameConcat");
                    builder.AddAttribute(44, "Style", "margin-bottom: 10px; width:100%");
                    builder.AddAttribute(45, "Change", EventCallback.Factory.Create<object>(this, args => CargarTablasBaseDatos()));
                    builder.AddAttribute(46, "AllowClear", true);
                    builder.AddAttribute(47, "Value", (object)unidadCodeOrigen);
                    builder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { unidadCodeOrigen = value ?? "NADA"; }));
                    builder.AddAttribute(49, "ValueExpression", (Expression<Func<string>>)(() => unidadCodeOrigen));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                // In the default mode the two lists below only display the categorized tables:
                // Disabled is bound to onoff, which is true inside this branch, so nothing can be
                // selected in them.
                if (onoff)
                {
                    builder.OpenElement(50, "div");
                    builder.AddMarkupContent(51, "<label class=\"col-form-label\">Tablas Maestras</label>\r\n                            <br>");
                    // Each list is drawn only once a source unit is chosen, since the categorized
                    // sets come from a table request that needs that unit.
                    if (unidadCodeOrigen != "NADA")
                    {
                        builder.OpenComponent<RadzenListBox<string>>(52);
                        builder.AddAttribute(53, "Data", (object)ctablasBasesDatosOrigenMaestras);
                        builder.AddAttribute(54, "TextProperty", "name");
                        builder.AddAttribute(55, "ValueProperty", "name");
                        builder.AddAttribute(56, "Style", "height:200px");
                        builder.AddAttribute(57, "Disabled", onoff);
                        builder.AddAttribute(58, "Class", "w-100");
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(59, "\r\n                        ");
                    builder.OpenElement(60, "div");
                    builder.AddMarkupContent(61, "<label class=\"col-form-label\">Tablas Movimientos</label>\r\n                            <br>");
                    if (unidadCodeOrigen != "NADA")
                    {
                        builder.OpenComponent<RadzenListBox<string>>(62);
                        builder.AddAttribute(63, "Data", (object)ctablasBasesDatosOrigenMovimientos);
                        builder.AddAttribute(64, "TextProperty", "name");
                        builder.AddAttribute(65, "ValueProperty", "name");
                        builder.AddAttribute(66, "Style", "height:200px");
                        builder.AddAttribute(67, "Disabled", onoff);
                        builder.AddAttribute(68, "Class", "w-100");
                        builder.CloseComponent();
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(69, "div");
                    builder.AddMarkupContent(70, "<label class=\"col-form-label\">Tablas Disponibles</label>\r\n                            <br>\r\n                            ");
                    // Virtualized list: it shows ctablasBasesDatosOrigen, one page of the loaded
                    // tables, and calls virtualizacion for new pages as the user scrolls or
                    // filters, with Count giving the filtered total.
                    builder.OpenComponent<RadzenListBox<IEnumerable<string>>>(71);
                    builder.AddAttribute(72, "AllowVirtualization", true);
                    builder.AddAttribute(73, "Count", count);
                    builder.AddAttribute(74, "LoadData", EventCallback.Factory.Create<LoadDataArgs>(this, virtualizacion));
                    builder.AddAttribute(75, "Placeholder", "Seleccione...");
                    builder.AddAttribute(76, "AllowFiltering", true);
                    builder.AddAttribute(77, "FilterCaseSensitivity", FilterCaseSensitivity.Default);
                    builder.AddAttribute(78, "Multiple", true);
                    builder.AddAttribute(79, "Data", (object)ctablasBasesDatosOrigen);
                    builder.AddAttribute(80, "TextProperty", "name");
                    builder.AddAttribute(81, "ValueProperty", "name");
                    // OnChangeOrigen records the selection as text; multipleTablas itself is kept
                    // current by the ValueChanged binding below.
                    builder.AddAttribute(82, "Change", EventCallback.Factory.Create<object>(this, args => OnChangeOrigen(args)));
                    builder.AddAttribute(83, "Style", "height:200px");
                    builder.AddAttribute(84, "Class", "w-100");
                    builder.AddAttribute(85, "Value", (object)multipleTablas);
                    builder.AddAttribute(86, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, value => { multipleTablas = value; }));
                    builder.AddAttribute(87, "ValueExpression", (Expression<Func<IEnumerable<string>>>)(() => multipleTablas));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.AddMarkupContent(88, "<div><div class=\"col-md-6\"><label>Por Defecto</label></div></div>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(89, "\r\n        ");

                //Parámetros de destino
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "col-md-6");
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "card");
                builder.AddMarkupContent(94, "<div class=\"card-header\">\r\n                    Parámetros de Selección Destino\r\n                </div>\r\n                ");
                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "card-body");
                builder.OpenElement(97, "div");
                builder.AddMarkupContent(98, "<label class=\"col-form-label\">Base de Datos</label>\r\n                        <br>\r\n                        ");
                builder.OpenComponent<RadzenDropDown<string>>(99);
                builder.AddAttribute(100, "Placeholder", "Seleccione...");
                builder.AddAttribute(101, "AllowFiltering", true);
                builder.AddAttribute(102, "Data", (object)basesDeDatos);
                builder.AddAttribute(103, "ValueProperty", "name");
                builder.AddAttribute(104, "TextProperty", "name");
                builder.AddAttribute(105, "Disabled", false);
                builder.AddAttribute(106, "AllowClear", true);
                builder.AddAttribute(107, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, mostrarTab));
                builder.AddAttribute(108, "Class", "w-100");
                builder.AddAttribute(109, "Value", (object)baseDestino);
                // Unlike the source dropdown, clearing the destination stores null rather than
                // "NADA".
                builder.AddAttribute(110, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { baseDestino = value; }));
                builder.AddAttribute(111, "ValueExpression", (Expression<Func<string>>)(() => baseDestino));
                builder.CloseComponent();
                builder.CloseElement();
                // The same two database names as on the source side decide whether a destination
                // unit can be picked.
                if (baseDestino == "SunSystemsData" || baseDestino == "SunSystemsDataMigration")
                {
                    builder.OpenElement(112, "div");
                    builder.AddMarkupContent(113, "<label class=\"col-form-label\">Unidad de Negocio</label>\r\n                            <br>\r\n                            ");
                    builder.OpenComponent<RadzenDropDown<string>>(114);
                    builder.AddAttribute(115, "Placeholder", "Seleccione Unidad de Negocio");
                    builder.AddAttribute(116, "AllowFiltering", true);
                    builder.AddAttribute(117, "Data", (object)unidades);
                    builder.AddAttribute(118, "ValueProperty", "BuCode");
                    builder.AddAttribute(119, "TextProperty", "BuNameConcat");
                    builder.AddAttribute(120, "Style", "margin-bottom: 10px; width:100%");
                    builder.AddAttribute(121, "AllowClear", true);
                    // A change on the destination unit dropdown shows an information message
                    // through Mensaje.
                    builder.AddAttribute(122, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Mensaje));
                    builder.AddAttribute(123, "Value", (object)unidadCodeDestino);
                    builder.AddAttribute(124, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { unidadCodeDestino = value; }));
                    builder.AddAttribute(125, "ValueExpression", (Expression<Func<string>>)(() => unidadCodeDestino));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(126, "\r\n                ");

                //Botones
                builder.OpenElement(127, "div");
                // In the default mode the master button is offered only for the two named
                // destination databases; the movement button is shown in this branch in every case
                // but starts disabled until a master run completes.
                if (onoff)
                {
                    builder.OpenElement(128, "div");
                    builder.AddAttribute(129, "class", "row justify-content-center");
                    if (baseDestino == "SunSystemsData" || baseDestino == "SunSystemsDataMigration")
                    {
                        builder.OpenElement(130, "div");
                        builder.AddAttribute(131, "class", "col-md-6 justify-content-center");
                        builder.OpenComponent<RadzenButton>(132);
                        builder.AddAttribute(133, "ButtonStyle", ButtonStyle.Secondary);
                        builder.AddAttribute(134, "Text", "Migrar Maestros");
                        builder.AddAttribute(135, "Icon", "check_circle");
                        builder.AddAttribute(136, "Style", "margin-bottom:20px");
                        builder.AddAttribute(137, "Disabled", boton1);
                        builder.AddAttribute(138, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, MigrarxTablaMaestros));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.OpenElement(139, "div");
                    builder.OpenComponent<RadzenButton>(140);
                    builder.AddAttribute(141, "ButtonStyle", ButtonStyle.Secondary);
                    builder.AddAttribute(142, "Text", "Migrar Movimientos");
                    builder.AddAttribute(143, "Icon", "check_circle");
                    builder.AddAttribute(144, "Style", "margin-bottom:20px");
                    builder.AddAttribute(145, "Disabled", boton2);
                    builder.AddAttribute(146, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, MigrarxTablaMovimientos));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    // In the multi-select mode a single button migrates whatever tables are
                    // selected in the list.
                    builder.OpenElement(147, "div");
                    builder.AddAttribute(148, "class", "row justify-content-center");
                    builder.OpenElement(149, "div");
                    builder.AddAttribute(150, "class", "col-md-6 justify-content-center");
                    builder.OpenComponent<RadzenButton>(151);
                    builder.AddAttribute(152, "ButtonStyle", ButtonStyle.Secondary);
                    builder.AddAttribute(153, "Text", "Migrar Tablas");
                    builder.AddAttribute(154, "Icon", "check_circle");
                    builder.AddAttribute(155, "Style", "margin-bottom:20px");
                    builder.AddAttribute(156, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, MigrarxTabla));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(157, "\r\n            ");

                //Espera
                builder.OpenElement(158, "div");
                // Set at the start of the master and movement runs and cleared when they finish.
                if (espere)
                {
                    builder.OpenElement(159, "div");
                    builder.AddAttribute(160, "class", "row justify-content-center");
                    builder.OpenElement(161, "div");
                    builder.AddAttribute(162, "class", "col-md-6 justify-content-center");
                    builder.OpenComponent<RadzenImage>(163);
                    builder.AddAttribute(164, "Path", "img/loading-11.gif");
                    builder.AddAttribute(165, "Style", "width:70px;");
                    builder.CloseComponent();
                    builder.OpenElement(166, "div");
                    builder.AddContent(167, tiempo);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(168, "\r\n            ");

                //Resultados
                builder.OpenElement(169, "div");
                // The grid shows totalResultados in pages of five, with filtering off and sorting
                // and column resizing on.
                if (grilla)
                {
                    builder.OpenComponent<RadzenDataGrid<MigrarResultado>>(170);
                    builder.AddAttribute(171, "AllowFiltering", false);
                    builder.AddAttribute(172, "AllowColumnResize", true);
                    builder.AddAttribute(173, "FilterMode", FilterMode.Advanced);
                    builder.AddAttribute(174, "AllowSorting", true);
                    builder.AddAttribute(175, "PageSize", 5);
                    builder.AddAttribute(176, "AllowPaging", true);
                    builder.AddAttribute(177, "PagerHorizontalAlign", HorizontalAlign.Left);
                    builder.AddAttribute(178, "ShowPagingSummary", true);
                    // ToList gives the grid a new copy of the accumulated results on each render.
                    builder.AddAttribute(179, "Data", (object)totalResultados.ToList());
                    builder.AddAttribute(180, "ColumnWidth", "300px");
                    builder.AddAttribute(181, "LogicalFilterOperator", LogicalFilterOperator.Or);
                    // Five columns map the ACCION, TablaOrigen, TablaDestino, Cantidad and Mensaje
                    // properties to their headings.
                    builder.AddAttribute(182, "Columns", (RenderFragment)(columnas =>
                    {
                        columnas.OpenComponent<RadzenDataGridColumn<MigrarResultado>>(183);
                        columnas.AddAttribute(184, "Property", "ACCION");
                        columnas.AddAttribute(185, "Title", "Estado");
                        columnas.AddAttribute(186, "Width", "140px");
                        columnas.CloseComponent();
                        columnas.AddMarkupContent(187, "\r\n                            ");
                        columnas.OpenComponent<RadzenDataGridColumn<MigrarResultado>>(188);
                        columnas.AddAttribute(189, "Property", "TablaOrigen");
                        columnas.AddAttribute(190, "Title", "Tabla Origen");
                        columnas.AddAttribute(191, "Width", "140px");
                        columnas.CloseComponent();
                        columnas.AddMarkupContent(192, "\r\n                            ");
                        columnas.OpenComponent<RadzenDataGridColumn<MigrarResultado>>(193);
                        columnas.AddAttribute(194, "Property", "TablaDestino");
                        columnas.AddAttribute(195, "Title", "Tabla Destino");
                        columnas.AddAttribute(196, "Width", "140px");
                        columnas.CloseComponent();
                        columnas.AddMarkupContent(197, "\r\n                            ");
                        columnas.OpenComponent<RadzenDataGridColumn<MigrarResultado>>(198);
                        columnas.AddAttribute(199, "Property", "Cantidad");
                        columnas.AddAttribute(200, "Title", "Registros");
                        columnas.AddAttribute(201, "Width", "140px");
                        columnas.CloseComponent();
                        columnas.AddMarkupContent(202, "\r\n                            ");
                        columnas.OpenComponent<RadzenDataGridColumn<MigrarResultado>>(203);
                        columnas.AddAttribute(204, "Property", "Mensaje");
                        columnas.AddAttribute(205, "Title", "Resultado");
                        columnas.AddAttribute(206, "Width", "140px");
                        columnas.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(207, "\r\n<br>");
            // Drawn only while habilitarTab is false.
            if (!habilitarTab)
            {
                builder.AddMarkupContent(208, "<h4>HOLA</h4>");
            }
            builder.AddMarkupContent(209, "<br>");
        }

        /// <summary>
        /// Fetches the profile rows for the given user name, escaped into the query string, and
        /// stores them in usuarioInfo.
        /// </summary>
        private async Task CargarInfoUsuario(string pUsuario)
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
            usuarioInfo = result;
            loading = false;
        }
        /// <summary>
        /// Asks the server to check the connection named in the query and stores the answer;
        /// OnInitializedAsync reads its Valida field.
        /// </summary>
        private async Task ValidarConexion()
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=Migracion.Data");
            valida = result;
            loading = false;
        }
        /// <summary>
        /// Loads the business units for a country code, appended to the query as given, into
        /// unidades.
        /// </summary>
        private async Task CargarUnidades(string pPais)
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<List<Unidad>>("Unidad/GetUnidadesNegocio?pais=" + pPais);
            unidades = result;
            loading = false;
        }
        /// <summary>
        /// Loads the database names offered in both database dropdowns.
        /// </summary>
        private async Task CargarBasesDeDatos()
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<List<BaseDeDatosTabla>>("Migracion/GetBasesDatos");
            basesDeDatos = result;
            loading = false;
        }
        /// <summary>
        /// Loads the tables for a schema, database, unit and estado value into
        /// tablasBasesDatosOrigen, with every value appended to the query as given;
        /// CargarTablasBaseDatos and virtualizacion derive the shown lists from this set.
        /// </summary>
        private async Task CargarTablasBasesDeDatos(string pSchema, string pBd, string pUnidad, string pEstado)
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<IEnumerable<BaseDeDatosTabla>>("Migracion/GetTablasBasesDatos?SCHEMA=" + pSchema + "&BD=" + pBd + "&UNIT=" + pUnidad + "&ESTADO=" + pEstado);
            tablasBasesDatosOrigen = result;
            loading = false;
        }
        /// <summary>
        /// Order matters: the connection is checked first, and only on success is the user name
        /// read, its info fetched, then the databases and finally the units, whose country comes
        /// from the usuarioInfo loaded one step before.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            if (valida.Valida == 1)
            {
                await Usuario();
                await CargarInfoUsuario(user);
                await CargarBasesDeDatos();
                await CargarUnidades(usuarioInfo[0].PaisUsuario);
            }
            else
            {
                // On a failed check a message is shown and loading is already false, so the form
                // renders with empty database dropdowns.
                await IJSExtensions.MostrarMensaje(JS, "Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }

        /// <summary>
        /// Shows a warning popup with the given title and text.
        /// </summary>
        async Task shown(string titulo, string descripcion)
        {
            await IJSExtensions.MostrarMensaje(JS, titulo, descripcion, IJSExtensions.TipoMensajeSweetAlert.warning);
        }
        /// <summary>
        /// Maps a type word to a confirm popup: "success" gives a success icon and "fail" an error
        /// icon, both with final argument 1, while "ayuda" gives an error icon with argument 2. Any
        /// other word shows nothing, and the title is passed as both title and text.
        /// </summary>
        async Task shownOkFail(string titulo, string tipo)
        {
            if (tipo == "success")
            {
                await IJSExtensions.Confirm(JS, titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.success, 1);
            }
            if (tipo == "fail")
            {
                await IJSExtensions.Confirm(JS, titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.error, 1);
            }
            if (tipo == "ayuda")
            {
                await IJSExtensions.Confirm(JS, titulo, titulo, IJSExtensions.TipoMensajeSweetAlert.error, 2);
            }
        }       

        /// <summary>
        /// Reloads the source table lists after a change of source database or unit.
        /// </summary>
        private async Task CargarTablasBaseDatos()
        {
            // "NADA" is the placeholder value meaning nothing has been chosen (clearing a source
            // dropdown sets it back), and both database and unit are required before tables are
            // requested.
            if (baseOrigen == "NADA" || unidadCodeOrigen == "NADA")
            {
                // The tables already loaded are left as they were; only the bottom heading is
                // hidden and a message shown.
                habilitarTab = true;
                await IJSExtensions.MostrarMensaje(JS, "Información", "Debe Seleccionar una Base de Datos/Unidad", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else if (onoff == true)
            {
                // In the default mode the request uses estado "1" and the result is split by
                // categoria: a category containing "Movimientos" goes to the movement list and one
                // containing "Maestros" to the master list. A category holding both words lands in
                // both lists, one holding neither in none.
                var estado = "1";
                await CargarTablasBasesDeDatos("dbo", baseOrigen, unidadCodeOrigen, estado);
                var movimientos = tablasBasesDatosOrigen.AsQueryable();
                //Tablas Movimientos
                ctablasBasesDatosOrigenMovimientos = movimientos.Where(c => c.categoria.Contains("Movimientos")).ToList();
                //Tablas Maestros
                var maestros = tablasBasesDatosOrigen.AsQueryable();
                ctablasBasesDatosOrigenMaestras = maestros.Where(c => c.categoria.Contains("Maestros")).ToList();
            }
            else
            {
                // In the multi-select mode the request uses estado "0"; the page on screen then
                // comes from virtualizacion reading tablasBasesDatosOrigen.
                var estado = "0";
                await CargarTablasBasesDeDatos("dbo", baseOrigen, unidadCodeOrigen, estado);
            }
        }

        /// <summary>
        /// Reads the signed-in name into the user field, or an empty string when not authenticated;
        /// the local variable named user shadows the field, hence this.user.
        /// </summary>
        async Task Usuario()
        {
            var auth = await authenticationState;
            var user = auth.User;
            if (user.Identity.IsAuthenticated)
            {
                Console.WriteLine(user.Identity.Name);
                this.user = user.Identity.Name;
            }
            else
            {
                this.user = "";
            }
        }
        /// <summary>
        /// Requests the migration of one table from the source database, schema and unit to the
        /// destination ones, with every argument appended to the query as given; the returned rows
        /// replace resultado.
        /// </summary>
        private async Task Migracion(string pBdorg,string pSchorg,string pBddes,string pSchdes,string pUntorg,string pUntdes,string pTblorg,string pTbldes)
        {
            var result = await Http.GetFromJsonAsync<List<MigrarResultado>>("Migracion/GenerarMigracion?bdorg=" + pBdorg+"&schorg="+ pSchorg + "&bddes=" +pBddes+ "&schdes=" + pSchdes + "&untorg=" + pUntorg + "&untdes=" + pUntdes + "&tblorg=" + pTblorg + "&tbldes=" + pTbldes);
            resultado = result;
        }
        /// <summary>
        /// Requests the restriction step for one destination table and a type word; the rows
        /// returned also replace resultado, and MigrarxTablaMovimientos does not copy them into
        /// totalResultados.
        /// </summary>
        private async Task Restricciones(string pBddes, string pSchdes, string pUntdes, string pTbldes, string pTipo)
        {
            var result = await Http.GetFromJsonAsync<List<MigrarResultado>>("Migracion/Restricciones?bddes=" +pBddes + "&schdes=" + pSchdes +  "&untdes=" + pUntdes + "&tbldes=" + pTbldes + "&tipo=" + pTipo);
            resultado = result;
        }
        /// <summary>
        /// Runs a server-side bulk copy of the named table and keeps the outcome in validaCopia for
        /// the caller to read right after.
        /// </summary>
        private async Task copia(string pTabla)
        {
            var result = await Http.GetFromJsonAsync<BulkCopyResult>("Migracion/BulkCopia?tabla=" + pTabla );
            validaCopia = result;
        }
        /// <summary>
        /// Records one copy's outcome: destination database, schema and table, the source,
        /// destination and migrated row counts, elapsed time and message.
        /// </summary>
        private async Task Historial(string pValida,string pBddestino,string pSchemadestino,string pTabladestino,int pCantidadorigen,int pCantidaddestino,int pCantidadmigrada,string pTiempo,string pMensaje)
        {
            // Parameters are combined partly by concatenation and partly with string.Format; the
            // elapsed time string is sent in its raw form and the message escaped.
            var result = await Http.GetFromJsonAsync<List<MigrarResultado>>("Migracion/AgregarHistorial?valida=" + pValida + "&bddestino=" + pBddestino + "&schemadestino=" + pSchemadestino + 
                string.Format("&tabladestino={0}&cantidadorigen={1}&cantidaddestino={2}&cantidadmigrada={3}&tiempo={4}&mensaje={5}", pTabladestino, pCantidadorigen,pCantidaddestino,pCantidadmigrada,pTiempo,Uri.EscapeDataString(pMensaje ?? "")));
            historial = result;
        }
        /// <summary>
        /// Loads log rows for a unit and a planos value into logs.
        /// </summary>
        private async Task GetLogElrinix(string pUnidad, string pPlanos)
        {
            loading = true;
            var result = await Http.GetFromJsonAsync<List<LogElrinix>>("Movimiento/GetLogElrinix?unidad=" + pUnidad + "&planos=" + pPlanos);
            logs = result;
            loading = false;
        }

        /// <summary>
        /// Migrates each master table in turn. The name loses its prefix up to the first
        /// underscore, so "ABC_CUENTAS" becomes "CUENTAS" and "A_B_C" becomes "B_C"; with no
        /// underscore IndexOf gives -1 and the whole name is kept. That name is used as both source
        /// and target table.
        /// </summary>
        async Task MigrarxTablaMaestros()
        {
            mensaje = "";
            espere = true;
            grilla = true;
            grilla2 = false;
            // Clearing both lists first means the grid starts empty for this run.
            resultado.Clear();
            totalResultados.Clear();
            valor = 0;
            if (onoff)
            {
                string tabla = "";
                new List<MigrarResultado>();
                foreach (var item in ctablasBasesDatosOrigenMaestras)
                {
                    resultado.Clear();
                    mensaje = "Migrando Tablas... Espere";
                    tabla = item.name.Substring(item.name.IndexOf("_") + 1);
                    // Each await finishes before the next table starts, so tables are migrated one
                    // after another, never in parallel.
                    await Migracion(baseOrigen, "dbo", baseDestino, "dbo", unidadCodeOrigen, unidadCodeDestino, tabla, tabla);
                    totalResultados.AddRange(resultado);
                    // 100 / Count() is integer division: with 3 tables each step adds 33, giving
                    // 99, and the line after the loop adds the remaining 1 to reach 100. With no
                    // tables the loop body and its division never run.
                    valor = valor + (100 / ctablasBasesDatosOrigenMaestras.Count());
                    // Rendering between tables lets the grid grow as each table's rows are added,
                    // while later tables are still pending.
                    await InvokeAsync(StateHasChanged);
                }
                await Task.WhenAll();
                valor = valor + (100 - valor);
                mensaje = "Migración de Tablas Completa";
                // A finished run disables the master button and enables the movement button.
                boton2 = false;
                boton1 = true;
            }
            espere = false;
        }
        /// <summary>
        /// Same loop as the master run, but over the tables chosen in the multi-select list; it
        /// changes neither the spinner nor the grid flags.
        /// </summary>
        async Task MigrarxTabla()
        {
            mensaje = "";
            resultado.Clear();
            totalResultados.Clear();
            valor = 0;
            if (onoff == false)
            {
                new List<MigrarResultado>();
                for (int i = 0; i < multipleTablas.Count(); i++)
                {
                    resultado.Clear();
                    mensaje = "Migrando Maestros... Espere";
                    // Each selected table, with the same trimming rule as for masters: the prefix up
                    // to the first underscore is dropped, and the name is used as source and target.
                    var tabla = multipleTablas.ElementAt(i).Substring(multipleTablas.ElementAt(i).IndexOf("_") + 1);
                    await Migracion(baseOrigen, "dbo", baseDestino, "dbo", unidadCodeOrigen, unidadCodeDestino, tabla, tabla);
                    totalResultados.AddRange(resultado);
                    // Same progress rule as for masters: 6 selected tables add 16 each, 96 in all,
                    // and the top-up after the loop brings it to 100.
                    valor = valor + (100 / multipleTablas.Count());
                    await InvokeAsync(StateHasChanged);
                }
                await Task.WhenAll();
                valor = valor + (100 - valor);
                mensaje = "Migración de Maestros Completa";
            }
        }
        /// <summary>
        /// Runs the movement migration in two passes: first the restriction step for every movement
        /// table on the destination, then one bulk copy per table, each timed and written to the
        /// history.
        /// </summary>
        async Task MigrarxTablaMovimientos()
        {
            mensaje = "";
            valor = 0;
            resultado.Clear();
            espere = true;
            grilla = false;
            grilla2 = true;
            Stopwatch timeMeasure = new Stopwatch();

            if (onoff == true)
            {
                string tabla = "";
                mensaje = "Eliminando Restricciones en Movimientos... Espere";
                resultado.Clear();
                valor = 0;
                // Every restriction call finishes before any copy starts; these calls use the
                // trimmed name, while the copies and the history below use the full item name.
                foreach (var item in ctablasBasesDatosOrigenMovimientos)
                {
                    resultado.Clear();
                    tabla = item.name.Substring(item.name.IndexOf("_") + 1);
                    await Restricciones(baseDestino, "dbo", unidadCodeDestino, tabla, "movimiento");
                }
                // Copies run one table at a time. The stopwatch is restarted around each copy, so
                // the time shown and recorded is that table's own.
                foreach (var item in ctablasBasesDatosOrigenMovimientos)
                {
                    mensaje = "Migrando Movimientos... Espere";
                    timeMeasure.Restart();
                    await copia(item.name);
                    timeMeasure.Stop();
                    string mn = validaCopia.Mensaje;
                    // The null check on validaCopia comes after its Mensaje has already been read,
                    // so a null result fails on the line above. mn is this table's message, and
                    // changes to "OK" for a blank message.
                    if (validaCopia.Mensaje == "" || validaCopia.Mensaje == " " || validaCopia == null)
                    {
                        mn = "OK";
                    }

                    // Elapsed is split into its parts: 65.25 seconds gives
                    // "Tiempo:0H:1m:5s:250ms". Hours is only the hour part, so whole days would
                    // not show.
                    tiempo = string.Format("Tiempo:{0}H:{1}m:{2}s:{3}ms", timeMeasure.Elapsed.Hours, timeMeasure.Elapsed.Minutes, timeMeasure.Elapsed.Seconds, timeMeasure.Elapsed.Milliseconds);
                    // Valida is sent as text together with the three counts from the same copy
                    // result.
                    await Historial(validaCopia.Valida.ToString(), baseDestino, "dbo", item.name, validaCopia.CantidadOrigen, validaCopia.CantidadDestino, validaCopia.CantidadMigrada, tiempo, mn);
                }
                espere = false;
                // Disables the movement button again once all copies are done.
                boton2 = true;
            }
        }
        /// <summary>
        /// Serves the virtualized list: filters the loaded tables by a case-insensitive substring
        /// of name, stores the filtered total in count, then skips Skip items (0 if absent) and
        /// takes Top items (10 if absent). For 25 matches with Skip 20 and no Top, count is 25 and
        /// the last 5 are shown. Nothing changes until tablasBasesDatosOrigen has been loaded.
        /// </summary>
        private void virtualizacion(LoadDataArgs args)
        {
            if (tablasBasesDatosOrigen != null)
            {
                var query = tablasBasesDatosOrigen.AsQueryable();
                if (!string.IsNullOrEmpty(args.Filter))
                {
                    query = query.Where(c => c.name.ToLower().Contains(args.Filter.ToLower()));
                }
                count = query.Count();
                ctablasBasesDatosOrigen = query.Skip(args.Skip.HasValue ? args.Skip.Value : 0).Take(args.Top.HasValue ? args.Top.Value : 10).ToList();
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// A multi-select sends the chosen names as a sequence, which is joined as "A, B"; any
        /// other value is turned into text directly.
        /// </summary>
        void OnChangeOrigen(object value)
        {
            listaTablasOrigen = (value is IEnumerable<object> valores ? string.Join(", ", valores) : value).ToString();
            Console.WriteLine(listaTablasOrigen);
        }
        /// <summary>
        /// Called when either database dropdown gets focus, hiding the extra bottom heading.
        /// </summary>
        void mostrarTab()
        {
            habilitarTab = true;
        }
        /// <summary>
        /// Shows a fixed information popup; bound to changes on the destination unit dropdown.
        /// </summary>
        async Task Mensaje()
        {
            await IJSExtensions.MostrarMensaje(JS, "Información", "MESNAJE", IJSExtensions.TipoMensajeSweetAlert.info);
        }

    }


}

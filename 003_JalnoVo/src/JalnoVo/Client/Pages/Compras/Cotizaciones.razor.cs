/*
 * Renders a quotation page for a route id. It first checks the database connection, then loads the
 * signed-in user, every order of type "CO" and the supplier list. When the id is not "SN", it also
 * preselects that order and loads its lines. BuildRenderTree shows a loading banner until po is
 * set, then a collapsible order grid; once poSel holds a record, it adds information, contract,
 * upload, reference and line-detail panels. The handlers share poSel, poGrid, proveedorCode and
 * proveedorSeleccionado, and ValorProveedorCambiado must fill proveedorSeleccionado before navegar
 * can use it to change the supplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Json;
using Radzen.Blazor;
using Radzen;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using JalnoVo.Client.Shared;

namespace JalnoVo.Client.Pages.Compras
{
    /// <summary>
    /// Only authenticated users reach the page, and the route segment after /Cotizacion/ is bound
    /// to id.
    /// </summary>
    [Authorize]
    [Route("/Cotizacion/{id}")]
    public class Cotizaciones : ComponentBase
    {
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] DialogService dialogService { get; set; }
        [Inject] IJSRuntime JSRuntime { get; set; }
        [Inject] IJSRuntime JS { get; set; }
        [Inject] HttpClient Http { get; set; }
        [CascadingParameter] private Task<AuthenticationState> authenticationState { get; set; }
        /// <summary>
        /// The value "SN" means no order is preselected; any other value goes as-is into the query
        /// strings of CargarPOId and CargarPOGrid.
        /// </summary>
        [Parameter] public string id { get; set; }
        /// <summary>
        /// Set either by the top grid's ValueChanged or by CargarPOId; every panel reads only the
        /// first element.
        /// </summary>
        private IList<PO> poSel;
        private IList<LineaPO> poDistSel;
        /// <summary>
        /// Emptied each time the supplier dropdown changes.
        /// </summary>
        private List<ArchivoProveedor> archivosProveedor { get; set; } = new List<ArchivoProveedor>();
        /// <summary>
        /// Null means startup has not finished, which is what makes BuildRenderTree draw the
        /// loading banner instead of the page.
        /// </summary>
        IEnumerable<PO> po;
        /// <summary>
        /// Replaced by the response of ValidarConexion; OnInitializedAsync treats Valida == 1 as
        /// success.
        /// </summary>
        Conexion valida = new Conexion();
        private List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        bool loading = true;
        /// <summary>
        /// Holds the authenticated user's name, or an empty string when the principal is not
        /// authenticated.
        /// </summary>
        string user = "";
        /// <summary>
        /// "NADA" is the sentinel for "no replacement supplier chosen"; the dropdown binds to this
        /// field in both directions, and navegar checks it before changing the supplier.
        /// </summary>
        private string proveedorCode = "NADA";
        /// <summary>
        /// Suppliers whose IdNitCc equals proveedorCode, filtered by ValorProveedorCambiado;
        /// navegar uses element 0 as the new supplier.
        /// </summary>
        private List<Proveedor> proveedorSeleccionado { get; set; } = new List<Proveedor>();
        private List<Proveedor> proveedores { get; set; } = new List<Proveedor>();
        /// <summary>
        /// Lines of the order last opened; while null the Referencias panel is not rendered, and
        /// CambioPOGrid sets it to null before reloading.
        /// </summary>
        private IList<LineaPO> poGrid;
        /// <summary>
        /// Filled by CargarPODemanda; navegar reads MISC_REF_2 and MISC_REF_1 from each record to
        /// build the contract message.
        /// </summary>
        private IList<PO> poDemanda;
        /// <summary>
        /// Holds the list returned by the supplier-change PUT.
        /// </summary>
        private IList<PO> poCambio;
        MailResult validam = new MailResult();
        private IList<LineaPO> polDemanda;
        private int count;
        /// <summary>
        /// True when the page opens on a specific id, so the order list starts folded.
        /// </summary>
        private bool colapsed;
        /// <summary>
        /// Stays false until navegar runs, and until then the Contrato column renders a single
        /// space.
        /// </summary>
        private bool mostrar;
        /// <summary>
        /// Assigned through the component reference capture when the upload control renders.
        /// </summary>
        private RadzenUpload upload;
        private EventConsole console;

        /// <summary>
        /// The integer in each builder call is the sequence number the renderer uses to match
        /// frames between renders, so changing them alters how the diff pairs old and new output.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>Cotizaciones</h1>");
            // po becomes non-null only after CargarPO succeeds or after the failed-connection
            // branch assigns an empty list; until then only the banner is emitted and the method
            // returns.
            if (po == null)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "row");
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

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col-md-12 justify-content-center");
            builder.OpenComponent<RadzenFieldset>(15);
            builder.AddAttribute(16, "AllowCollapse", true);
            // Reads colapsed as set during OnInitializedAsync, so an order opened from the route
            // starts with this list folded.
            builder.AddAttribute(17, "Collapsed", colapsed);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(listado =>
            {
                listado.OpenComponent<RadzenDataGrid<PO>>(19);
                listado.AddAttribute(20, "ColumnWidth", "300px");
                listado.AddAttribute(21, "AllowFiltering", true);
                listado.AddAttribute(22, "AllowPaging", true);
                listado.AddAttribute(23, "PageSize", 5);
                listado.AddAttribute(24, "AllowSorting", true);
                listado.AddAttribute(25, "Data", po);
                listado.AddAttribute(26, "Value", poSel);
                // Selecting rows replaces poSel, and because BuildRenderTree runs again after the
                // callback, the panels below then show the first selected order.
                listado.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<IList<PO>>(this, (IList<PO> valor) => { poSel = valor; }));
                listado.AddAttribute(28, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<PO>>(29);
                    columnas.AddAttribute(30, "Width", "100px");
                    columnas.AddAttribute(31, "Groupable", false);
                    columnas.AddAttribute(32, "Filterable", false);
                    columnas.AddAttribute(33, "Sortable", false);
                    // Each row gets an Abrir button built from the row's own PO record.
                    columnas.AddAttribute(34, "Template", (RenderFragment<PO>)(data => celda =>
                    {
                        celda.OpenComponent<RadzenButton>(35);
                        celda.AddAttribute(36, "Icon", "settings");
                        celda.AddAttribute(37, "Text", "Abrir");
                        celda.AddAttribute(38, "ButtonStyle", ButtonStyle.Info);
                        celda.AddAttribute(39, "Size", ButtonSize.Small);
                        // Reloads poGrid for this row's PO_TXN_REF but leaves poSel unchanged, so
                        // the detail grid follows the button while the information panel follows
                        // the selection.
                        celda.AddAttribute(40, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => CambioPOGrid(data.PO_TXN_REF.ToString())));
                        celda.CloseComponent();
                    }));
                    columnas.CloseComponent();
                    columnas.OpenComponent<RadzenDataGridColumn<PO>>(42);
                    // Radzen resolves Property by name at runtime, so renaming a PO member
                    // requires updating these strings as well.
                    columnas.AddAttribute(43, "Property", "PO_TXN_REF");
                    columnas.AddAttribute(44, "Title", "ID Cotización");
                    columnas.AddAttribute(45, "Width", "200px");
                    columnas.CloseComponent();
                    columnas.OpenComponent<RadzenDataGridColumn<PO>>(47);
                    columnas.AddAttribute(48, "Property", "PURCH_DEFN_CODE");
                    columnas.AddAttribute(49, "Title", "Tipo Transacción Compra");
                    columnas.AddAttribute(50, "Width", "200px");
                    columnas.CloseComponent();
                    columnas.OpenComponent<RadzenDataGridColumn<PO>>(52);
                    columnas.AddAttribute(53, "Property", "STATUS");
                    columnas.AddAttribute(54, "Title", "Estado");
                    columnas.AddAttribute(55, "Width", "200px");
                    columnas.CloseComponent();
                }));
                listado.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(56, "<br>");

            // Every panel below indexes poSel[0], so they are rendered only once a selection
            // exists and is not empty.
            if (poSel != null && poSel.Count > 0)
            {
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "row");
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "col-md-6");
                builder.OpenComponent<RadzenFieldset>(61);
                builder.AddAttribute(62, "Text", "Información Cotización");
                // The method group converts to a RenderFragment; InformacionCotizacion indexes
                // poSel[0], which is safe only inside the guard above.
                builder.AddAttribute(63, "ChildContent", (RenderFragment)InformacionCotizacion);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "col-md-6");
                builder.OpenElement(152, "div");
                builder.AddAttribute(153, "class", "row");
                builder.OpenComponent<RadzenFieldset>(154);
                builder.AddAttribute(155, "Text", "Contrato");
                builder.AddAttribute(156, "ChildContent", (RenderFragment)(contrato =>
                {
                    contrato.OpenElement(157, "div");
                    contrato.AddAttribute(158, "class", "row");
                    contrato.OpenElement(159, "div");
                    contrato.AddAttribute(160, "class", "col-md-8");
                    contrato.OpenComponent<RadzenButton>(161);
                    contrato.AddAttribute(162, "ButtonType", ButtonType.Submit);
                    contrato.AddAttribute(163, "Text", "Generar");
                    // Generar and the Cambiar button inside the information panel both run
                    // navegar, so either one may trigger a supplier change when proveedorCode is
                    // not "NADA".
                    contrato.AddAttribute(164, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => navegar()));
                    contrato.CloseComponent();
                    contrato.CloseElement();
                    contrato.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(166, "div");
                builder.AddAttribute(167, "class", "row justify-content-center");
                builder.OpenElement(168, "div");
                builder.AddAttribute(169, "class", "col-md-6");
                builder.OpenComponent<RadzenUpload>(170);
                // With Auto off, choosing files does not send them; the component waits for an
                // explicit upload call through the reference captured below, and then posts to
                // upload/multiple relative to the app base.
                builder.AddAttribute(171, "Auto", false);
                builder.AddAttribute(172, "Multiple", true);
                builder.AddAttribute(173, "Url", "upload/multiple");
                builder.AddAttribute(174, "ChooseText", "Seleccionar Archivos");
                // Every progress event goes to OnProgress under the fixed label "Manual Upload".
                builder.AddAttribute(175, "Progress", EventCallback.Factory.Create<UploadProgressArgs>(this, (UploadProgressArgs args) => { OnProgress(args, "Manual Upload"); }));
                builder.AddAttribute(176, "class", "w-100");
                builder.AddComponentReferenceCapture(177, componente => { upload = (RadzenUpload)componente; });
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(178, "<br>");

                // poGrid is loaded during startup for a routed id or by the Abrir button, so this
                // panel appears only after one of those has run.
                if (poGrid != null)
                {
                    builder.OpenElement(179, "div");
                    builder.AddAttribute(180, "class", "row");
                    builder.OpenComponent<RadzenFieldset>(181);
                    builder.AddAttribute(182, "Text", "Referencias");
                    builder.AddAttribute(183, "ChildContent", (RenderFragment)(referencias =>
                    {
                        referencias.OpenElement(184, "div");
                        referencias.AddAttribute(185, "class", "row");
                        referencias.OpenComponent<RadzenDataGrid<PO>>(186);
                        referencias.AddAttribute(187, "ColumnWidth", "300px");
                        referencias.AddAttribute(188, "AllowFiltering", false);
                        referencias.AddAttribute(189, "AllowPaging", false);
                        referencias.AddAttribute(190, "PageSize", 5);
                        referencias.AddAttribute(191, "AllowSorting", false);
                        // The grid gets one row per selected order.
                        referencias.AddAttribute(192, "Data", (IEnumerable<PO>)poSel);
                        referencias.AddAttribute(193, "EmptyTemplate", (RenderFragment)(vacio =>
                        {
                            vacio.AddMarkupContent(194, "<p style=\"color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;\">No hay Información para mostrar.</p>");
                        }));
                        referencias.AddAttribute(195, "Columns", (RenderFragment)(columnas =>
                        {
                            columnas.OpenComponent<RadzenDataGridColumn<PO>>(196);
                            columnas.AddAttribute(197, "Property", "MISC_DESCR_2");
                            columnas.AddAttribute(198, "Title", "Requisición");
                            columnas.AddAttribute(199, "Width", "200px");
                            // The template reads poSel[0] rather than context, so with two
                            // selected orders both rows show the first order's requisition.
                            columnas.AddAttribute(200, "Template", (RenderFragment<PO>)(context => celda =>
                            {
                                // A null requisition shows as "SIN REQUISICION".
                                celda.AddContent(201, poSel[0].MISC_DESCR_2 == null ? "SIN REQUISICION" : poSel[0].MISC_DESCR_2.ToString());
                            }));
                            columnas.CloseComponent();
                            columnas.OpenComponent<RadzenDataGridColumn<PO>>(203);
                            columnas.AddAttribute(204, "Property", "MISC_REF_1");
                            columnas.AddAttribute(205, "Title", "Cotización");
                            columnas.AddAttribute(206, "Width", "200px");
                            columnas.AddAttribute(207, "Template", (RenderFragment<PO>)(context => celda =>
                            {
                                celda.AddContent(208, poSel[0].MISC_REF_1 == null ? "SIN COTIZACION" : poSel[0].MISC_REF_1.ToString());
                            }));
                            columnas.CloseComponent();
                            columnas.OpenComponent<RadzenDataGridColumn<PO>>(210);
                            columnas.AddAttribute(211, "Property", "MISC_REF_2");
                            columnas.AddAttribute(212, "Title", "Contrato");
                            columnas.AddAttribute(213, "Width", "200px");
                            columnas.AddAttribute(214, "Template", (RenderFragment<PO>)(context => celda =>
                            {
                                // Before navegar runs, mostrar is false and the cell holds a
                                // single space; afterwards it shows the contract reference, or
                                // "SIN CONTRATO" when that is null.
                                celda.AddContent(215, mostrar ? (poSel[0].MISC_REF_2 == null ? "SIN CONTRATO" : poSel[0].MISC_REF_2.ToString()) : " ");
                            }));
                            columnas.CloseComponent();
                        }));
                        referencias.CloseComponent();
                        referencias.CloseElement();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                // These two closes end the right-hand column opened for the Contrato panel and
                // then the outer row, so the upload control and the Referencias panel sit inside
                // that column.
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(216, "<br>");

                builder.OpenElement(217, "div");
                builder.AddAttribute(218, "class", "row");
                builder.OpenElement(219, "div");
                builder.AddAttribute(220, "class", "col-md-12");
                builder.OpenComponent<RadzenFieldset>(221);
                builder.AddAttribute(222, "Text", "Detalle Cotización");
                builder.AddAttribute(223, "ChildContent", (RenderFragment)(detalle =>
                {
                    detalle.OpenComponent<RadzenDataGrid<LineaPO>>(224);
                    detalle.AddAttribute(225, "ColumnWidth", "300px");
                    detalle.AddAttribute(226, "AllowFiltering", true);
                    detalle.AddAttribute(227, "AllowPaging", true);
                    detalle.AddAttribute(228, "PageSize", 5);
                    detalle.AddAttribute(229, "AllowSorting", true);
                    // The data comes from poGrid, which follows the last Abrir click or the routed
                    // id rather than poSel.
                    detalle.AddAttribute(230, "Data", (IEnumerable<LineaPO>)poGrid);
                    detalle.AddAttribute(231, "Columns", (RenderFragment)(columnas =>
                    {
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(232);
                        columnas.AddAttribute(233, "Property", "POL_NUM");
                        columnas.AddAttribute(234, "Title", "# Linea");
                        columnas.AddAttribute(235, "Width", "70px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(237);
                        columnas.AddAttribute(238, "Property", "STATUS_W");
                        columnas.AddAttribute(239, "Title", "Estado");
                        columnas.AddAttribute(240, "Width", "70px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(242);
                        columnas.AddAttribute(243, "Property", "ITEM_CODE");
                        columnas.AddAttribute(244, "Title", "Producto");
                        columnas.AddAttribute(245, "Width", "200px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(247);
                        columnas.AddAttribute(248, "Property", "DEMAND_QTY");
                        columnas.AddAttribute(249, "Title", "Cantidad");
                        columnas.AddAttribute(250, "Width", "200px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(252);
                        columnas.AddAttribute(253, "Property", "UNIT_OF_PURCH");
                        columnas.AddAttribute(254, "Title", "Unidad");
                        columnas.AddAttribute(255, "Width", "200px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(257);
                        columnas.AddAttribute(258, "Property", "CURR_CODE");
                        columnas.AddAttribute(259, "Title", "Moneda");
                        columnas.AddAttribute(260, "Width", "200px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(262);
                        columnas.AddAttribute(263, "Property", "VAL_UNITARIO");
                        columnas.AddAttribute(264, "Title", "Vlr. Unitario");
                        columnas.AddAttribute(265, "Width", "200px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(267);
                        columnas.AddAttribute(268, "Property", "VAL_TOTAL");
                        columnas.AddAttribute(269, "Title", "Vlr. Total");
                        columnas.AddAttribute(270, "Width", "200px");
                        columnas.CloseComponent();
                        columnas.OpenComponent<RadzenDataGridColumn<LineaPO>>(272);
                        columnas.AddAttribute(273, "Property", "DESCR");
                        columnas.AddAttribute(274, "Title", "Descripción");
                        columnas.AddAttribute(275, "Width", "200px");
                        columnas.CloseComponent();
                    }));
                    detalle.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(276, "div");
                builder.AddAttribute(277, "class", "row justify-content-center");
                builder.OpenElement(278, "div");
                builder.AddAttribute(279, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(280, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenButton>(281);
                builder.AddAttribute(282, "ButtonType", ButtonType.Submit);
                builder.AddAttribute(283, "Icon", "save");
                builder.AddAttribute(284, "Text", "Guardar");
                builder.CloseComponent();
                builder.OpenComponent<RadzenButton>(286);
                builder.AddAttribute(287, "ButtonStyle", ButtonStyle.Light);
                builder.AddAttribute(288, "Icon", "cancel");
                builder.AddAttribute(289, "style", "display: inline-block; margin-left: 10px;");
                builder.AddAttribute(290, "Text", "Cancelar");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Draws label and field pairs for poSel[0] plus the supplier-change controls; it is only
        /// reached through the guarded call in BuildRenderTree, which keeps index 0 valid.
        /// </summary>
        private void InformacionCotizacion(RenderTreeBuilder info)
        {
            info.OpenElement(64, "div");
            info.AddAttribute(65, "class", "row");
            info.OpenElement(66, "div");
            info.AddAttribute(67, "class", "col-md-4 align-items-center d-flex");
            info.OpenComponent<RadzenLabel>(68);
            info.AddAttribute(69, "Text", "Ref. Cotización");
            info.CloseComponent();
            info.CloseElement();
            info.OpenElement(71, "div");
            info.AddAttribute(72, "class", "col-md-8");
            info.OpenComponent<RadzenTextBox>(73);
            // Only Value is passed, with no ValueChanged, so text typed here is never written back
            // to poSel.
            info.AddAttribute(74, "Value", poSel[0].PO_TXN_REF.ToString());
            info.AddAttribute(75, "Class", "w-100");
            info.CloseComponent();
            info.CloseElement();
            info.CloseElement();

            info.OpenElement(77, "div");
            info.AddAttribute(78, "class", "row");
            info.OpenElement(79, "div");
            info.AddAttribute(80, "class", "col-md-4 align-items-center d-flex");
            info.OpenComponent<RadzenLabel>(81);
            info.AddAttribute(82, "Text", "Tipo Cotización");
            info.CloseComponent();
            info.CloseElement();
            info.OpenElement(84, "div");
            info.AddAttribute(85, "class", "col-md-8");
            info.OpenComponent<RadzenTextBox>(86);
            info.AddAttribute(87, "Value", poSel[0].PURCH_DEFN_CODE.ToString());
            info.AddAttribute(88, "Class", "w-100");
            info.CloseComponent();
            info.CloseElement();
            info.CloseElement();

            info.OpenElement(90, "div");
            info.AddAttribute(91, "class", "row");
            info.OpenElement(92, "div");
            info.AddAttribute(93, "class", "col-md-4 align-items-center d-flex");
            info.OpenComponent<RadzenLabel>(94);
            info.AddAttribute(95, "Text", "Descripción");
            info.CloseComponent();
            info.CloseElement();
            info.OpenElement(97, "div");
            info.AddAttribute(98, "class", "col-md-8");
            info.OpenComponent<RadzenTextArea>(99);
            info.AddAttribute(100, "Rows", 2);
            // The description box always starts with a single space and is not tied to any field
            // of the order.
            info.AddAttribute(101, "Value", " ");
            info.AddAttribute(102, "Class", "w-100");
            info.CloseComponent();
            info.CloseElement();
            info.CloseElement();

            info.OpenElement(104, "div");
            info.AddAttribute(105, "class", "row");
            info.OpenElement(106, "div");
            info.AddAttribute(107, "class", "col-md-4 align-items-center d-flex");
            info.OpenComponent<RadzenLabel>(108);
            info.AddAttribute(109, "Text", "Proveedor");
            info.CloseComponent();
            info.CloseElement();
            info.OpenElement(111, "div");
            info.AddAttribute(112, "class", "col-md-8");
            info.OpenComponent<RadzenTextBox>(113);
            // The current supplier name is display-only; a different supplier is picked with the
            // dropdown below.
            info.AddAttribute(114, "Disabled", true);
            info.AddAttribute(115, "Value", poSel[0].SUPP_NAME.ToString());
            info.AddAttribute(116, "Class", "w-100");
            info.CloseComponent();
            info.CloseElement();
            info.CloseElement();

            info.OpenElement(118, "div");
            info.AddAttribute(119, "class", "row");
            info.OpenElement(120, "div");
            info.AddAttribute(121, "class", "col-md-4 align-items-center d-flex");
            info.OpenComponent<RadzenLabel>(122);
            info.AddAttribute(123, "Text", "Cambiar?");
            info.CloseComponent();
            info.CloseElement();
            info.OpenElement(125, "div");
            info.AddAttribute(126, "class", "col-md-8");
            info.OpenComponent<RadzenDropDown<string>>(127);
            info.AddAttribute(128, "AllowFiltering", true);
            info.AddAttribute(129, "AllowVirtualization", true);
            info.AddAttribute(130, "Placeholder", "Seleccione Proveedor");
            // The options are the loaded suppliers; ValueProperty IdNitCc is the string stored in
            // proveedorCode, and TextProperty is the label shown.
            info.AddAttribute(131, "Data", (System.Collections.IEnumerable)proveedores);
            info.AddAttribute(132, "ValueProperty", "IdNitCc");
            info.AddAttribute(133, "TextProperty", "NombreProveedorConcat");
            info.AddAttribute(134, "Style", " margin-bottom: 10px; width:100%");
            // ValorProveedorCambiado reads proveedorCode, so it depends on the ValueChanged
            // handler below having stored the new code.
            info.AddAttribute(135, "Change", EventCallback.Factory.Create<object>(this, (object args) => ValorProveedorCambiado()));
            info.AddAttribute(136, "AllowClear", true);
            info.AddAttribute(137, "Value", (object)proveedorCode);
            // Clearing the dropdown gives null, which goes back to the "NADA" sentinel.
            info.AddAttribute(138, "ValueChanged", EventCallback.Factory.Create<string>(this, (string valor) => { proveedorCode = valor ?? "NADA"; }));
            // The input component uses this expression to identify the bound field, because the
            // binding is written by hand instead of with bind syntax.
            info.AddAttribute(139, "ValueExpression", (Expression<Func<string>>)(() => proveedorCode));
            info.CloseComponent();
            info.CloseElement();
            info.OpenElement(141, "div");
            info.AddAttribute(142, "class", "row");
            info.OpenElement(143, "div");
            info.AddAttribute(144, "class", "col-md-8");
            info.OpenComponent<RadzenButton>(145);
            info.AddAttribute(146, "ButtonType", ButtonType.Submit);
            info.AddAttribute(147, "Text", "Cambiar");
            // Cambiar performs the supplier change only when proveedorCode is not "NADA";
            // otherwise it generates the contract just like Generar.
            info.AddAttribute(148, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => navegar()));
            info.CloseComponent();
            info.CloseElement();
            info.CloseElement();
            info.CloseElement();
        }

        /// <summary>
        /// Startup runs the connection check first because everything else depends on it; Usuario
        /// must run before CargarInfoUsuario, since that call reads the user field it sets.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            // Any value other than 1 counts as a failed connection. po is then left empty, so the
            // loading banner goes away and a message is displayed.
            if (valida.Valida == 1)
            {
                loading = false;
                await Usuario();
                await CargarInfoUsuario(user);
                // Loads every order of type "CO" into po, which also removes the loading banner on
                // the next render.
                await CargarPO("CO");
                await CargarProveedores("FA1");
                // The comparison is ordinal and case-sensitive, so only the exact value "SN" skips
                // preselection, and an id such as "sn" is queried as an order.
                if (this.id != "SN")
                {
                    // Folds the list, since the routed order is loaded straight into poSel and
                    // poGrid just below.
                    colapsed = true;
                    await CargarPOId(this.id);
                    await CargarPOGrid(this.id);
                }
                else
                {
                    colapsed = false;
                }
            }
            else
            {
                loading = false;
                po = new List<PO>();
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }
        /// <summary>
        /// Replaces usuarioInfo with the account details returned for the given user name.
        /// </summary>
        private async Task CargarInfoUsuario(string pUsuario)
        {
            // Escaping keeps reserved characters inside the parameter; for example "a b&c" is sent
            // as "a%20b%26c" and does not split into a second parameter.
            var results = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
            usuarioInfo = results;
        }
        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, and that exception propagates out of
        /// OnInitializedAsync before valida is replaced.
        /// </summary>
        private async Task ValidarConexion()
        {
            var results = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=Elrinix.Data");
            valida = results;
        }
        private async Task Usuario()
        {
            // The task is cascaded from an ancestor; awaiting it gives the principal for the
            // current session.
            var authState = await authenticationState;
            // This local shadows the user field, which is why the assignments below go through
            // this.user.
            var user = authState.User;
            if (user.Identity.IsAuthenticated)
            {
                Console.WriteLine(user.Identity.Name);
                this.user = user.Identity.Name;
            }
            else { Console.WriteLine("nada"); this.user = ""; }
        }
        /// <summary>
        /// This and the other loaders share one pattern: set loading, fetch, assign the field,
        /// clear loading. If the fetch throws, loading stays true and the field keeps its old
        /// value.
        /// </summary>
        private async Task CargarPO(string pTipo)
        {
            loading = true;
            var results2 = await Http.GetFromJsonAsync<IEnumerable<PO>>("Proveedor/GetTodoPO?tipo=" + pTipo);
            po = results2;
            loading = false;
        }
        private async Task CargarPOId(string pId)
        {
            loading = true;
            // The response replaces poSel as a whole, discarding any selection made in the grid.
            var results = await Http.GetFromJsonAsync<IList<PO>>("Proveedor/GetPOId?id=" + pId);
            poSel = results;
            loading = false;
        }
        private async Task CargarPOGrid(string pIdPO)
        {
            loading = true;
            var results = await Http.GetFromJsonAsync<IList<LineaPO>>("Proveedor/GetLineaPOId?idPO=" + pIdPO);
            poGrid = results;
            loading = false;
        }
        /// <summary>
        /// The unit code is placed into the query string as given and the response replaces
        /// proveedores.
        /// </summary>
        private async Task CargarProveedores(string pUnidad)
        {
            loading = true;
            var results = await Http.GetFromJsonAsync<List<Proveedor>>("Proveedor/GetTodoProveedor?unidad=" + pUnidad);
            proveedores = results;
            loading = false;
        }
        /// <summary>
        /// Fetches records related to an order and type into poDemanda; navegar calls it with the
        /// first selected order and "CO".
        /// </summary>
        private async Task CargarPODemanda(string pIdPO, string pTipo)
        {
            loading = true;
            var results = await Http.GetFromJsonAsync<IList<PO>>("Proveedor/GetPOCtCoRqId?id=" + pIdPO + "&tipo=" + pTipo);
            poDemanda = results;
            loading = false;
        }
        /// <summary>
        /// The PUT has no body; EnsureSuccessStatusCode throws on a non-success status before the
        /// response is read, and the returned list is stored in poCambio.
        /// </summary>
        private async Task CambioProveedor(string pIdPro, string pIdPO)
        {
            loading = true;
            var results = await (await Http.PutAsync("Proveedor/CambioProveedor?proveedor=" + pIdPro + "&idPO=" + pIdPO, null)).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<IList<PO>>();
            poCambio = results;
            loading = false;
        }
        /// <summary>
        /// Clearing poGrid first means the render that happens when the handler yields on the await
        /// hides the Referencias panel until the reload completes.
        /// </summary>
        private async Task CambioPOGrid(string idPo)
        {
            poGrid = null;
            await CargarPOGrid(idPo);
            Console.WriteLine($"Value changed to {idPo}");
        }
        /// <summary>
        /// Sends a mail request built from fixed recipient and employee values, the reference of
        /// the first selected order and novedad=CONTRATO, and stores the result in validam.
        /// </summary>
        private async Task ValidarMail()
        {
            var results = await Http.GetFromJsonAsync<MailResult>("Mail/EnvioMail?mailDestino=compras@empresa.example&empleado=USUARIO COMPRAS&activo=" + poSel[0].PO_TXN_REF + "&novedad=CONTRATO");
            validam = results;
        }
        private async Task CargarPOLDemanda(string pIdPO, string pTipo)
        {
            loading = true;
            var results = await Http.GetFromJsonAsync<IList<LineaPO>>("Proveedor/GetPOLCtCoRqId?id=" + pIdPO + "&tipo=" + pTipo);
            polDemanda = results;
            loading = false;
        }
        /// <summary>
        /// Both the Generar and Cambiar buttons call this. The click callback awaits it, so an error
        /// reaches the renderer; the repaint at the end shows the contract numbers once every await
        /// has finished.
        /// </summary>
        private async Task navegar()
        {
            // Set before any await so the Contrato column shows its values in the next render,
            // even if a later step fails.
            mostrar = true;
            string cadena = "";
            // The supplier change runs only when a code was picked; it uses
            // proveedorSeleccionado[0], which ValorProveedorCambiado fills when the dropdown
            // changes.
            if (proveedorCode != "NADA")
            {
                await CambioProveedor(proveedorSeleccionado[0].IdNitCc.ToString(),poSel[0].PO_TXN_REF.ToString());
                await CargarPO("CO");
                // After the reload, po holds new instances, so the selection is rebuilt by
                // matching the PO_TXN_REF text. The poSel[0] inside the lambda still reads the old
                // list, because the assignment happens only after ToList finishes.
                poSel = po.Where(o => o.PO_TXN_REF.ToString() == poSel[0].PO_TXN_REF.ToString()).ToList();
            }
            // Uses the possibly rebuilt poSel, so the lookup sees the order after the supplier
            // change.
            await CargarPODemanda(poSel[0].PO_TXN_REF.ToString(), "CO");
            
            foreach (PO o in poDemanda)
            {
                // For two records with MISC_REF_2 "C1" and "C2" and MISC_REF_1 "Q1" and "Q2",
                // cadena becomes " C1 para la Cotización Q1 C2 para la Cotización Q2"; a null
                // reference adds nothing.
                cadena = cadena + " " + o.MISC_REF_2 + " para la Cotización " + o.MISC_REF_1;
            }
            // The mail is requested only after the demand data is loaded and before the message is
            // shown.
            await ValidarMail();
            await shown("Contratos", "Se generó el Contrato: "+cadena);
            _ = InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        /// <summary>
        /// Runs on the dropdown's Change event; it only refreshes proveedorSeleccionado and
        /// redraws, and nothing is sent to the server.
        /// </summary>
        private async Task ValorProveedorCambiado()
        {
            archivosProveedor.Clear();
            if (proveedorCode != "NADA")
            {
                // The match is exact and case-sensitive against IdNitCc. When the code returns to
                // "NADA", the previous selection is kept, but navegar ignores it because it checks
                // proveedorCode first.
                proveedorSeleccionado = proveedores.Where(o => o.IdNitCc == proveedorCode).ToList();
                Console.WriteLine(proveedorSeleccionado[0].IdNitCc.ToString());
            }
            _ = InvokeAsync(() =>
            {
                StateHasChanged();
            });
            // Nothing here is asynchronous; this just completes the returned task.
            await Task.CompletedTask;
        }
        /// <summary>
        /// Writes one line per progress event, for example "50% 'Manual Upload' / 1000 of 2000
        /// bytes.", and once progress reaches 100 it adds one line per file with its name and size.
        /// </summary>
        void OnProgress(UploadProgressArgs args, string name)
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
        /// Both navegar messages go through this helper, which always uses the warning message
        /// type.
        /// </summary>
        async Task shown(string titulo, string descripcion)
        {
            await JS.MostrarMensaje(titulo, descripcion, IJSExtensions.TipoMensajeSweetAlert.warning);
        }
    }
}

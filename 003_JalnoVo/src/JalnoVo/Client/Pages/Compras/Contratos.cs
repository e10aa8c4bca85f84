/*
 * A Blazor page at /Contrato/{id}, built by hand through a RenderTreeBuilder, lists purchase
 * contracts of type "CT", shows the selected one with its supplier and lines, and sends an
 * approval mail. OnInitializedAsync checks the database link, resolves the user, loads the
 * contract list and, unless the route id is "SN", opens that contract. BuildRenderTree reads the
 * shared fields po, poSel, poGrid and colapsed: a null po gives the loading view, and a non-empty
 * poSel adds the detail sections. Selecting a row sets poSel, Abrir reloads poGrid through
 * CambioPOGrid, and Aprobar runs navegar. Every server call is a GET made with GetFromJsonAsync
 * against a relative endpoint.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using JalnoVo.Client.Helpers;

namespace JalnoVo.Client.Pages.Compras
{
    /// <summary>
    /// The page is reachable only through authorization, and the route segment becomes the id
    /// parameter below.
    /// </summary>
    [Authorize]
    [Route("/Contrato/{id}")]
    public class Contratos : ComponentBase
    {
        /// <summary>
        /// Cascaded authentication state that Usuario awaits to read the signed-in identity.
        /// </summary>
        [CascadingParameter] private Task<AuthenticationState> authenticationState { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private DialogService dialogService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private HttpClient Http { get; set; }
        /// <summary>
        /// Route value; the literal "SN", compared case-sensitively, means no contract is opened on
        /// load, and any other value is sent as the contract id to CargarPOId and CargarPOGrid.
        /// </summary>
        [Parameter] public string id { get; set; }

        List<ArchivoProveedor> archivosProveedor { get; set; } = new List<ArchivoProveedor>();
        private Conexion valida = new Conexion();
        List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        bool loading = true;
        string user = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The heading uses sequence 0 outside both branches, so it stays the same frame
            // whichever branch renders.
            builder.AddMarkupContent(0, "<h1>Contrato</h1>");
            // po is null until CargarPO completes, so this branch is the loading view; a failed
            // connection check leaves an empty list instead. Sequence numbers 0 to 10 belong to
            // this branch and start again at 11 in the other one. The numbers have to stay fixed
            // and unique for the diffing to match elements correctly.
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
                builder.AddMarkupContent(9, "\r\n            ");
                builder.AddMarkupContent(10, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "row");
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "col-md-12 justify-content-center");
                builder.OpenComponent<RadzenFieldset>(15);
                builder.AddAttribute(16, "AllowCollapse", true);
                // colapsed is true when a contract was opened from the route, so the full list
                // starts folded away while that contract is shown, and it starts open for "SN".
                builder.AddAttribute(17, "Collapsed", colapsed);
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(builder2 =>
                {
                    // Main contract grid showing po five rows per page, with filtering and sorting
                    // handled by the grid itself.
                    builder2.OpenComponent<RadzenDataGrid<PO>>(19);
                    builder2.AddAttribute(20, "ColumnWidth", "300px");
                    builder2.AddAttribute(21, "AllowFiltering", true);
                    builder2.AddAttribute(22, "AllowPaging", true);
                    builder2.AddAttribute(23, "PageSize", 5);
                    builder2.AddAttribute(24, "AllowSorting", true);
                    builder2.AddAttribute(25, "Data", po);
                    builder2.AddAttribute(26, "Value", poSel);
                    // Picking rows replaces poSel with the grid's selection; because the callback
                    // is created with this page as receiver, the page re-renders and the detail
                    // block below appears or goes away.
                    builder2.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<IList<PO>>(this, valor => { poSel = valor; }));
                    builder2.AddAttribute(28, "Columns", (RenderFragment)(builder3 =>
                    {
                        builder3.OpenComponent<RadzenDataGridColumn<PO>>(29);
                        builder3.AddAttribute(30, "Width", "100px");
                        builder3.AddAttribute(31, "Groupable", false);
                        builder3.AddAttribute(32, "Filterable", false);
                        builder3.AddAttribute(33, "Sortable", false);
                        // The Template fragment runs once per row, so data is that row's PO and
                        // each Abrir button captures its own contract reference.
                        builder3.AddAttribute(34, "Template", (RenderFragment<PO>)(data => builder4 =>
                        {
                            builder4.OpenComponent<RadzenButton>(35);
                            builder4.AddAttribute(36, "Icon", "settings");
                            builder4.AddAttribute(37, "Text", "Abrir");
                            builder4.AddAttribute(38, "ButtonStyle", ButtonStyle.Info);
                            builder4.AddAttribute(39, "Size", ButtonSize.Small);
                            // Abrir only reloads the line grid (poGrid) for this row; the header
                            // fields and supplier grid keep following poSel, which changes only
                            // through row selection or CargarPOId.
                            builder4.AddAttribute(40, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => CambioPOGrid(data.PO_TXN_REF.ToString())));
                            builder4.CloseComponent();
                        }));
                        builder3.CloseComponent();
                        builder3.AddMarkupContent(41, "\r\n                            ");
                        builder3.OpenComponent<RadzenDataGridColumn<PO>>(42);
                        // The Property strings must match PO member names, since the grid binds,
                        // sorts and filters by these names; renaming a PO property without
                        // changing them breaks the column.
                        builder3.AddAttribute(43, "Property", "PO_TXN_REF");
                        builder3.AddAttribute(44, "Title", "ID Contrato");
                        builder3.AddAttribute(45, "Width", "200px");
                        builder3.CloseComponent();
                        builder3.AddMarkupContent(46, "\r\n                            ");
                        builder3.OpenComponent<RadzenDataGridColumn<PO>>(47);
                        builder3.AddAttribute(48, "Property", "PURCH_DEFN_CODE");
                        builder3.AddAttribute(49, "Title", "Tipo Transacción Contrato");
                        builder3.AddAttribute(50, "Width", "200px");
                        builder3.CloseComponent();
                        builder3.AddMarkupContent(51, "\r\n                            ");
                        builder3.OpenComponent<RadzenDataGridColumn<PO>>(52);
                        builder3.AddAttribute(53, "Property", "STATUS");
                        builder3.AddAttribute(54, "Title", "Estado Contrato");
                        builder3.AddAttribute(55, "Width", "200px");
                        builder3.CloseComponent();
                    }));
                    builder2.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(56, "\r\n    <br>");
                // The detail sections render only when a contract is selected. Everything inside
                // indexes poSel[0], so an empty list from CargarPOId or an emptied selection shows
                // no details.
                if (poSel != null && poSel.Count > 0)
                {
                    builder.OpenElement(57, "div");
                    builder.AddAttribute(58, "class", "row");
                    builder.OpenElement(59, "div");
                    builder.AddAttribute(60, "class", "col-md-6");
                    builder.OpenComponent<RadzenFieldset>(61);
                    builder.AddAttribute(62, "Text", "Información Contrato");
                    builder.AddAttribute(63, "ChildContent", (RenderFragment)(builder2 =>
                    {
                        builder2.OpenElement(64, "div");
                        builder2.AddAttribute(65, "class", "row");
                        builder2.OpenElement(66, "div");
                        builder2.AddAttribute(67, "class", "col-md-4 align-items-center d-flex");
                        builder2.OpenComponent<RadzenLabel>(68);
                        builder2.AddAttribute(69, "Text", "Ref. Contrato");
                        builder2.CloseComponent();
                        builder2.CloseElement();
                        builder2.AddMarkupContent(70, "\r\n                        ");
                        builder2.OpenElement(71, "div");
                        builder2.AddAttribute(72, "class", "col-md-8");
                        builder2.OpenComponent<RadzenTextBox>(73);
                        // One-way value with no ValueChanged, so text typed here is not written
                        // back to poSel.
                        builder2.AddAttribute(74, "Value", poSel[0].PO_TXN_REF.ToString());
                        builder2.AddAttribute(75, "Class", "w-100");
                        builder2.CloseComponent();
                        builder2.CloseElement();
                        builder2.CloseElement();
                        builder2.AddMarkupContent(76, "\r\n                    ");
                        builder2.OpenElement(77, "div");
                        builder2.AddAttribute(78, "class", "row");
                        builder2.OpenElement(79, "div");
                        builder2.AddAttribute(80, "class", "col-md-4 align-items-center d-flex");
                        builder2.OpenComponent<RadzenLabel>(81);
                        builder2.AddAttribute(82, "Text", "Tipo Contrato");
                        builder2.CloseComponent();
                        builder2.CloseElement();
                        builder2.AddMarkupContent(83, "\r\n                        ");
                        builder2.OpenElement(84, "div");
                        builder2.AddAttribute(85, "class", "col-md-8");
                        builder2.OpenComponent<RadzenTextBox>(86);
                        builder2.AddAttribute(87, "Value", poSel[0].PURCH_DEFN_CODE.ToString());
                        builder2.AddAttribute(88, "Class", "w-100");
                        builder2.CloseComponent();
                        builder2.CloseElement();
                        builder2.CloseElement();
                        builder2.AddMarkupContent(89, "\r\n                    ");
                        builder2.OpenElement(90, "div");
                        builder2.AddAttribute(91, "class", "row");
                        builder2.OpenElement(92, "div");
                        builder2.AddAttribute(93, "class", "col-md-4 align-items-center d-flex");
                        builder2.OpenComponent<RadzenLabel>(94);
                        builder2.AddAttribute(95, "Text", "Notas de Contrato");
                        builder2.CloseComponent();
                        builder2.CloseElement();
                        builder2.AddMarkupContent(96, "\r\n                        ");
                        builder2.OpenElement(97, "div");
                        builder2.AddAttribute(98, "class", "col-md-8");
                        builder2.OpenComponent<RadzenTextArea>(99);
                        builder2.AddAttribute(100, "Rows", 2);
                        // The notes box always shows a single space and is not bound to any
                        // contract field.
                        builder2.AddAttribute(101, "Value", " ");
                        builder2.AddAttribute(102, "Class", "w-100");
                        builder2.CloseComponent();
                        builder2.CloseElement();
                        builder2.CloseElement();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(103, "\r\n\r\n            <br>\r\n\r\n            ");
                    builder.OpenElement(104, "div");
                    builder.AddAttribute(105, "class", "col-md-4");
                    builder.OpenComponent<RadzenFieldset>(106);
                    builder.AddAttribute(107, "Text", "Proveedor");
                    builder.AddAttribute(108, "ChildContent", (RenderFragment)(builder2 =>
                    {
                        builder2.OpenElement(109, "div");
                        builder2.AddAttribute(110, "class", "row");
                        // Supplier grid fed with poSel itself, so it shows one SUPP_NAME row per
                        // selected contract, with paging, sorting and filtering turned off.
                        builder2.OpenComponent<RadzenDataGrid<PO>>(111);
                        builder2.AddAttribute(112, "ColumnWidth", "300px");
                        builder2.AddAttribute(113, "AllowFiltering", false);
                        builder2.AddAttribute(114, "AllowPaging", false);
                        builder2.AddAttribute(115, "PageSize", 5);
                        builder2.AddAttribute(116, "AllowSorting", false);
                        builder2.AddAttribute(117, "Data", poSel);
                        builder2.AddAttribute(118, "Columns", (RenderFragment)(builder3 =>
                        {
                            builder3.OpenComponent<RadzenDataGridColumn<PO>>(119);
                            builder3.AddAttribute(120, "Property", "SUPP_NAME");
                            builder3.AddAttribute(121, "Title", "Id - Nombre");
                            builder3.AddAttribute(122, "Width", "200px");
                            builder3.CloseComponent();
                        }));
                        builder2.CloseComponent();
                        builder2.CloseElement();
                        builder2.AddMarkupContent(123, "\r\n                    ");
                        builder2.OpenElement(124, "div");
                        builder2.AddAttribute(125, "class", "row");
                        builder2.OpenComponent<RadzenButton>(126);
                        builder2.AddAttribute(127, "ButtonType", ButtonType.Submit);
                        builder2.AddAttribute(128, "Text", "Aprobar");
                        // Aprobar ignores the mouse arguments and awaits the approval sequence in
                        // navegar.
                        builder2.AddAttribute(129, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => navegar()));
                        builder2.CloseComponent();
                        builder2.CloseElement();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(130, "\r\n        <br>\r\n        ");
                    builder.OpenElement(131, "div");
                    builder.AddAttribute(132, "class", "row");
                    builder.OpenElement(133, "div");
                    builder.AddAttribute(134, "class", "col-md-12");
                    builder.OpenComponent<RadzenFieldset>(135);
                    builder.AddAttribute(136, "Text", "Detalle Contrato");
                    builder.AddAttribute(137, "ChildContent", (RenderFragment)(builder2 =>
                    {
                        // Line grid fed from poGrid, which stays null until CargarPOGrid runs,
                        // either on load for a route id or after an Abrir click.
                        builder2.OpenComponent<RadzenDataGrid<LineaPO>>(138);
                        builder2.AddAttribute(139, "ColumnWidth", "300px");
                        builder2.AddAttribute(140, "AllowFiltering", true);
                        builder2.AddAttribute(141, "AllowPaging", true);
                        builder2.AddAttribute(142, "PageSize", 5);
                        builder2.AddAttribute(143, "AllowSorting", true);
                        builder2.AddAttribute(144, "Data", poGrid);
                        builder2.AddAttribute(145, "Value", poDistSel);
                        // Selected lines are kept in poDistSel; nothing else in this page reads
                        // that field.
                        builder2.AddAttribute(146, "ValueChanged", EventCallback.Factory.Create<IList<LineaPO>>(this, valor => { poDistSel = valor; }));
                        builder2.AddAttribute(147, "Columns", (RenderFragment)(builder3 =>
                        {
                            builder3.OpenComponent<RadzenDataGridColumn<LineaPO>>(148);
                            builder3.AddAttribute(149, "Property", "ITEM_CODE");
                            builder3.AddAttribute(150, "Title", "Producto");
                            builder3.AddAttribute(151, "Width", "200px");
                            builder3.CloseComponent();
                            builder3.AddMarkupContent(152, "\r\n                            ");
                            builder3.OpenComponent<RadzenDataGridColumn<LineaPO>>(153);
                            builder3.AddAttribute(154, "Property", "DESCR");
                            builder3.AddAttribute(155, "Title", "Descripción");
                            builder3.AddAttribute(156, "Width", "200px");
                            builder3.CloseComponent();
                            builder3.AddMarkupContent(157, "\r\n                            ");
                            builder3.OpenComponent<RadzenDataGridColumn<LineaPO>>(158);
                            // DEMAND_QTY, CURR_CODE and the other property strings must match
                            // LineaPO member names for binding to work.
                            builder3.AddAttribute(159, "Property", "DEMAND_QTY");
                            builder3.AddAttribute(160, "Title", "Cantidad");
                            builder3.AddAttribute(161, "Width", "200px");
                            builder3.CloseComponent();
                            builder3.AddMarkupContent(162, "\r\n                            ");
                            builder3.OpenComponent<RadzenDataGridColumn<LineaPO>>(163);
                            builder3.AddAttribute(164, "Property", "CURR_CODE");
                            builder3.AddAttribute(165, "Title", "Moneda");
                            builder3.AddAttribute(166, "Width", "200px");
                            builder3.CloseComponent();
                        }));
                        builder2.CloseComponent();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(167, "div");
                    builder.AddAttribute(168, "class", "row justify-content-center");
                    builder.OpenElement(169, "div");
                    builder.AddAttribute(170, "class", "col-md-12 d-flex align-items-end justify-content-center");
                    builder.AddAttribute(171, "style", "margin-top: 16px;");
                    builder.OpenComponent<RadzenButton>(172);
                    builder.AddAttribute(173, "ButtonType", ButtonType.Submit);
                    builder.AddAttribute(174, "Icon", "save");
                    builder.AddAttribute(175, "Text", "Guardar");
                    builder.CloseComponent();
                    builder.AddMarkupContent(176, "\r\n                ");
                    builder.OpenComponent<RadzenButton>(177);
                    builder.AddAttribute(178, "ButtonStyle", ButtonStyle.Light);
                    builder.AddAttribute(179, "Icon", "cancel");
                    builder.AddAttribute(180, "style", "display: inline-block; margin-left: 10px;");
                    builder.AddAttribute(181, "Text", "Cancelar");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }

        /// <summary>
        /// Runs the steps in order: check the database link, resolve the signed-in user, load that
        /// user's info, load every "CT" contract, and only then, when the route id is not "SN",
        /// open that contract. If the connection check does not return Valida == 1, nothing else is
        /// loaded and po is left empty, so the loading block goes away.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            // A Valida value of 1 is the only result that lets the page go on loading data.
            if (valida.Valida == 1)
            {
                // loading is cleared here and then set and cleared again by each Cargar method,
                // but rendering keys off po, not this flag.
                loading = false;
                await Usuario();
                await CargarInfoUsuario(user);
                await CargarPO("CT");
                // Contract and lines load one after another, and only after the full list, so po
                // is already set when the detail sections first render.
                if(id != "SN")
                {
                    colapsed = true;
                    await CargarPOId(id);
                    await CargarPOGrid(id);
                }
                else
                {
                    colapsed = false;
                }
                
            }
            else
            {
                loading = false;
                // An empty list, not null, makes BuildRenderTree leave the loading view and show
                // an empty contract grid.
                po = new List<PO>();
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }

        /// <summary>
        /// poSel holds the rows of the opened or selected contract and drives the detail sections;
        /// po is the full contract list; poGrid holds the lines of the contract last opened;
        /// poDistSel is the line selection; poDemanda holds the quotation rows that navegar reads.
        /// </summary>
        IList<PO> poSel;
        IEnumerable<PO> po;
        IList<LineaPO> poGrid;
        IList<LineaPO> poDistSel;
        IList<PO> poDemanda;
        int count;

        bool value = true;

        private async Task CargarInfoUsuario(string pUsuario)
        {
            // The user name is escaped with Uri.EscapeDataString, so spaces, '@' or '&' in an
            // account name stay inside the usuario value; the returned list replaces usuarioInfo.
            usuarioInfo = await Http.GetFromJsonAsync<List<UserInfo>>($"Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
        }

        private async Task ValidarConexion()
        {
            // The database name is fixed in the query; GetFromJsonAsync throws on a non-success
            // status, and that exception ends OnInitializedAsync before anything else loads.
            valida = await Http.GetFromJsonAsync<Conexion>($"ValidarConexion/ValidarConexion" + "?bd=Elrinix.Data");
        }

        private async Task Usuario()
        {
            // Awaiting the cascaded task yields the current principal; an unauthenticated
            // principal leaves user as an empty string, which CargarInfoUsuario still sends.
            var authState = await authenticationState;
            var user_ = authState.User;
            if(user_.Identity.IsAuthenticated) 
            {
                Console.WriteLine(user_.Identity.Name);
                user = user_.Identity.Name;
            }
            else
            {
                Console.WriteLine("nada");
                user = "";
            }
        }

        private async Task CargarPO(string pTipo)
        {
            loading = true;
            // Replaces po wholesale; a JSON null body would leave po null and keep the page on its
            // loading view.
            var poTodos = await Http.GetFromJsonAsync<IEnumerable<PO>>($"Proveedor/GetTodoPO" + "?tipo=" + pTipo);
            po = poTodos;
            loading = false;
        }

        private async Task CargarPOId(string pId)
        {
            loading = true;
            // The id goes into the query as given; the result becomes poSel, so an empty list
            // hides the detail sections.
            var poTodos = await Http.GetFromJsonAsync<IList<PO>>($"Proveedor/GetPOId" + "?id=" + pId);
            poSel = poTodos;
            loading = false;
        }

        private async Task CargarPOGrid(string pIdPO)
        {
            loading = true;
            // Replaces poGrid with the lines for the given contract id, which both the route load
            // and the Abrir button use.
            var poGridCarga = await Http.GetFromJsonAsync<IList<LineaPO>>($"Proveedor/GetLineaPOId" + "?idPO=" + pIdPO);
            poGrid = poGridCarga;
            loading = false;
        }

        private async Task CargarPODemanda(string pIdPO, string pTipo)
        {
            loading = true;
            // Fetches rows tied to the contract for the given type code; navegar reads MISC_REF_1
            // and MISC_REF_2 from the first row.
            var poDemandaCarga = await Http.GetFromJsonAsync<IList<PO>>($"Proveedor/GetPOCtCoRqId" + "?id=" + pIdPO + "&tipo=" + pTipo);
            poDemanda = poDemandaCarga;
            loading = false;
        }
        /// <summary>
        /// Holds the last mail response; it is replaced on each ValidarMail call.
        /// </summary>
        MailResult validam = new MailResult();
        private async Task ValidarMail()
        {
            var vTipoNovedad = "APROBA";
            // Sends the mail request as a GET whose recipient and employee are fixed in the query
            // text, with the selected contract reference as activo and "APROBA" as novedad; it
            // indexes poSel[0], so it needs a selected contract.
            validam = await Http.GetFromJsonAsync<MailResult>($"Mail/EnvioMail" + "?mailDestino=aprobador@example.com&empleado=JUAN PEREZ&activo=" + poSel[0].PO_TXN_REF + "&novedad=" + vTipoNovedad);
        }

        /// <summary>
        /// Called from the Abrir button with the row's PO_TXN_REF as text; it awaits the line
        /// reload, and the button's event callback then re-renders the page with the new lines.
        /// </summary>
        private async Task CambioPOGrid(string idPo)
        {
            await CargarPOGrid(idPo);
            Console.WriteLine($"Value changed to " + idPo);
        }

        /// <summary>
        /// The Aprobar click awaits this, so an exception thrown here reaches the renderer, which
        /// shows the error. The order matters: the related quotation has to be loaded before the
        /// message text can be built from it, and the mail goes out before the confirmation is shown.
        /// </summary>
        private async Task navegar()
        {
            var cadena = "";
            // Clearing poDemanda first means the text below is built only from the rows loaded for
            // this contract, never from an earlier approval.
            poDemanda = null;
            await CargarPODemanda(poSel[0].PO_TXN_REF.ToString(), "CT");
            // With MISC_REF_2 "A" and MISC_REF_1 "B", cadena becomes " A para la Cotización B",
            // and the alert reads "Se Aprobó el Contrato:  A para la Cotización B"; an empty
            // poDemanda makes the index throw here, before any mail is sent.
            cadena = cadena + " " + poDemanda[0].MISC_REF_2.ToString() + " para la Cotización " + poDemanda[0].MISC_REF_1.ToString();
            await ValidarMail();
            await shown("Contratos", "Se Aprobó el Contrato: " + cadena);
            // The page asks to be redrawn once the whole sequence has finished.
            await InvokeAsync(() => { StateHasChanged(); });
        }

        /// <summary>
        /// Shows the title and text through the MostrarMensaje JS extension with the warning alert
        /// type; navegar awaits it before asking for a re-render.
        /// </summary>
        private async Task shown(string titulo, string descripcion)
        {
            await JS.MostrarMensaje(titulo, descripcion, IJSExtensions.TipoMensajeSweetAlert.warning);
        }
        /// <summary>
        /// Read by the Collapsed attribute of the contract list fieldset; OnInitializedAsync sets
        /// it according to the route id.
        /// </summary>
        bool colapsed = false;
    }
}

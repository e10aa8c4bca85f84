/*
 * Shows purchase contracts to signed-in users on a Blazor page at /Contrato_old, with the UI built
 * by hand in BuildRenderTree from Radzen components. On initialization it asks the server whether
 * the database connection is valid, then reads the user name from the authentication state, loads
 * that user's info and loads contracts of type "CO" into po. Selecting a grid row stores it in
 * poSel and loads its lines into poGrid, and the "Abrir" button loads lines for its own row. Three
 * fields drive what is rendered: a null po shows the connection banner, a non-empty poSel adds the
 * detail section, and a non-null poGrid adds the distribution grids.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;

namespace JalnoVo.Client.Pages.Compras
{
    /// <summary>
    /// Access to /Contrato_old is restricted by the Authorize attribute, yet Usuario still checks
    /// IsAuthenticated and falls back to an empty name.
    /// </summary>
    [Authorize]
    [Route("/Contrato_old")]
    public class Contratos_old : ComponentBase
    {
        
        /// <summary>
        /// Supplies the task that Usuario awaits to get the ClaimsPrincipal of the current user.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        
        [Inject]
        private DialogService dialogService { get; set; }

        [Inject] Microsoft.JSInterop.IJSRuntime JS { get; set; }
        [Inject] System.Net.Http.HttpClient Http { get; set; }

        private List<ArchivoProveedor> archivosProveedor { get; set; } = new List<ArchivoProveedor>();

        /// <summary>
        /// Holds the rows selected in the contracts grid and is set by its ValueChanged callback.
        /// When it is null or empty the detail section is not rendered, and only element 0 is ever
        /// read.
        /// </summary>
        IList<PO> poSel;
        /// <summary>
        /// Holds the contracts from CargarPO. It stays null until initialization finishes, and
        /// BuildRenderTree uses that null to show the connection banner.
        /// </summary>
        IEnumerable<PO> po;
        /// <summary>
        /// Holds the lines of one contract from CargarPOGrid and is shared as Data by the two
        /// distribution grids and the product grid. It is not cleared when the selection changes,
        /// so it keeps the last lines loaded.
        /// </summary>
        IList<LineaPO> poGrid;
        /// <summary>
        /// Starts as a new Conexion and is replaced by the server's answer in ValidarConexion. Only
        /// Valida == 1 counts as a working connection.
        /// </summary>
        Conexion valida = new Conexion();
        /// <summary>
        /// Filled by CargarInfoUsuario with the list the server returns for the current user name.
        /// </summary>
        private List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();

        /// <summary>
        /// Set to true while CargarPO or CargarPOGrid waits on the server and to false when the
        /// response has been assigned.
        /// </summary>
        bool loading = true;
        string user = "";

        int count;

        /// <summary>
        /// The steps run in order. The connection check comes first, and the user name must be set
        /// by Usuario before CargarInfoUsuario uses it. Contracts load only when Valida equals 1;
        /// otherwise po is left empty, so the loading banner goes away and the message is shown.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            if (valida.Valida == 1)
            {
                loading = false;
                await Usuario();
                await CargarInfoUsuario(user);

                await CargarPO("CO");
            }
            else
            {
                loading = false;
                po = new List<PO>();
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }

        }

        /// <summary>
        /// Looks up details for the given user name. The name is escaped with Uri.EscapeDataString,
        /// so a name such as "x y" is sent as usuario=x%20y, and the response replaces usuarioInfo
        /// as a whole.
        /// </summary>
        private async Task CargarInfoUsuario(string pUsuario) {
            var request = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
            usuarioInfo = request;
        }

        /// <summary>
        /// Replaces valida with the server's report for the database named in the query string.
        /// GetFromJsonAsync throws on a non-success status, so OnInitializedAsync then stops before
        /// either branch runs and po stays null.
        /// </summary>
        private async Task ValidarConexion()
        {
            var request = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=Elrinix.Data");
            valida = request;
        }

        /// <summary>
        /// Awaits the cascading authentication state and copies the identity name into user, which
        /// CargarInfoUsuario then sends. An unauthenticated principal gives an empty name, and both
        /// outcomes are written to the console.
        /// </summary>
        private async Task Usuario()
        {
            var state = await authenticationState;
            ClaimsPrincipal principal = state.User;
            if (principal.Identity.IsAuthenticated)
            {
                Console.WriteLine(principal.Identity.Name);
                user = principal.Identity.Name;
            }
            else
            {
                Console.WriteLine("nada");
                user = "";
            }

        }

        /// <summary>
        /// Replaces po with every contract of the given type from the server; OnInitializedAsync
        /// passes "CO". Assigning a list to po, even an empty one, removes the connection banner on
        /// the next render.
        /// </summary>
        async Task CargarPO(string pTipo) {
            loading = true;
            var request = await Http.GetFromJsonAsync<IEnumerable<PO>>("Proveedor/GetTodoPO?tipo=" + pTipo);
            po = request;
            loading = false;
        }

        /// <summary>
        /// Replaces poGrid with the lines of the contract whose PO_TXN_REF is passed as text. It is
        /// called from the grid's ValueChanged callback and from CambioPOGrid, and in both cases
        /// the new lines appear on the re-render that follows the event callback.
        /// </summary>
        async Task CargarPOGrid(string pIdPO)
        {
            loading = true;
            var request = await Http.GetFromJsonAsync<IList<LineaPO>>("Proveedor/GetLineaPOId?idPO=" + pIdPO);
            poGrid = request;
            loading = false;
        }

        /// <summary>
        /// Handles the Abrir button. It loads that row's lines but leaves poSel unchanged, so the
        /// detail section only appears once a row is also selected in the grid.
        /// </summary>
        async Task CambioPOGrid(string idPo)
        {
            await CargarPOGrid(idPo);
            Console.WriteLine("Value changed to " + idPo);
        }

        /// <summary>
        /// Blazor needs each sequence number to stay fixed for its place in the code across
        /// renders. For that reason the numbers here are literals, and the helpers take a base
        /// number and add fixed offsets to it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The first render runs while OnInitializedAsync is still awaiting the connection
            // check, so po is null and only the banner is built. Returning early keeps the rest of
            // the page out until the data arrives.
            if (po == null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(4, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenImage>(5);
                builder.AddAttribute(6, "Path", "img/loading-11.gif");
                builder.AddAttribute(7, "Style", "width:100px;");
                builder.CloseComponent();
                builder.AddMarkupContent(8, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col-md-12 justify-content-center");
            builder.OpenComponent<RadzenPanel>(14);
            builder.AddAttribute(15, "AllowCollapse", true);
            builder.AddAttribute(16, "HeaderTemplate", (RenderFragment)(encabezado =>
                encabezado.AddMarkupContent(17, "<h4 class=\"m-0 d-flex align-items-center\"><b>Contratos</b></h4>")));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(panel =>
            {
                // The contracts grid shows five rows per page with filtering and sorting. Its
                // Value and ValueChanged attributes form a manual two-way binding on poSel.
                panel.OpenComponent<RadzenDataGrid<PO>>(19);
                panel.AddAttribute(20, "ColumnWidth", "300px");
                panel.AddAttribute(21, "AllowFiltering", true);
                panel.AddAttribute(22, "AllowPaging", true);
                panel.AddAttribute(23, "PageSize", 5);
                panel.AddAttribute(24, "AllowSorting", true);
                panel.AddAttribute(25, "Data", po);
                panel.AddAttribute(26, "Value", poSel);
                // The selected contract's lines are loaded as well, so the header and the line
                // grids show the same contract.
                panel.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<IList<PO>>(this, async valor => { poSel = valor; if (valor?.Count > 0) await CargarPOGrid(valor[0].PO_TXN_REF.ToString()); }));
                panel.AddAttribute(28, "Columns", (RenderFragment)(columnas =>
                {
                    columnas.OpenComponent<RadzenDataGridColumn<PO>>(29);
                    columnas.AddAttribute(30, "Width", "100px");
                    columnas.AddAttribute(31, "Groupable", false);
                    columnas.AddAttribute(32, "Filterable", false);
                    columnas.AddAttribute(33, "Sortable", false);
                    // The button column is built from a RenderFragment<PO>, so each row's button
                    // captures its own data item and passes that row's PO_TXN_REF to CambioPOGrid.
                    columnas.AddAttribute(34, "Template", (RenderFragment<PO>)(data => boton =>
                    {
                        boton.OpenComponent<RadzenButton>(35);
                        boton.AddAttribute(36, "Icon", "settings");
                        boton.AddAttribute(37, "Text", "Abrir");
                        boton.AddAttribute(38, "ButtonStyle", ButtonStyle.Info);
                        boton.AddAttribute(39, "Size", ButtonSize.Small);
                        boton.AddAttribute(40, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => CambioPOGrid(data.PO_TXN_REF.ToString())));
                        boton.CloseComponent();
                    }));
                    columnas.CloseComponent();
                    // Each AgregarColumna call takes four sequence numbers from its base, so the
                    // bases step by five: 42 uses 42 to 45, and 47 starts the next column.
                    AgregarColumna<PO>(columnas, 42, "PO_TXN_REF", "Referencia Compra");
                    AgregarColumna<PO>(columnas, 47, "PURCH_DEFN_CODE", "Tipo Transacción Compra");
                    AgregarColumna<PO>(columnas, 52, "STATUS", "Estado");
                    AgregarColumna<PO>(columnas, 57, "SUPP_CODE", "Id Proveedor");
                }));
                panel.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(61, "<br>");

            // The detail section depends on the grid selection and is left out when nothing is
            // selected; the details always describe only the first selected contract.
            if (poSel != null && poSel.Count > 0)
            {
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "row");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "col-md-6");
                builder.OpenComponent<RadzenFieldset>(66);
                builder.AddAttribute(67, "Text", "Información Contratos");
                builder.AddAttribute(68, "ChildContent", (RenderFragment)(campos =>
                {
                    // AgregarFilaTexto uses eleven numbers from its base, so 69 covers 69 to 79
                    // and 82 covers 82 to 92. That leaves 95 free for the description row built
                    // below.
                    AgregarFilaTexto(campos, 69, "Ref. Contrato", poSel[0].PO_TXN_REF.ToString());
                    AgregarFilaTexto(campos, 82, "Tipo Contrato", poSel[0].PURCH_DEFN_CODE.ToString());

                    campos.OpenElement(95, "div");
                    campos.AddAttribute(96, "class", "row");
                    campos.OpenElement(97, "div");
                    campos.AddAttribute(98, "class", "col-md-4 align-items-center d-flex");
                    campos.OpenComponent<RadzenLabel>(99);
                    campos.AddAttribute(100, "Text", "Descripción");
                    campos.CloseComponent();
                    campos.CloseElement();
                    campos.OpenElement(102, "div");
                    campos.AddAttribute(103, "class", "col-md-8");
                    // Only Value is given, so edits in the text area are not written back to
                    // poSel. A null MISC_DESCR_1 is shown as N/A.
                    campos.OpenComponent<RadzenTextArea>(104);
                    campos.AddAttribute(105, "Rows", 2);
                    campos.AddAttribute(106, "Value", poSel[0].MISC_DESCR_1 == null ? "N/A" : poSel[0].MISC_DESCR_1.ToString());
                    campos.AddAttribute(107, "Class", "w-100");
                    campos.CloseComponent();
                    campos.CloseElement();
                    campos.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(108, "<br>");

                // The distribution fieldset appears only after "Abrir" or a row selection has
                // loaded lines.
                if (poGrid != null)
                {
                    builder.OpenElement(109, "div");
                    builder.AddAttribute(110, "class", "col-md-6");
                    builder.OpenComponent<RadzenFieldset>(111);
                    builder.AddAttribute(112, "Text", "Distribución Cotización");
                    builder.AddAttribute(113, "ChildContent", (RenderFragment)(distribucion =>
                    {
                        // Both distribution grids show the same poGrid rows, split into two sets
                        // of three columns, with filtering, paging and sorting turned off.
                        distribucion.OpenElement(114, "div");
                        distribucion.AddAttribute(115, "class", "row");
                        distribucion.OpenComponent<RadzenDataGrid<LineaPO>>(116);
                        distribucion.AddAttribute(117, "ColumnWidth", "300px");
                        distribucion.AddAttribute(118, "AllowFiltering", false);
                        distribucion.AddAttribute(119, "AllowPaging", false);
                        distribucion.AddAttribute(120, "PageSize", 5);
                        distribucion.AddAttribute(121, "AllowSorting", false);
                        distribucion.AddAttribute(122, "Data", poGrid);
                        distribucion.AddAttribute(123, "Columns", (RenderFragment)(columnas =>
                        {
                            AgregarColumna<LineaPO>(columnas, 124, "ORIGEN_GEOGRAFICO", "O. Geografico");
                            AgregarColumna<LineaPO>(columnas, 129, "CENTRO_RESPONSABILIDAD", "C. Responsabilidad");
                            AgregarColumna<LineaPO>(columnas, 134, "CENTRO_OPERATIVO", "C. Operativo");
                        }));
                        distribucion.CloseComponent();
                        distribucion.CloseElement();

                        distribucion.OpenElement(139, "div");
                        distribucion.AddAttribute(140, "class", "row");
                        distribucion.OpenComponent<RadzenDataGrid<LineaPO>>(141);
                        distribucion.AddAttribute(142, "ColumnWidth", "300px");
                        distribucion.AddAttribute(143, "AllowFiltering", false);
                        distribucion.AddAttribute(144, "AllowPaging", false);
                        distribucion.AddAttribute(145, "PageSize", 5);
                        distribucion.AddAttribute(146, "AllowSorting", false);
                        distribucion.AddAttribute(147, "Data", poGrid);
                        distribucion.AddAttribute(148, "Columns", (RenderFragment)(columnas =>
                        {
                            AgregarColumna<LineaPO>(columnas, 149, "PRESIDENCIA", "Presidencia");
                            AgregarColumna<LineaPO>(columnas, 154, "ESTADO", "Estado");
                            AgregarColumna<LineaPO>(columnas, 159, "PRODUCTO", "Producto");
                        }));
                        distribucion.CloseComponent();
                        distribucion.CloseElement();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                // Closes the row opened for the contract fieldset, so the distribution fieldset,
                // when present, sits beside it in the same row.
                builder.CloseElement();
                builder.AddMarkupContent(163, "<br>");

                // The product-lines grid is built whenever a contract is selected, even before
                // poGrid has been loaded, in which case its Data is null.
                builder.OpenElement(164, "div");
                builder.AddAttribute(165, "class", "row");
                builder.OpenElement(166, "div");
                builder.AddAttribute(167, "class", "col-md-12");
                builder.OpenComponent<RadzenDataGrid<LineaPO>>(168);
                builder.AddAttribute(169, "ColumnWidth", "300px");
                builder.AddAttribute(170, "AllowFiltering", true);
                builder.AddAttribute(171, "AllowPaging", true);
                builder.AddAttribute(172, "PageSize", 5);
                builder.AddAttribute(173, "AllowSorting", true);
                builder.AddAttribute(174, "Data", poGrid);
                builder.AddAttribute(175, "Columns", (RenderFragment)(columnas =>
                {
                    AgregarColumna<LineaPO>(columnas, 176, "ITEM_CODE", "Producto");
                    AgregarColumna<LineaPO>(columnas, 181, "DESCR", "Descripción");
                    AgregarColumna<LineaPO>(columnas, 186, "DEMAND_QTY", "Cantidad");
                    AgregarColumna<LineaPO>(columnas, 191, "CURR_CODE", "Moneda");
                }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(195, "div");
                builder.AddAttribute(196, "class", "row justify-content-center");
                builder.OpenElement(197, "div");
                builder.AddAttribute(198, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(199, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenButton>(200);
                builder.AddAttribute(201, "ButtonType", ButtonType.Submit);
                builder.AddAttribute(202, "Icon", "save");
                builder.AddAttribute(203, "Text", "Guardar");
                builder.CloseComponent();
                builder.OpenComponent<RadzenButton>(205);
                builder.AddAttribute(206, "ButtonStyle", ButtonStyle.Light);
                builder.AddAttribute(207, "Icon", "cancel");
                builder.AddAttribute(208, "style", "display: inline-block; margin-left: 10px;");
                builder.AddAttribute(209, "Text", "Cancelar");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Adds one Radzen column, bound by property name, for any row type. It uses secuencia
        /// through secuencia + 3, so callers must leave four numbers per call. Because the property
        /// name is a string, a renamed property on PO or LineaPO is not caught at compile time.
        /// </summary>
        private static void AgregarColumna<TItem>(RenderTreeBuilder builder, int secuencia, string propiedad, string titulo)
        {
            builder.OpenComponent<RadzenDataGridColumn<TItem>>(secuencia);
            builder.AddAttribute(secuencia + 1, "Property", propiedad);
            builder.AddAttribute(secuencia + 2, "Title", titulo);
            builder.AddAttribute(secuencia + 3, "Width", "200px");
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds a row with a label and a text box and uses secuencia through secuencia + 10, eleven
        /// numbers in all. The text box gets only Value, so it shows valor without writing changes
        /// back.
        /// </summary>
        private static void AgregarFilaTexto(RenderTreeBuilder builder, int secuencia, string etiqueta, string valor)
        {
            builder.OpenElement(secuencia, "div");
            builder.AddAttribute(secuencia + 1, "class", "row");
            builder.OpenElement(secuencia + 2, "div");
            builder.AddAttribute(secuencia + 3, "class", "col-md-4 align-items-center d-flex");
            builder.OpenComponent<RadzenLabel>(secuencia + 4);
            builder.AddAttribute(secuencia + 5, "Text", etiqueta);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(secuencia + 6, "div");
            builder.AddAttribute(secuencia + 7, "class", "col-md-8");
            builder.OpenComponent<RadzenTextBox>(secuencia + 8);
            builder.AddAttribute(secuencia + 9, "Value", valor);
            builder.AddAttribute(secuencia + 10, "Class", "w-100");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

    }

}

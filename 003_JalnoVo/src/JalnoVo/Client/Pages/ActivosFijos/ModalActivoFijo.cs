/*
 * Shows one fixed asset, given by the asset and unit codes in the route, as a card above a grid of
 * its notes, and lets the user add a note or export notes to Excel. OnInitializedAsync loads the
 * asset, its notes, every note of the unit, the states and the employees into list fields over
 * HTTP, then subscribes to the dialog service events. The grid's edit templates all bind to one
 * shared set of fields (idEmpleado, idEstado, fecIni, fecFin, descripcion). Saving an inserted row
 * makes the grid raise RowCreate, and OnCreateRow then saves the asset and the note, reloads the
 * lists and mails the responsible. Both save calls write into the shared resultado field, so the
 * order of calls matters.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Radzen;
using Radzen.Blazor;

namespace JalnoVo.Client.Pages.ActivosFijos
{
    /// <summary>
    /// Both route segments bind by name to activoFijoCode and unidadCode, which every load and save
    /// passes on as query values.
    /// </summary>
    [Route("/modalactivofijo/{activoFijoCode}/{unidadCode}")]
    public class ModalActivoFijo : ComponentBase, IDisposable
    {
        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// This runtime is the one the JS extension calls go through: MostrarMensaje, Confirm and
        /// GuardarComo.
        /// </summary>
        [Inject]
        IJSRuntime JS { get; set; }

        /// <summary>
        /// Every load and save is a GET with a query string, and each response is read as JSON.
        /// </summary>
        [Inject]
        HttpClient Http { get; set; }

        [Parameter]
        public string activoFijoCode { get; set; }

        [Parameter]
        public string unidadCode { get; set; }

        /// <summary>
        /// Notes of the current asset and the grid's Data. Each load replaces the list instead of
        /// filling it, so the grid gets the new reference on the next render.
        /// </summary>
        List<NotaActivoFijo> notasActivoFijo { get; set; } = new List<NotaActivoFijo>();
        List<NotaActivoFijo> notasTodoActivoFijo { get; set; } = new List<NotaActivoFijo>();
        /// <summary>
        /// During an export this points at one of the two note lists; it holds no copy of its own.
        /// </summary>
        List<NotaActivoFijo> notasActivoFijoAux { get; set; } = new List<NotaActivoFijo>();
        /// <summary>
        /// Asset rows shown as cards. OnCreateRow reads element 0 for the responsible's id, the
        /// title and the state sent by mail.
        /// </summary>
        List<ActivoFijo> datosActivoFijo { get; set; } = new List<ActivoFijo>();
        List<EstadoActivoFijo> estadosActivoFijo { get; set; } = new List<EstadoActivoFijo>();
        List<Empleado> empleadosActivoFijo { get; set; } = new List<Empleado>();
        /// <summary>
        /// Result of the last save. SaveActivoFijo and SaveNotaActivoFijo both overwrite it, and a
        /// Codigo of 0 in element 0 means success.
        /// </summary>
        List<Insercion> resultado { get; set; } = new List<Insercion>();
        /// <summary>
        /// Employee found for the asset's responsible after a save; it is empty when no one
        /// matches, and then no mail is sent.
        /// </summary>
        List<Empleado> empleado { get; set; } = new List<Empleado>();
        /// <summary>
        /// Result of the last mail call; OnCreateRow compares its Valida with "1".
        /// </summary>
        MailResult valida = new MailResult();

        /// <summary>
        /// Row added by InsertRow and not yet saved or cancelled. It stays non-null while that row
        /// is pending, which disables the add button.
        /// </summary>
        NotaActivoFijo notaToInsert;
        /// <summary>
        /// Captured at render time, so it is null until the grid has rendered once. InsertRow,
        /// SaveRow and CancelEdit rely on it being set.
        /// </summary>
        RadzenDataGrid<NotaActivoFijo> notasGrid;
        RadzenDataList<ActivoFijo> datosList;
        /// <summary>
        /// A single set of edit values for the whole grid. Every row in edit mode reads and writes
        /// these fields, not properties of its own NotaActivoFijo.
        /// </summary>
        string idEmpleado;
        string idEstado;
        string nomEmpleado;
        string nomEstado;
        DateTime? fecIni;
        DateTime? fecFin;
        string descripcion;

        /// <summary>
        /// Renders, in order, the asset list, the add button and the notes grid. The sequence
        /// numbers are fixed literals for each call site, as Blazor's diffing expects.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            //Datos del ACTIVO FIJO
            builder.OpenComponent<RadzenDataList<ActivoFijo>>(0);
            builder.AddAttribute(1, "WrapItems", false);
            builder.AddAttribute(2, "AllowPaging", true);
            builder.AddAttribute(3, "Data", datosActivoFijo);
            builder.AddAttribute(4, "PageSize", 5);
            builder.AddAttribute(5, "PagerHorizontalAlign", HorizontalAlign.Left);
            builder.AddAttribute(6, "ShowPagingSummary", true);
            // Each asset on the current page of five is drawn by RenderActivoFijo.
            builder.AddAttribute(7, "Template", (RenderFragment<ActivoFijo>)(product => RenderActivoFijo(product)));
            builder.AddComponentReferenceCapture(8, value => datosList = (RadzenDataList<ActivoFijo>)value);
            builder.CloseComponent();

            //Botón para agregar una nueva NOTA
            builder.OpenComponent<RadzenButton>(9);
            builder.AddAttribute(10, "Icon", "add_circle_outline");
            builder.AddAttribute(11, "style", "margin-bottom: 10px");
            builder.AddAttribute(12, "Text", "Agregar Novedad");
            builder.AddAttribute(13, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, InsertRow));
            // Only one new note can be pending at a time, because the button stays disabled until
            // SaveRow or CancelEdit clears notaToInsert.
            builder.AddAttribute(14, "Disabled", notaToInsert != null);
            builder.AddAttribute(15, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(16, "Size", ButtonSize.Medium);
            builder.CloseComponent();

            //Grilla de NOTAS del ACTIVO FIJO
            builder.OpenComponent<RadzenDataGrid<NotaActivoFijo>>(17);
            builder.AddAttribute(18, "AllowFiltering", true);
            builder.AddAttribute(19, "AllowPaging", true);
            builder.AddAttribute(20, "PageSize", 20);
            builder.AddAttribute(21, "AllowSorting", true);
            // Multiple lets several rows be in edit at once, but they still share the same edit
            // fields.
            builder.AddAttribute(22, "EditMode", DataGridEditMode.Multiple);
            builder.AddAttribute(23, "FilterMode", FilterMode.Advanced);
            builder.AddAttribute(24, "Data", notasActivoFijo);
            // Radzen raises RowCreate when UpdateRow is called for a row that was added with
            // InsertRow. Here that call comes from SaveRow.
            builder.AddAttribute(25, "RowCreate", EventCallback.Factory.Create<NotaActivoFijo>(this, OnCreateRow));
            builder.AddAttribute(26, "EmptyTemplate", (RenderFragment)(vacio =>
                vacio.AddMarkupContent(0, "<p style=\"color: lightgrey; font-size: 24px; text-align: center; margin: 2rem;\">No hay datos para Mostrar.</p>")));
            // Columns are built by RenderColumnas on every render of the grid.
            builder.AddAttribute(27, "Columns", (RenderFragment)RenderColumnas);
            builder.AddComponentReferenceCapture(28, value => notasGrid = (RadzenDataGrid<NotaActivoFijo>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a card for one asset: a header with four values, a body with the description and
        /// six code-name pairs, and a footer with two export buttons.
        /// </summary>
        RenderFragment RenderActivoFijo(ActivoFijo product) => tarjeta =>
        {
            tarjeta.OpenElement(0, "div");
            tarjeta.AddAttribute(1, "class", "card");

            tarjeta.OpenElement(2, "div");
            tarjeta.AddAttribute(3, "class", "card-header");
            tarjeta.OpenElement(4, "div");
            tarjeta.AddAttribute(5, "class", "row justify-content-center");
            AddEncabezado(tarjeta, "Código: ", product.ASSET_CODE);
            AddEncabezado(tarjeta, "Nombre: ", product.S_HEAD);
            AddEncabezado(tarjeta, "Estado Contable: ", product.ASSET_STATUS);
            // The fixed en-US culture keeps the cost format the same in any browser culture. For
            // example, 1234.5 renders as $1,234.50.
            AddEncabezado(tarjeta, "Costo: ", string.Format(new CultureInfo("en-US"), "{0:C}", product.BASE_GROSS));
            tarjeta.CloseElement();
            tarjeta.CloseElement();

            tarjeta.OpenElement(6, "div");
            tarjeta.AddAttribute(7, "class", "card-body");
            tarjeta.OpenElement(8, "div");
            tarjeta.AddAttribute(9, "class", "col-md form-group");
            tarjeta.AddMarkupContent(10, "<div class=\"row justify-content-md-start\"><div class=\"form-control  border-0\"><b>Descripción</b></div></div>");
            tarjeta.OpenElement(11, "div");
            tarjeta.AddAttribute(12, "class", "row justify-content-md-start");
            tarjeta.OpenElement(13, "div");
            tarjeta.AddAttribute(14, "class", "form-control");
            tarjeta.AddContent(15, product.DESCRAF);
            tarjeta.CloseElement();
            tarjeta.CloseElement();
            tarjeta.CloseElement();

            tarjeta.OpenElement(16, "div");
            tarjeta.AddAttribute(17, "class", "row justify-content-md-start");
            tarjeta.OpenElement(18, "div");
            tarjeta.AddAttribute(19, "class", "col-md-6 form-group");
            // The left column gets type, group and subgroup, and the right column gets location,
            // responsible and state; each value is shown as code and name.
            AddDato(tarjeta, "Tipo", product.CODTIPO, product.TIPO_ACTIVO);
            AddDato(tarjeta, "Grupo", product.CODGRUPO, product.GRUPO_ACTIVO);
            AddDato(tarjeta, "Sub Grupo", product.CODSUBGRUPO, product.SUBGRUPO_ACTIVO);
            tarjeta.CloseElement();
            tarjeta.OpenElement(20, "div");
            tarjeta.AddAttribute(21, "class", "col-md-6 form-group");
            AddDato(tarjeta, "Ubicación", product.CODORIGEN, product.ORIGEN_GEOGRAFICO);
            AddDato(tarjeta, "Responsable", product.CEDULA, product.RESPONSABLE);
            AddDato(tarjeta, "Novedad", product.CODESTADO, product.ESTADO);
            tarjeta.CloseElement();
            tarjeta.CloseElement();
            tarjeta.CloseElement();

            tarjeta.OpenElement(22, "div");
            tarjeta.AddAttribute(23, "class", "card-footer");
            tarjeta.OpenElement(24, "div");
            tarjeta.AddAttribute(25, "class", "row justify-content-center");
            AddBotonExportar(tarjeta, "Auditoría Notas Todo AF", "todos");
            AddBotonExportar(tarjeta, "Auditoría Notas Actual AF", "actual");
            tarjeta.CloseElement();
            tarjeta.CloseElement();

            tarjeta.CloseElement();
        };

        /// <summary>
        /// Each header cell is col-md-3, so the four headers fill one 12-column row. The label goes
        /// in as plain text and the value in an h5.
        /// </summary>
        void AddEncabezado(RenderTreeBuilder builder, string titulo, object valor)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-3");
            builder.AddContent(2, titulo);
            builder.OpenElement(3, "h5");
            builder.AddContent(4, valor);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// titulo goes into raw markup, so callers pass fixed labels. codigo and nombre go through
        /// AddContent, which Blazor encodes as text. With codigo 12 and nombre X the cell reads "12
        /// - X".
        /// </summary>
        void AddDato(RenderTreeBuilder builder, string titulo, object codigo, object nombre)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row justify-content-md-start");
            builder.AddMarkupContent(2, "<div class=\"col-md-3 justify-content-md-start\"><div class=\"form-control border-0\"><b>" + titulo + "</b></div></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-md-9 justify-content-md-start");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "form-control");
            builder.AddContent(7, codigo);
            builder.AddContent(8, " - ");
            builder.AddContent(9, nombre);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Each button's lambda captures its own tipo. The file name prefix is always "Auditoria".
        /// </summary>
        void AddBotonExportar(RenderTreeBuilder builder, string texto, string tipo)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenComponent<RadzenButton>(2);
            builder.AddAttribute(3, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(4, "Size", ButtonSize.Medium);
            builder.AddAttribute(5, "Text", texto);
            builder.AddAttribute(6, "Icon", "grid_on");
            builder.AddAttribute(7, "Style", "margin-bottom:20px");
            builder.AddAttribute(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportarExcel(tipo, "Auditoria")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Seven columns. Every column except ID Empleado sets only an EditTemplate, so outside
        /// edit mode the grid shows the value of the property named in Property.
        /// </summary>
        void RenderColumnas(RenderTreeBuilder columnas)
        {
            // In edit mode the note id column holds the save and cancel buttons instead of an
            // input. Both buttons act on the row they are drawn in.
            AddColumna(columnas, "ASSET_NOTE_CODE", "Id Novedad", "150px", "EditTemplate", nota => botones =>
            {
                botones.OpenComponent<RadzenButton>(0);
                botones.AddAttribute(1, "Icon", "check");
                botones.AddAttribute(2, "ButtonStyle", ButtonStyle.Primary);
                botones.AddAttribute(3, "Class", "m-1");
                botones.AddAttribute(4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => SaveRow(nota)));
                botones.CloseComponent();
                botones.OpenComponent<RadzenButton>(5);
                botones.AddAttribute(6, "Icon", "close");
                botones.AddAttribute(7, "ButtonStyle", ButtonStyle.Light);
                botones.AddAttribute(8, "Class", "m-1");
                botones.AddAttribute(9, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => CancelEdit(nota)));
                botones.CloseComponent();
            });

            // The state dropdown stores the selected ANL_CODE in idEstado, not in the row. The
            // item template shows NAME.
            AddColumna(columnas, "DESCR", "Estado", "200px", "EditTemplate", nota => estado =>
            {
                estado.OpenComponent<RadzenDropDown<string>>(0);
                estado.AddAttribute(1, "Data", estadosActivoFijo);
                estado.AddAttribute(2, "ValueProperty", "ANL_CODE");
                estado.AddAttribute(3, "Style", "width:100%; display: block;");
                estado.AddAttribute(4, "Value", idEstado);
                estado.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => idEstado = value));
                estado.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => idEstado));
                // The item arrives as dynamic, so NAME is resolved at runtime on each
                // EstadoActivoFijo.
                estado.AddAttribute(7, "Template", (RenderFragment<dynamic>)(context => texto => texto.AddContent(0, context.NAME)));
                estado.CloseComponent();
            });

            // This view-mode button shows the row's employee id and opens that employee's dialog.
            // When that dialog closes, Close reloads this page's data.
            AddColumna(columnas, "LOCN_EMP", "ID Empleado", "280px", "Template", data => boton =>
            {
                boton.OpenComponent<RadzenButton>(0);
                boton.AddAttribute(1, "Text", data.LOCN_EMP);
                boton.AddAttribute(2, "ButtonStyle", ButtonStyle.Info);
                boton.AddAttribute(3, "Size", ButtonSize.Small);
                boton.AddAttribute(4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEmpleados(data.LOCN_EMP)));
                boton.CloseComponent();
            });

            // The employee picker filters on CODNAME with a case-insensitive contains and stores
            // ANL_CODE in idEmpleado. AllowClear lets the user set the value back to null.
            AddColumna(columnas, "RESPONSABLE", "Empleado", "280px", "EditTemplate", nota => responsable =>
            {
                responsable.OpenComponent<RadzenDropDown<string>>(0);
                responsable.AddAttribute(1, "AllowClear", true);
                responsable.AddAttribute(2, "Data", empleadosActivoFijo);
                responsable.AddAttribute(3, "ValueProperty", "ANL_CODE");
                responsable.AddAttribute(4, "Style", "width:100%; display: block;");
                responsable.AddAttribute(5, "TextProperty", "CODNAME");
                responsable.AddAttribute(6, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                responsable.AddAttribute(7, "FilterOperator", StringFilterOperator.Contains);
                responsable.AddAttribute(8, "AllowFiltering", true);
                responsable.AddAttribute(9, "Value", idEmpleado);
                responsable.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => idEmpleado = value));
                responsable.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => idEmpleado));
                responsable.CloseComponent();
            });

            // Start date of the note, bound to fecIni. It is null until the user picks a date.
            AddColumna(columnas, "FINANCE_START_DATETIME", "Fecha Novedad", "200px", "EditTemplate", nota => fecha =>
            {
                fecha.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                fecha.AddAttribute(1, "Value", fecIni);
                fecha.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => fecIni = value));
                fecha.AddAttribute(3, "ValueExpression", (Expression<Func<DateTime?>>)(() => fecIni));
                fecha.CloseComponent();
            });

            // End date of the note, bound to fecFin.
            AddColumna(columnas, "FINANCE_END_DATETIME", "Fecha Final Novedad", "200px", "EditTemplate", nota => fecha =>
            {
                fecha.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                fecha.AddAttribute(1, "Value", fecFin);
                fecha.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => fecFin = value));
                fecha.AddAttribute(3, "ValueExpression", (Expression<Func<DateTime?>>)(() => fecFin));
                fecha.CloseComponent();
            });

            // Observations text, bound to descripcion and sent escaped by SaveNotaActivoFijo.
            AddColumna(columnas, "DESCR_2", "Observaciones", "200px", "EditTemplate", nota => observacion =>
            {
                observacion.OpenComponent<RadzenTextBox>(0);
                observacion.AddAttribute(1, "Value", descripcion);
                observacion.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => descripcion = value));
                observacion.AddAttribute(3, "ValueExpression", (Expression<Func<string>>)(() => descripcion));
                observacion.CloseComponent();
            });
        }

        /// <summary>
        /// plantilla names the attribute that receives contenido, either "Template" or
        /// "EditTemplate", so one helper can fill either slot.
        /// </summary>
        void AddColumna(RenderTreeBuilder builder, string propiedad, string titulo, string ancho, string plantilla, RenderFragment<NotaActivoFijo> contenido)
        {
            builder.OpenComponent<RadzenDataGridColumn<NotaActivoFijo>>(0);
            builder.AddAttribute(1, "Property", propiedad);
            builder.AddAttribute(2, "Title", titulo);
            builder.AddAttribute(3, "Width", ancho);
            builder.AddAttribute(4, plantilla, contenido);
            builder.CloseComponent();
        }

        //Inserta un nuevo registro en la Grilla de NOTAS...
        async Task InsertRow()
        {
            // Setting this before the insert disables the add button on the next render.
            notaToInsert = new NotaActivoFijo();
            // The edit fields are shared by every row in edit, so a new note starts empty.
            idEmpleado = null; idEstado = null; fecIni = null; fecFin = null; descripcion = null;
            // The grid adds the empty note in edit mode. It is persisted only after the check
            // button leads to RowCreate.
            await notasGrid.InsertRow(notaToInsert);
        }

        async Task OnCreateRow(NotaActivoFijo nota)
        {
            // The asset's responsible and state are saved first, and the note is saved only when
            // that call reports Codigo 0.
            await SaveActivoFijo(unidadCode, activoFijoCode, idEmpleado, idEstado);
            if (resultado[0].Codigo != 0)
            {
                await JS.MostrarMensaje("Información", "Hubo un error al actualizar El Activo Fijo", IJSExtensions.TipoMensajeSweetAlert.error);
            }
            else
            {
                // Empties the asset result before the note save replaces it with a list of its
                // own.
                resultado.Clear();
                
                // A null DateTime? turns into an empty string. A set date is formatted with the
                // client's current culture.
                await SaveNotaActivoFijo(unidadCode, activoFijoCode, idEmpleado, idEstado, fecIni.ToString(), fecFin.ToString(), descripcion);
                if (resultado[0].Codigo != 0)
                {
                    await JS.MostrarMensaje("Información", "Hubo un error al guardar la Novedad del Activo Fijo", IJSExtensions.TipoMensajeSweetAlert.error);
                }
                else
                {
                    //Actualiza la fila en el DataGrid
                    await notasGrid.UpdateRow(nota);

                    //Refresca los datos cargados del AF en la Pantalla
                    notasActivoFijo.Clear();
                    // Asset data must be reloaded before CargarEmpleado, because that call reads
                    // the responsible's CEDULA from element 0.
                    datosActivoFijo.Clear();
                    await CargarDatosActivoFijo(activoFijoCode, unidadCode);
                    await CargarNotasActivoFijo(activoFijoCode, unidadCode);
                    await CargarTodoNotasActivoFijo(unidadCode);
                    //Realiza el envío del mail
                    await CargarEmpleado(datosActivoFijo[0].CEDULA, unidadCode);
                    // With no match no mail call is made, and valida keeps its earlier value. The
                    // check below tests empleado.Count first, so that old value is never reported.
                    if (empleado.Count > 0) await ValidarMail(empleado[0].EMAIL, empleado[0].NAME, datosActivoFijo[0].S_HEAD, datosActivoFijo[0].ESTADO);

                    // The mail service answers "1" when the mail was sent; any other value is the error.
                    // With no employee found for the responsible there is no one to mail.
                    if (empleado.Count == 0 || valida.Valida != "1")
                    {
                        await JS.MostrarMensaje("Información", "Se actualizó la Información del Activo Fijo, pero no fue posible enviar el mail", IJSExtensions.TipoMensajeSweetAlert.error);
                    }
                    else
                    {
                        await JS.MostrarMensaje("Información", "Se actualizó la Información del Activo Fijo y se envío el mail: " + valida.Valida, IJSExtensions.TipoMensajeSweetAlert.success);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing notaToInsert re-enables the add button. UpdateRow then commits the row, and for
        /// an inserted row the grid raises RowCreate, which runs OnCreateRow.
        /// </summary>
        async Task SaveRow(NotaActivoFijo nota)
        {
            if (nota == notaToInsert)
            {
                notaToInsert = null;
            }

            await notasGrid.UpdateRow(nota);
        }
                
        /// <summary>
        /// Cancelling an inserted row clears the pending marker so another note can be added. The
        /// grid leaves edit mode for that row.
        /// </summary>
        void CancelEdit(NotaActivoFijo nota)
        {
            if (nota == notaToInsert)
            {
                notaToInsert = null;
            }
            notasGrid.CancelEditRow(nota);
            JS.MostrarMensaje("Información", "SE CANCELO", IJSExtensions.TipoMensajeSweetAlert.info);
            // Close stays subscribed once, however many times a row is cancelled.
            DialogService.OnClose -= Close;
            DialogService.OnClose += Close;
        }

        //Carga Todos los registros de Notas del ACTIVO FIJO Seleccionado
        async Task CargarNotasActivoFijo(string pCodigo, string pUnidad)
        {
            // Replaces the grid's list with the asset's notes; both codes go into the query as
            // given.
            List<NotaActivoFijo> respuesta = await Http.GetFromJsonAsync<List<NotaActivoFijo>>("ActivosFijos/GetNotasActivoFijo?codigo=" + pCodigo +"&unidad=" + pUnidad);
            notasActivoFijo = respuesta;
        }

        //Carga Todos los registros de Notas de todos loa ACTIVOS FIJOS para EXPORTAR A EXCEL
        async Task CargarTodoNotasActivoFijo(string pUnidad)
        {
            List<NotaActivoFijo> respuesta = await Http.GetFromJsonAsync<List<NotaActivoFijo>>("ActivosFijos/GetTodoNotasActivoFijo?&unidad=" + pUnidad);
            notasTodoActivoFijo = respuesta;
        }

        //Carga la Información del ACTIVO FIJO seleccionado
        async Task CargarDatosActivoFijo(string pCodigoAF, string pUnidad)
        {
            // Replaces the asset rows shown in the card list.
            List<ActivoFijo> respuesta = await Http.GetFromJsonAsync<List<ActivoFijo>>("ActivosFijos/GetDatosActivoFijo?codigo=" + pCodigoAF + "&unidad=" + pUnidad);
            datosActivoFijo = respuesta;
        }

        //Carga la Información de los ESTADOS PARA ACTIVOS FIJOS
        async Task CargarEstadosActivoFijo(string pUnidad)
        {
            // States offered in the state dropdown; they are loaded once at start.
            List<EstadoActivoFijo> respuesta = await Http.GetFromJsonAsync<List<EstadoActivoFijo>>("ActivosFijos/GetEstadosActivoFijo?unidad=" + pUnidad);
            estadosActivoFijo = respuesta;
        }

        //Carga los datos de los Empleados para seleccionar un Responsable para cada ACTIVO FIJO
        async Task CargarEmpleadosActivoFijo(string pUnidad)
        {           
            // Employees offered in the responsible dropdown; they are loaded once at start.
            List<Empleado> respuesta = await Http.GetFromJsonAsync<List<Empleado>>("Empleados/GetEmpleados?unidad=" + pUnidad);
            empleadosActivoFijo = respuesta;
        }

        //Actualiza la información principal del ACTIVO FIJO (RESPONSABLE - ESTADO ACTIVO FIJO)
        async Task SaveActivoFijo(string pUnidad, string pIdAF, string pIdEmpleado, string pIdEstado)
        {
            // A null employee or state id joins the query as an empty string, because string
            // concatenation treats null as empty. The response list becomes resultado.
            List<Insercion> respuesta = await Http.GetFromJsonAsync<List<Insercion>>("ActivosFijos/SaveActivoFijo?unidad=" + pUnidad + "&idAF=" + pIdAF + "&idEmpleado=" + pIdEmpleado + "&idEstado=" + pIdEstado);
            resultado = respuesta;
        }

        //Guarda la Nueva NOTA del ACTIVO FIJO
        async Task SaveNotaActivoFijo(string pUnidad, string pIdAF, string pIdEmpleado, string pIdEstado, string pFecIni, string pFechaFin, string pDescripcion)
        {
            // Dates and description travel as query parameters, the description escaped as the user
            // typed it. An unselected date is sent as an empty value.
            List<Insercion> respuesta = await Http.GetFromJsonAsync<List<Insercion>>("ActivosFijos/SaveNotaActivoFijo?unidad=" + pUnidad + "&idAF=" + pIdAF + "&idEmpleado=" + pIdEmpleado + "&idEstado=" + pIdEstado + "&fecIni=" + pFecIni + "&fecFin=" + pFechaFin + "&descripcion=" + Uri.EscapeDataString(pDescripcion ?? ""));
            resultado = respuesta;
        }

        /// <summary>
        /// Calls the mail endpoint with recipient, employee name, asset title and state, and keeps
        /// the MailResult in valida for OnCreateRow to check.
        /// </summary>
        async Task ValidarMail(string pDestino, string pEmpleado, string pActivo, string pNovedad)
        {
            MailResult respuesta = await Http.GetFromJsonAsync<MailResult>("Mail/EnvioMail?mailDestino=" + pDestino + "&empleado=" + pEmpleado + "&activo=" + pActivo + "&novedad=" + pNovedad);
            valida = respuesta;
        }

        /// <summary>
        /// Fetches the employee with the given id in the unit; an empty list means no match.
        /// </summary>
        async Task CargarEmpleado(string pEmpleado, string pUnidad)
        {
            List<Empleado> respuesta = await Http.GetFromJsonAsync<List<Empleado>>("Empleados/GetDatosEmpleados?unidad=" + pUnidad + "&id=" + pEmpleado); ;
            empleado = respuesta;
        }

        /// <summary>
        /// The loads run one after another, so the dropdown lists are filled before the first
        /// interactive render that can open an edit row.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //Carga de Información de los DATOS DEL ACTIVO FIJO
            await CargarDatosActivoFijo(activoFijoCode, unidadCode);
            //Carga de Información de las Notas existentes para el ACTIVO FIJO
            await CargarNotasActivoFijo(activoFijoCode, unidadCode);
            //Carga de Información de todas las Notas existentes para todos los ACTIVOS FIJOS
            await CargarTodoNotasActivoFijo(unidadCode);
            //Carga la información de los Estados para ACTIVOS FIJOS
            await CargarEstadosActivoFijo(unidadCode);
            //Carga la Información de los Empleados
            await CargarEmpleadosActivoFijo(unidadCode);
            
            // The dialog service events are subscribed after the initial data loads. Close reloads
            // this asset whenever any dialog it raises closes, such as the employee detail. Dispose
            // removes them when this dialog closes.
            DialogService.OnOpen += Open;
            DialogService.OnClose += Close;
        }

        /// <summary>
        /// Removes the two handlers added in OnInitializedAsync. Removing a handler that is not
        /// subscribed does nothing.
        /// </summary>
        public void Dispose()
        {
            DialogService.OnOpen -= Open;
            DialogService.OnClose -= Close;
        }

        /// <summary>
        /// The dialog service raises this event outside the component's render flow, so
        /// StateHasChanged is marshalled through InvokeAsync.
        /// </summary>
        async void Open(string title, Type type, Dictionary<string, object> parameters, DialogOptions options)
        {
            await InvokeAsync(() => { StateHasChanged(); });
        }

        /// <summary>
        /// Reloads the asset, its notes and the unit's notes, but not states or employees, then
        /// re-renders through InvokeAsync. Any dialog closing triggers it, whatever its result.
        /// </summary>
        async void Close(dynamic result)
        {
            datosActivoFijo.Clear();
            await CargarDatosActivoFijo(activoFijoCode, unidadCode);
            await CargarNotasActivoFijo(activoFijoCode, unidadCode);
            await CargarTodoNotasActivoFijo(unidadCode);

            await InvokeAsync(() => { StateHasChanged();});
        }

        /// <summary>
        /// Maps tipo to a confirm box: "success" and "fail" pass 1 as the last argument, "ayuda"
        /// uses the error icon with 2, and any other value shows nothing.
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

        //GESTION DE MODALES
        public async Task OpenEmpleados(string codigo)
        {
            // Opens ModalEmpleado with the employee code and this page's unit. Closing it raises
            // OnClose, which runs Close.
            await DialogService.OpenAsync<ModalEmpleado>("Información Empleados",
               new Dictionary<string, object> { { "empleadoCode", codigo }, { "unidadCode", unidadCode } },
               new DialogOptions() { Width = "95%", Height = "60%"});
        }

        /// <summary>
        /// Builds the workbook in memory with EPPlus and hands the bytes to the JS GuardarComo
        /// helper. The package is disposed once those bytes are taken.
        /// </summary>
        private void ExportarExcel(string tipo, string cadFileName)
        {
            using (ExcelPackage excel = new ExcelPackage())
            {
                if (tipo == "todos")
                {
                    // An alias, not a copy, so the sheet reflects the list as last loaded.
                    notasActivoFijoAux = notasTodoActivoFijo;
                }
                else
                {
                    notasActivoFijoAux = notasActivoFijo;
                }

                //Generar la hoja que va a contener la información del Excel
                var worksheet = excel.Workbook.Worksheets.Add("Activos Fijos");
                // With PrintHeaders true, row 1 gets the property names and the data starts at row
                // 2. The returned range covers the header and all data rows across the ten
                // projected columns.
                var range = worksheet.Cells["A1:A1"].LoadFromCollection(notasActivoFijoAux.Select(
                    item => new { item.ASSET_CODE, 
                        item.S_HEAD, 
                        item.BASE_GROSS,
                        item.ASSET_NOTE_CODE,
                        item.DESCR,
                        item.DESCR_2,
                        item.LOCN_EMP,
                        item.RESPONSABLE,
                        item.FINANCE_START_DATETIME,
                        item.FINANCE_END_DATETIME}), true);

                // A1:J1 is the header row, one cell for each of the ten projected properties.
                var allCells = worksheet.Cells["A1:J1"];
                //Asigno el formato de fecha a todo el rango que contiene los datos de Fechas
                worksheet.Cells["I2:J9999"].Style.Numberformat.Format = "dd/MM/yyyy";
                //Asigno el encabezado del Excel
                worksheet.Cells["A1"].Value = "Id";
                // The Spanish labels overwrite the property names LoadFromCollection wrote,
                // keeping the same column order as the projection.
                worksheet.Cells["B1"].Value = "Título";
                worksheet.Cells["C1"].Value = "Costo";
                worksheet.Cells["D1"].Value = "Id Nota";
                worksheet.Cells["E1"].Value = "Novedad";
                worksheet.Cells["F1"].Value = "Descripción";
                worksheet.Cells["G1"].Value = "Id Responsable";
                worksheet.Cells["H1"].Value = "Responsable";
                worksheet.Cells["I1"].Value = "Fecha Inicio";
                worksheet.Cells["J1"].Value = "Fecha Final";
                //Asigno el ancho por defecto de las columnas
                worksheet.DefaultColWidth = 55;
                //Asigno el formato de Alinear todas las columnas a la izquierda y con bordes
                range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                range.Style.Fill.BackgroundColor.SetColor(Color.WhiteSmoke);
                range.Style.Border.BorderAround(ExcelBorderStyle.Medium);
                //Negrito + Blanco sobre Color Azul
                allCells.Style.Font.Bold = true;
                allCells.Style.Font.Color.SetColor(Color.White);
                allCells.Style.Fill.PatternType = ExcelFillStyle.Solid;
                allCells.Style.Fill.BackgroundColor.SetColor(Color.DarkBlue);
                //Llama a proceso que se guarda el Excel creado
                JS.GuardarComo("Excel " + cadFileName + " " + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx", excel.GetAsByteArray());
            }
        }
    }
}

/*
 * Renders a user registration page that first asks the server whether its database connection is
 * valid, then shows a form for a SunSystems user. Leaving the password field posts the entered
 * credentials to the server, and only a success answer enables the save button and fills the
 * read-only name and email fields from the returned record. The countries chosen in the
 * multi-select are joined into one comma-separated string. That string and the state fields from
 * the validation result are copied into userInfo just before it is posted to create the account.
 * The flags loading, loading2 and mostrar are set by the event handlers and read by the render
 * methods, so they decide what each render draws.
 */
using JalnoVo.Client.Helpers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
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

namespace JalnoVo.Client.Pages.Auth
{
    /// <summary>
    /// The page is served at /registro, and its markup is built by hand in BuildRenderTree rather
    /// than from a template, so every UI change means editing the builder calls below.
    /// </summary>
    [Route("/registro")]
    public class Registro:ComponentBase
    {
        /// <summary>
        /// NavigationManager is used to leave the page when the connection check fails, while
        /// uriHelper is used after a successful save.
        /// </summary>
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] NavigationManager uriHelper { get; set; }
        [Inject] private HttpClient Http { get; set; }


        /// <summary>
        /// userInfo is the EditForm model: the text boxes write into it, and CrearUsuario completes
        /// it and posts it.
        /// </summary>
        JalnoVo.Shared.UserInfo userInfo = new JalnoVo.Shared.UserInfo();
        /// <summary>
        /// paises feeds the country drop-down and starts empty, so the control renders with no
        /// options until CargarPaises replaces the list.
        /// </summary>
        List<JalnoVo.Shared.Pais> paises { get; set; } = new List<JalnoVo.Shared.Pais>();
        List<JalnoVo.Shared.RolInfo> roles { get; set; } = new List<JalnoVo.Shared.RolInfo>();

        /// <summary>
        /// userInfoSS holds the server's answer from the last credential check, and CrearUsuario
        /// copies its state fields into the new account.
        /// </summary>
        JalnoVo.Shared.UserInfo userInfoSS = new JalnoVo.Shared.UserInfo();
        /// <summary>
        /// multiplePaises is the drop-down's bound selection; only the joined string in listaPaises
        /// is sent to the server.
        /// </summary>
        IEnumerable<string> multiplePaises = Array.Empty<string>();
        IEnumerable<string> multipleRoles = Array.Empty<string>();

        string listaPaises = "";
        string listaRoles = "";

        /// <summary>
        /// loading starts true so the first render shows the spinner while OnInitializedAsync is
        /// still awaiting the connection check.
        /// </summary>
        bool loading = true;
        /// <summary>
        /// mostrar starts true, which keeps Guardar disabled until validarSS reaches its success
        /// branch and clears it.
        /// </summary>
        bool mostrar = true;

        /// <summary>
        /// valida receives the connection check result, and OnInitializedAsync treats Valida == 1
        /// as a usable database.
        /// </summary>
        JalnoVo.Shared.Conexion valida = new JalnoVo.Shared.Conexion();

        /// <summary>
        /// The sequence numbers passed to the builder are fixed literals so Blazor's diff can match
        /// the same frames between renders; new calls need fresh numbers rather than renumbering
        /// existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row justify-content-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-6 justify-content-center");
            // While loading is true the whole form is replaced by the spinner, both during the
            // initial check and while CrearUsuario is posting.
            if (loading)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "row");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(8, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenImage>(9);
                builder.AddAttribute(10, "Path", "img/loading-11.gif");
                builder.AddAttribute(11, "Style", "width:100px;");
                builder.CloseComponent();
                builder.AddMarkupContent(12, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(13, "<div class=\"row justify-content-center\"><h3>Registro de Usuarios</h3></div>");
                builder.OpenComponent<EditForm>(14);
                builder.AddAttribute(15, "Model", userInfo);
                // OnValidSubmit runs CrearUsuario only after the DataAnnotationsValidator below
                // finds no errors on userInfo, so the submit button alone does not bypass the
                // model's annotations.
                builder.AddAttribute(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, CrearUsuario));
                // EditForm hands its EditContext to this fragment; the form body itself lives in
                // ConstruirCampos, whose sequence numbers restart at 0 because it is a separate
                // fragment.
                builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => formulario =>
                {
                    formulario.OpenComponent<DataAnnotationsValidator>(18);
                    formulario.CloseComponent();
                    formulario.OpenComponent<RadzenCard>(19);
                    formulario.AddAttribute(20, "ChildContent", (RenderFragment)ConstruirCampos);
                    formulario.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws the form rows in order: SunSystems user and password, an optional progress row,
        /// the read-only name and email, the country multi-select and the save button.
        /// </summary>
        private void ConstruirCampos(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-4 align-items-center d-flex");
            builder.OpenComponent<RadzenLabel>(4);
            builder.AddAttribute(5, "Text", "Usuario SunSystems");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-md-8");
            builder.OpenComponent<RadzenTextBox>(8);
            builder.AddAttribute(9, "style", "width: 100%;");
            builder.AddAttribute(10, "Name", "UserName");
            // Clicking the user box sets mostrar back to true, which disables Guardar again until
            // the password field is left and validated once more.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { mostrar = true; }));
            builder.AddAttribute(12, "Placeholder", "Digite Usuario de SunSystems");
            builder.AddAttribute(13, "Value", userInfo.UserName);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { userInfo.UserName = valor; }));
            // ValueExpression points at the model property so the EditContext and the
            // ValidationMessage below can link errors to this field.
            builder.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => userInfo.UserName));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(16);
            builder.AddAttribute(17, "For", (Expression<Func<string>>)(() => userInfo.UserName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(18, "<br>");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "row");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col-md-4 align-items-center d-flex");
            builder.OpenComponent<RadzenLabel>(23);
            builder.AddAttribute(24, "Text", "Contraseña SunSystems");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-md-8");
            builder.OpenComponent<RadzenPassword>(27);
            builder.AddAttribute(28, "style", "width: 100%;");
            builder.AddAttribute(29, "Name", "Password");
            // Leaving the password box starts validarSS, which is the only place that can enable
            // saving.
            builder.AddAttribute(30, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, validarSS));
            builder.AddAttribute(31, "Placeholder", "Contraseña Usuario de SunSystems");
            builder.AddAttribute(32, "Value", userInfo.Password);
            builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { userInfo.Password = valor; }));
            builder.AddAttribute(34, "ValueExpression", (Expression<Func<string>>)(() => userInfo.Password));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(35);
            builder.AddAttribute(36, "For", (Expression<Func<string>>)(() => userInfo.Password));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // loading2 is true only while validarSS is waiting for the server, and shows a second
            // spinner inside the form.
            if (loading2)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "row");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(41, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenImage>(42);
                builder.AddAttribute(43, "Path", "img/loading-11.gif");
                builder.AddAttribute(44, "Style", "width:100px;");
                builder.CloseComponent();
                builder.AddMarkupContent(45, "<h3>Validando Cuenta en SunSystems</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.AddMarkupContent(46, "<br>");

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "row");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "col-md-4 align-items-center d-flex");
            builder.OpenComponent<RadzenLabel>(51);
            builder.AddAttribute(52, "Text", "Nombre Completo");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "col-md-8");
            builder.OpenComponent<RadzenTextBox>(55);
            builder.AddAttribute(56, "style", "width: 100%;");
            builder.AddAttribute(57, "Name", "NombreUsuario");
            // Name and email are disabled because validarSS fills them from the SunSystems record,
            // and the user cannot type them.
            builder.AddAttribute(58, "Disabled", true);
            builder.AddAttribute(59, "Placeholder", "Nombres y Apellidos del Usuario");
            builder.AddAttribute(60, "Value", userInfo.NombreUsuario);
            builder.AddAttribute(61, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { userInfo.NombreUsuario = valor; }));
            builder.AddAttribute(62, "ValueExpression", (Expression<Func<string>>)(() => userInfo.NombreUsuario));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(63);
            builder.AddAttribute(64, "For", (Expression<Func<string>>)(() => userInfo.NombreUsuario));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(65, "<br>");

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "row");
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "col-md-4 align-items-center d-flex");
            builder.OpenComponent<RadzenLabel>(70);
            builder.AddAttribute(71, "Text", "Email");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "col-md-8");
            builder.OpenComponent<RadzenTextBox>(74);
            builder.AddAttribute(75, "style", "width: 100%;");
            builder.AddAttribute(76, "Disabled", true);
            builder.AddAttribute(77, "Placeholder", "Correo Electrónico del Usuario");
            builder.AddAttribute(78, "Value", userInfo.Email);
            builder.AddAttribute(79, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { userInfo.Email = valor; }));
            builder.AddAttribute(80, "ValueExpression", (Expression<Func<string>>)(() => userInfo.Email));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(81);
            builder.AddAttribute(82, "For", (Expression<Func<string>>)(() => userInfo.Email));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(83, "<br><br>");

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "row");
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "col-md-4 align-items-center d-flex");
            builder.OpenComponent<RadzenLabel>(88);
            builder.AddAttribute(89, "Text", "Pais(es) Autorizados");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "col-md-8");
            builder.OpenComponent<RadzenDropDown<IEnumerable<string>>>(92);
            builder.AddAttribute(93, "AllowClear", true);
            builder.AddAttribute(94, "AllowFiltering", true);
            builder.AddAttribute(95, "Multiple", true);
            builder.AddAttribute(96, "Data", paises);
            builder.AddAttribute(97, "TextProperty", "NombrePais");
            // The selected values come from each country's Unidades property, while NombrePais is
            // only the displayed text, so the saved string holds Unidades values.
            builder.AddAttribute(98, "ValueProperty", "Unidades");
            // Change passes the new selection to OnChange, which turns it into the string saved in
            // PaisUsuario.
            builder.AddAttribute(99, "Change", EventCallback.Factory.Create<object>(this, args => { OnChange(args, "pais"); }));
            builder.AddAttribute(100, "style", "width:100%");
            // Visible follows mostrar, so after a successful validation (mostrar false) this
            // drop-down stops being rendered.
            builder.AddAttribute(101, "Visible", mostrar);
            builder.AddAttribute(102, "Value", multiplePaises);
            builder.AddAttribute(103, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, valor => { multiplePaises = valor; }));
            builder.AddAttribute(104, "ValueExpression", (Expression<Func<IEnumerable<string>>>)(() => multiplePaises));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(105);
            // The message is tied to userInfo.PaisUsuario, which is filled only in CrearUsuario,
            // so errors on that property appear here and not on multiplePaises.
            builder.AddAttribute(106, "For", (Expression<Func<string>>)(() => userInfo.PaisUsuario));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "row");
            builder.OpenElement(109, "div");
            builder.AddAttribute(110, "class", "col-md-12 d-flex align-items-end justify-content-center");
            builder.AddAttribute(111, "style", "margin-top: 16px;");
            builder.OpenComponent<RadzenButton>(112);
            // Disabled follows mostrar, so the submit button works only after a successful
            // SunSystems validation.
            builder.AddAttribute(113, "Disabled", mostrar);
            builder.AddAttribute(114, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(115, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(116, "Icon", "save");
            builder.AddAttribute(117, "Text", "Guardar");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Awaiting ValidarConexion first means countries and roles are requested only when the
        /// database answered as valid.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            if (valida.Valida == 1)
            {
                // loading is cleared before the lists are loaded, so the form can appear while the
                // countries are still on their way.
                loading = false;
                await CargarPaises();
                await CargarRoles();
            }
            else
            {
                loading = false;
                await JS.MostrarMensaje("Información", $"Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
                // On a failed check the user gets the message and is sent to the root page, so the
                // form is never used.
                NavigationManager.NavigateTo("/", false);
            }
        }

        private async Task ValidarConexion()
        {
            // GetFromJsonAsync throws on a non-success status, and this method has no handling, so
            // that exception leaves OnInitializedAsync.
            var a = await Http.GetFromJsonAsync<JalnoVo.Shared.Conexion>("ValidarConexion/ValidarConexion?bd=Elrinix.Data");
            valida = a;
        }

        /// <summary>
        /// Flattens a selection into a comma-separated string, e.g. a selection of "10" and "20"
        /// gives "10, 20", and an empty selection gives "".
        /// </summary>
        private void OnChange(object value, string name)
        {
            if (name == "pais")
            {
                // An IEnumerable<string> also matches IEnumerable<object> through covariance, so
                // the drop-down's string selection takes the Join branch.
                listaPaises = (value is IEnumerable<object> ? string.Join(", ", (IEnumerable<object>)value) : value).ToString();
            }
            else
            {
                // Any name other than "pais" writes listaRoles instead.
                listaRoles = (value is IEnumerable<object> ? string.Join(", ", (IEnumerable<object>)value) : value).ToString();
            }
        }

        private async Task CargarPaises()
        {
            var dataP = await Http.GetFromJsonAsync<List<JalnoVo.Shared.Pais>>("Cuentas/GetPaises");
            paises = dataP;
        }

        private async Task UsuarioSS()
        {
            // The credentials are sent form-encoded with metodo set to "crear", and null user or
            // password values are replaced with empty strings before sending.
            var campos = new FormUrlEncodedContent(new Dictionary<string, string> { ["usuarioss"] = this.userInfo.UserName ?? "", ["passwordss"] = this.userInfo.Password ?? "", ["metodo"] = "crear" });
            // EnsureSuccessStatusCode throws on a non-2xx reply, and validarSS catches that as a
            // failed validation.
            var dataP = await (await Http.PostAsync("Cuentas/GetUsuarioSS", campos)).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JalnoVo.Shared.UserInfo>();
            userInfoSS = dataP;
        }

        private async Task CargarRoles()
        {
            var data = await Http.GetFromJsonAsync<List<JalnoVo.Shared.RolInfo>>("Cuentas/GetInfoRoles");
            roles = data;
        }

        /// <summary>
        /// Maps a tipo word to an alert type: "success" shows a success alert, "fail" and "ayuda"
        /// show error alerts that differ only in the last argument, and any other word shows
        /// nothing.
        /// </summary>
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

        /// <summary>
        /// Separate from loading, so the credential check shows its spinner inside the form instead
        /// of hiding the whole form.
        /// </summary>
        bool loading2 = false;

        async Task validarSS()
        {
            // Clearing the previous result first means a failed request leaves no stale data from
            // an earlier check in userInfoSS.
            userInfoSS = null;
            // Guardar queda deshabilitado hasta que esta validación sea exitosa.
            mostrar = true;
            loading2 = true;
            try
            {
                await UsuarioSS();
            }
            catch (Exception)
            {
                // If the request throws, the spinner is cleared here because the early return
                // skips the reset at the end.
                loading2 = false;
                await JS.MostrarMensaje("Información", $"No fue posible validar el Usuario en SunSystems, intente de nuevo", IJSExtensions.TipoMensajeSweetAlert.error);
                return;
            }
            Console.WriteLine(userInfoSS);
            // The checks run in a fixed order, so the first one that matches decides the message:
            // "vacio", then "existe", then deleted, then EstadoUsuario 1 or 3, then Status 0.
            if (userInfoSS.Respuesta == "vacio")
            {
                await JS.MostrarMensaje("Información", $"El Usuario de SunSystems no existe, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else if (userInfoSS.Respuesta == "existe")
            {
                await JS.MostrarMensaje("Información", $"El Usuario de SunSystems ya está Registrado, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else if (userInfoSS.BorradoUsuario == 1)
            {
                await JS.MostrarMensaje("Información", $"El Usuario de SunSystems fue Borrado, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else if ((userInfoSS.EstadoUsuario == 3) || (userInfoSS.EstadoUsuario == 1))
            {
                await JS.MostrarMensaje("Información", $"El Usuario de SunSystems está Bloqueado, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else if (userInfoSS.Status == 0)
            {
                await JS.MostrarMensaje("Información", $"El Password de Usuario en SunSystems es errado, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else
            {
                await shownOkFail("Validación Existosa en SunSystems", "success");
                // Only this branch enables Guardar and copies the name and email shown in the
                // read-only fields.
                mostrar = false;
                userInfo.NombreUsuario = userInfoSS.NombreUsuario;
                userInfo.Email = userInfoSS.Email;
            }
            loading2 = false;
        }
        //metodo para guardar o crear cuenta
        async Task CrearUsuario()
        {
            // Deletion and state flags come from the last successful validation; Guardar stays
            // disabled until then, so userInfoSS is set when this runs.
            userInfo.BorradoUsuario = userInfoSS.BorradoUsuario;
            userInfo.EstadoUsuario = userInfoSS.EstadoUsuario;
            userInfo.PaisUsuario = listaPaises;
            // Setting loading swaps the form for the spinner view while the create request is in
            // flight.
            loading = true;
            var result = await Http.PostAsJsonAsync("Cuentas/Crear", userInfo);
            // PostAsJsonAsync does not throw on error status codes, so success is read from the
            // response and failures show a message and keep the user on the form.
            if (result.IsSuccessStatusCode)
            {
                loading = false;
                await shownOkFail("Usuario Registrado", "success");
                uriHelper.NavigateTo("", false);
            }
            else
            {
                loading = false;
                await JS.MostrarMensaje("Información", $"Se produjo un error al agregar el usuario, verifique que los datos son correctos y no estén vacíos en SunSystems", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }
    }
}

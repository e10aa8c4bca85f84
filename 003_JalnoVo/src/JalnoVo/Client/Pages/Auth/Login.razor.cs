/*
 * Runs the login page. On start it asks the server to validate the database connection and shows
 * only a spinner until that check returns. After that it shows a credential form whose submit
 * posts the typed user and password to an external account check, then walks the reply through
 * ordered rejection cases. Only when every case passes does it post the same credentials to
 * Cuentas/Login, hand the returned token to ILoginService and go to the root page. The markup is
 * built by hand with RenderTreeBuilder, and the fields loadingBD and loading choose which blocks
 * render.
 */
using JalnoVo.Client.Auth;
using JalnoVo.Client.Helpers;
using JalnoVo.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace JalnoVo.Client.Pages.Auth
{
    [Route("/login")]
    public class Login : ComponentBase
    {
        /// <summary>
        /// NavigationManager and uriHelper are both injected with the same service type;
        /// OnInitializedAsync and irCambio navigate through the first, LoginUsuario through the
        /// second.
        /// </summary>
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private ILoginService loginService { get; set; }
        [Inject] private NavigationManager uriHelper { get; set; }
        [Inject] private HttpClient Http { get; set; }

        /// <summary>
        /// Form model shared by both requests: the inputs write UserName and Password through
        /// ValueChanged, and validarSS copies NombreUsuario into it before LoginUsuario reads it.
        /// </summary>
        UserInfo userInfo = new UserInfo() { };
        /// <summary>
        /// Reply of Cuentas/GetUsuarioSS; validarSS reads Respuesta, BorradoUsuario, EstadoUsuario
        /// and Status from it to decide the outcome.
        /// </summary>
        UserInfo userInfoSS = new UserInfo() { };
        /// <summary>
        /// Reply of Cuentas/Login, whose Token holds either a token or one of the code strings
        /// "400" or "404" that LoginUsuario checks for.
        /// </summary>
        UserToken valida = new UserToken() { };
        /// <summary>
        /// Reply of the connection check; only Valida == 1 lets the form render.
        /// </summary>
        Conexion validaBD = new Conexion() { };
        private bool mostrar = true;
        private bool loading = false;
        /// <summary>
        /// Starts true so the first render, made while OnInitializedAsync is still awaiting, shows
        /// only the spinner; both branches after the check set it false.
        /// </summary>
        private bool loadingBD = true;
        private bool loading2 = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row justify-content-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-6 justify-content-center");
            builder.AddMarkupContent(4, "<div class=\"row justify-content-center\"><h3>Ingreso de Usuarios</h3></div>");
            // Sequence numbers are fixed per source position so the renderer can diff trees, which
            // is why the spinner branch (5–13) and the form branch (14–20) use distinct ranges.
            if (loadingBD)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "row");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(9, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenImage>(10);
                builder.AddAttribute(11, "Path", "img/loading-11.gif");
                builder.AddAttribute(12, "Style", "width:100px;");
                builder.CloseComponent();
                builder.AddMarkupContent(13, "<h3>Validando Conexión a Base de Datos</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // The handler is wired to OnSubmit rather than OnValidSubmit, so validarSS runs on
                // every submit whatever the DataAnnotations validator reports.
                builder.OpenComponent<EditForm>(14);
                builder.AddAttribute(15, "Model", userInfo);
                builder.AddAttribute(16, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, validarSS));
                // ChildContent is a RenderFragment<EditContext>; the context argument is not used,
                // and the form body is delegated to FormularioIngreso wrapped in a RadzenCard.
                builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<DataAnnotationsValidator>(18);
                    formBuilder.CloseComponent();
                    formBuilder.OpenComponent<RadzenCard>(19);
                    formBuilder.AddAttribute(20, "ChildContent", (RenderFragment)FormularioIngreso);
                    formBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the card body: two labelled inputs bound to userInfo with their validation
        /// messages, the submit button, a link to the password change page, and a spinner row while
        /// loading is true. Numbering restarts at 0 because this is a separate render fragment.
        /// </summary>
        private void FormularioIngreso(RenderTreeBuilder builder)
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
            // Value, ValueChanged and ValueExpression together are the manual form of two-way
            // binding; ValueExpression lets the EditContext identify the field for
            // ValidationMessage.
            builder.AddAttribute(11, "Value", userInfo.UserName);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => userInfo.UserName = valor));
            builder.AddAttribute(13, "ValueExpression", (Expression<Func<string>>)(() => userInfo.UserName));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(14);
            builder.AddAttribute(15, "For", (Expression<Func<string>>)(() => userInfo.UserName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "<br>");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-md-4 align-items-center d-flex");
            builder.OpenComponent<RadzenLabel>(21);
            builder.AddAttribute(22, "Text", "Contraseña SunSystems");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-md-8");
            builder.OpenComponent<RadzenPassword>(25);
            builder.AddAttribute(26, "style", "width: 100%;");
            builder.AddAttribute(27, "Name", "Password");
            builder.AddAttribute(28, "Value", userInfo.Password);
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => userInfo.Password = valor));
            builder.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => userInfo.Password));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(31);
            builder.AddAttribute(32, "For", (Expression<Func<string>>)(() => userInfo.Password));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "col-md-6 d-flex align-items-end justify-content-center");
            builder.AddAttribute(37, "style", "margin-top: 16px;");
            builder.OpenComponent<RadzenButton>(38);
            // A submit-type button submits the enclosing EditForm, which is what triggers
            // validarSS.
            builder.AddAttribute(39, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(40, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(41, "Icon", "login");
            builder.AddAttribute(42, "Text", "Ingresar");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(43, "<div class=\"col-md-6 d-flex align-items-end justify-content-center\" style=\"margin-top: 16px;\"><a href=\"CambioPassword\">Actualizar Password</a></div>");
            builder.CloseElement();
            // loading is set only inside LoginUsuario, so this row can appear only during the
            // second request.
            if (loading)
            {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "row");
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class", "col-md-12 d-flex align-items-end justify-content-center");
                builder.AddAttribute(48, "style", "margin-top: 16px;");
                builder.OpenComponent<RadzenImage>(49);
                builder.AddAttribute(50, "Path", "img/loading-11.gif");
                builder.AddAttribute(51, "Style", "width:100px;");
                builder.CloseComponent();
                builder.AddMarkupContent(52, "<h3>Validando Autorización de Usuario</h3>");
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// The connection check is awaited before anything else; on failure the user gets a message
        /// and is sent to the root page.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await ValidarConexion();
            if (validaBD.Valida == 1)
            {
                loadingBD = false;

            }
            else
            {
                loadingBD = false;
                await JS.MostrarMensaje("Información", "Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
                // The second argument false keeps this a client-side navigation instead of a full
                // page reload.
                NavigationManager.NavigateTo("/", false);
            }

        }


    private async Task UsuarioSS()
        {
            // Null inputs are sent as empty strings; the fixed "metodo" field marks the request as
            // a login check.
            var campos = new FormUrlEncodedContent(new Dictionary<string, string> { ["usuarioss"] = userInfo.UserName ?? "", ["passwordss"] = userInfo.Password ?? "", ["metodo"] = "login" });
            // EnsureSuccessStatusCode throws HttpRequestException on a non-success status, which
            // ends validarSS at this point.
            UserInfo value = await (await Http.PostAsync("Cuentas/GetUsuarioSS", campos)).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<UserInfo>();
            userInfoSS = value;
        }

        private async Task ValidarConexion()
        {
            // The bd query value is fixed, and GetFromJsonAsync throws on a non-success status, so
            // a failed check propagates out of OnInitializedAsync.
            Conexion value = await Http.GetFromJsonAsync<Conexion>($"ValidarConexion/ValidarConexion?bd=Elrinix.Data");
            validaBD = value;

        }


        private void irCambio()
        {
            NavigationManager.NavigateTo($"/CambioPassword", false);
        }




        /// <summary>
        /// Maps tipo to an alert: "success" uses the success icon, "fail" and "ayuda" the error
        /// icon with last argument 1 or 2; any other string shows nothing. The title is passed as
        /// both text arguments.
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
        /// Checks the account reply in a fixed order, and the first matching case shows its message
        /// and stops: Respuesta "vacio", then BorradoUsuario == 1, then EstadoUsuario 1 or 3, then
        /// Status == 0. For example, BorradoUsuario 0, EstadoUsuario 2 and Status 1 pass every
        /// check and lead to LoginUsuario, while EstadoUsuario 3 stops at the blocked message.
        /// </summary>
        private async Task validarSS()
        {
            // Cleared so no reply from an earlier submit is reused; UsuarioSS assigns the new one.
            userInfoSS = null;
            loading2 = true;
            await UsuarioSS();
            Console.WriteLine(userInfoSS);
            if (userInfoSS.Respuesta == "vacio")
            {
                await JS.MostrarMensaje("Información", "El Usuario de SunSystems no existe, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
            }
            else
            {
                if (userInfoSS.BorradoUsuario == 1)
                {
                    await JS.MostrarMensaje("Información", "El Usuario de SunSystems fue Borrado, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
                }
                else
                {
                     // Both state values 1 and 3 count as blocked; every other value passes this
                     // check.
                     if (userInfoSS.EstadoUsuario == 3 || userInfoSS.EstadoUsuario == 1)
                    {
                        await JS.MostrarMensaje("Información", "El Usuario de SunSystems está Bloqueado, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
                    }
                    else
                    {
                        if (userInfoSS.Status == 0)
                        {
                            await JS.MostrarMensaje("Información", "El Password de Usuario en SunSystems es errado, verifique que los datos sean correctos", IJSExtensions.TipoMensajeSweetAlert.info);
                        }
                        else
                        {
                            await shownOkFail("Validación Existosa en SunSystems", "success");
                            mostrar = false;
                            // Copies the name from the account reply into the form model before
                            // the application login runs.
                            userInfo.NombreUsuario = userInfoSS.NombreUsuario;
                            await LoginUsuario();
                           
                        }
                    }
                }
            }
            loading2 = false;

        }

        /// <summary>
        /// Posts the same bound credentials to Cuentas/Login and branches on the Token string, then
        /// clears loading.
        /// </summary>
        private async Task LoginUsuario()
        {
            loading = true;
            string username = userInfo.UserName;
            string password = userInfo.Password;

            var campos = new FormUrlEncodedContent(new Dictionary<string, string> { ["user"] = username ?? "", ["password"] = password ?? "" });
            UserToken value = await (await Http.PostAsync("Cuentas/Login", campos)).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<UserToken>();
            valida = value;
            Console.WriteLine(valida);

            // Only the exact strings "400" and "404" are treated as failures, and any other value
            // is used as a token. For example, "404" shows the not-registered message and "400"
            // the generic error.
            if (valida.Token != "400" && valida.Token != "404")
            {
               
                await shownOkFail("Usuario Autorizado", "success");                
                // The token is handed to the login service and awaited before navigating, so the
                // root page loads after Login completes.
                await loginService.Login(valida.Token);                
                uriHelper.NavigateTo("");
            }
            else
            {
                if (valida.Token == "404")
                {
                    await JS.MostrarMensaje("Información", "El usuario no está registrado en la aplicación o revise que los datos son correctos", IJSExtensions.TipoMensajeSweetAlert.error);

                }
                else
                {
                    await JS.MostrarMensaje("Información", "Se produjo un error al autenticarse el usuario en la aplicación, verifique que el Usuario este registrado en la app, que la contraseña de SunSystems no haya cambiado y/o que los datos son correctos", IJSExtensions.TipoMensajeSweetAlert.error);
                }
            }
            loading = false;
        }


    }
}

/*
 * Provides a hand-built Blazor page, routed by a provider code and a unit code, for uploading
 * several files at once through a Radzen upload component. Files are only sent when the button is
 * clicked. Selection and progress events are written to an embedded EventConsole. When the upload
 * finishes, the server's JSON reply is read and a matching success or error message is shown. The
 * provider's file list is then reloaded and the user is sent to "/welvilix".
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Radzen;
using JalnoVo.Shared;
using System.Linq.Dynamic.Core;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Radzen.Blazor;
using JalnoVo.Client.Shared;
using JalnoVo.Client.Helpers;

namespace JalnoVo.Client.Pages.Welvilix
{
    /// <summary>
    /// Both route segments bind by name to the proveedorCode and unidadCode parameters below.
    /// </summary>
    [Route("/modalarchivo/{proveedorCode}/{unidadCode}")]
    public class ModalArchivo : ComponentBase
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private DialogService DialogService { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private HttpClient Http { get; set; }

        [Parameter]
        public string proveedorCode { get; set; }
        [Parameter]
        public string unidadCode { get; set; }

        /// <summary>
        /// Assigned by the reference capture at frame 21 during rendering; the upload callbacks log
        /// through it, so they depend on the first render having completed.
        /// </summary>
        EventConsole console;

        private List<ArchivoProveedor> archivosProveedor { get; set; } = new List<ArchivoProveedor>();
        RadzenUpload upload;
        int progress;
        string info;

        /// <summary>
        /// The sequence numbers are constant literals so the renderer can match frames across
        /// renders; new frames need their own unique numbers in source order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddMarkupContent(1, "<h3 style=\"margin-top: 1rem\">Subir Archivos</h3>");

            builder.OpenComponent<RadzenUpload>(2);
            builder.AddAttribute(3, "ChooseText", "Seleccionar Archivos");
            // With Auto false, choosing files only raises Change; nothing is sent until Upload is
            // called from the button.
            builder.AddAttribute(4, "Auto", false);
            builder.AddAttribute(5, "Multiple", true);
            // For example, proveedorCode "A" and unidadCode "B" produce the URL "upload/A/1/1/B".
            builder.AddAttribute(6, "Url", "upload/" + proveedorCode + "/1/1/" + unidadCode);
            builder.AddAttribute(7, "Style", "margin-bottom: 20px;");
            builder.AddAttribute(8, "Change", EventCallback.Factory.Create<UploadChangeEventArgs>(this, args => OnChange(args, "Manual Upload")));
            builder.AddAttribute(9, "Progress", EventCallback.Factory.Create<UploadProgressArgs>(this, args => OnProgress(args, "")));
            builder.AddAttribute(10, "Complete", EventCallback.Factory.Create<UploadCompleteEventArgs>(this, OnComplete));
            builder.AddComponentReferenceCapture(11, value => upload = (RadzenUpload)value);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(12);
            builder.AddAttribute(13, "ButtonStyle", ButtonStyle.Secondary);
            builder.AddAttribute(14, "Icon", "upload_file");
            builder.AddAttribute(15, "Text", "Subir Archivos");
            // upload is available here because the capture at frame 11 runs when the component
            // renders, which happens before any click can occur.
            builder.AddAttribute(16, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, args => upload.Upload()));
            builder.AddAttribute(17, "Style", "margin-bottom: 20px;");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col");
            builder.OpenComponent<EventConsole>(20);
            builder.AddComponentReferenceCapture(21, value => console = (EventConsole)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        void OnChange(UploadChangeEventArgs args, string name)
        {
            foreach (var file in args.Files)
            {
                console.Log($"File: {file.Name} / {file.Size} bytes");
            }

            console.Log($"{name} changed");
        }

        void OnProgress(UploadProgressArgs args, string name)
        {
            info = $"% '{name}' / {args.Loaded} of {args.Total} bytes.";
            progress = args.Progress;

            // At 100 percent the per-file selection lines are cleared and replaced by one
            // "Uploaded" line per file.
            if (args.Progress == 100)
            {
                console.Clear();

                foreach (var file in args.Files)
                {
                    console.Log($"Uploaded: {file.Name} / {file.Size} bytes");
                }
            }
        }

        async Task OnComplete(UploadCompleteEventArgs args)
        {
            // The reply must be a JSON object with a "completed" member. The values "ok", "error"
            // and "vacio" each set a title and a type. Any other value leaves both empty, so
            // shownOkFail matches no branch and shows no message.
            JObject res = (JObject)JsonConvert.DeserializeObject(args.RawResponse);

            var titulo = "";
            var tipo = "";

            if (res["completed"].ToString() == "ok")
            {
                console.Log($"Respuesta Servidor: {res["completed"]}");
                titulo = "Se subieron los archivos exitosamente";
                tipo = "success";
            }
            if (res["completed"].ToString() == "error")
            {
                console.Log($"Respuesta Servidor: {res["completed"]}");
                titulo = "Hubo un error al subir los archivos, contacte al Administrador";
                tipo = "fail";
            }
            if (res["completed"].ToString() == "vacio")
            {
                console.Log($"Respuesta Servidor: {res["completed"]}");
                titulo = "Debe seleccionar al menos un archivo";
                tipo = "fail";
            }
            // The message is awaited before the list is reloaded and the page navigates away, so
            // the user sees it first.
            await this.shownOkFail(titulo, tipo);

            await this.CargarArchivosProveedor(proveedorCode, unidadCode);
            this.StateHasChanged();
            NavigationManager.NavigateTo("/welvilix");
        }

        /// <summary>
        /// The deserialized result replaces the whole archivosProveedor list rather than being
        /// merged into it.
        /// </summary>
        private async Task CargarArchivosProveedor(string pNit, string pUnidad)
        {
            var archivos = await Http.GetFromJsonAsync<List<ArchivoProveedor>>("Proveedor/GetArchivosProveedor?nit=" + pNit + "&unidad=" + pUnidad);
            this.archivosProveedor = archivos;
        }

        /// <summary>
        /// "success" passes the success message type. "fail" and "ayuda" both pass the error type
        /// but differ in the final argument, 1 versus 2. Any other type shows nothing.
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
    }
}

/*
 * A routed page that requires authorization and lists contracts from HTTP endpoints. On
 * initialization it first asks the server to validate a database connection, and continues only
 * when that check reports 1. It then resolves the signed-in user's name, loads that user's info,
 * and fetches all contracts. If the check fails, it shows an informational message instead. The
 * shared loading flag is set true around each contract request. The selected contract's id opens a
 * file dialog, and closing reloads the provider files for that contract.
 */
using JalnoVo.Shared;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Radzen.Blazor;
using Radzen;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Components;
using JalnoVo.Client.Helpers;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;

namespace JalnoVo.Client.Pages.Compras
{
    [Authorize]
    [Route("/Contratos1")]
    public partial class Contratos___Copia
    {
        [CascadingParameter]
        private Task<AuthenticationState> authenticationState { get; set; }
        /// <summary>
        /// Holds the connection check result. It is a default instance until ValidarConexion
        /// replaces it, and OnInitializedAsync proceeds only when its Valida is 1.
        /// </summary>
        Conexion valida = new Conexion();
        List<UserInfo> usuarioInfo { get; set; } = new List<UserInfo>();
        /// <summary>
        /// Current contract selection. OpenArchivos and Close read its first element, so both
        /// require at least one selected contract.
        /// </summary>
        IList<Contrato> contratoSel;
        IList<Contrato> contratoGrid;
        #region Parametros de Carga
        /// <summary>
        /// Starts true, so the page is in its loading state before initialization completes.
        /// </summary>
        bool loading = true;
        #endregion

        #region  Variables de manipulación
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] DialogService dialogService { get; set; }
        [Inject] IJSRuntime JS { get; set; }
        [Inject] HttpClient Http { get; set; }

        IEnumerable<Contrato> contratos;
        int count;

        #endregion

        #region  Variables de usuario y permisos a aplicaciones
        string user = "";
        #endregion

        #region Configuración de Archivos
        List<ArchivoProveedor> archivosProveedor { get; set; } = new List<ArchivoProveedor>();
        #endregion
        #region Metodos Iniciales
        protected override async Task OnInitializedAsync()
        {
            // Runs first because every later request depends on its result.
            await ValidarConexion();
            if (valida.Valida == 1)
            {
                loading = false;
                await Usuario();  //Identificación de usuario
                // Must follow Usuario, which fills the user field passed here. An unauthenticated
                // user sends an empty string.
                await CargarInfoUsuario(user); //Cargar Parámetros de Usuario
                // CargarContratos sets loading back to true for the duration of its own request.
                await CargarContratos();
            }
            else
            {
                loading = false;
                await JS.MostrarMensaje("Información", $"Verifique la conexión a la Base de Datos o revise si existen parámetros el archivo de configuración", IJSExtensions.TipoMensajeSweetAlert.info);
            }
        }


        async Task CargarInfoUsuario(string pUsuario)
        {
            //Informacion que tiene el usuario
            var resultado = await Http.GetFromJsonAsync<List<UserInfo>>("Cuentas/GetInfoUsuario?usuario=" + Uri.EscapeDataString(pUsuario));
            usuarioInfo = resultado;
        }
        private async Task ValidarConexion()
        {
            var resultado = await Http.GetFromJsonAsync<Conexion>("ValidarConexion/ValidarConexion?bd=" + "Elrinix.Data");
            valida = resultado;
        }
        private async Task Usuario()
        {
            var authState = await authenticationState;
            // This local shadows the field, which is why the assignments below use this.user.
            var user = authState.User;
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
        private async Task CargarContratos()
        {
            loading = true;
            var resultado = await Http.GetFromJsonAsync<IEnumerable<Contrato>>("Proveedor/GetTodoContratos");
            contratos = resultado;

            // Cleared only after the request returns, so a failed request leaves the page in its
            // loading state.
            loading = false;
        }
        private async Task CargarContratoDetalle(int pIdContrato,string pIdProveedor)
        {
            loading = true;
            var resultado = await Http.GetFromJsonAsync<IList<Contrato>>($"Proveedor/GetContratoId?idContrato={pIdContrato}&idProveedor={pIdProveedor}");
            contratoGrid = resultado;
            loading = false;
        }
        async Task CargarArchivosProveedor(string pNit,string pUnidad)
        {
            var resultado = await Http.GetFromJsonAsync<List<ArchivoProveedor>>($"Proveedor/GetArchivosProveedor?nit={pNit}&unidad={pUnidad}");
            archivosProveedor = resultado;
        }
        public async Task OpenArchivos()
        {

            // The contract id is converted to text with slashes removed, so "12/34" becomes
            // "1234". That value is used both in the dialog title and as the proveedorCode
            // parameter.
            string pRequisicion = contratoSel[0].BLNKT_CNTRCT_ID.ToString();
            pRequisicion = pRequisicion.Replace("/", string.Empty);
            await dialogService.OpenAsync<ModalArchivo>("Requisicion " + pRequisicion,
                     new Dictionary<string, object>() { { "proveedorCode", pRequisicion } },
                     new DialogOptions() { Width = "700px", Height = "530px" });
        }
        #endregion
        #region Modal
        async void Open(string title, Type type, Dictionary<string, object> parameters, DialogOptions options)
        {
            await InvokeAsync(StateHasChanged);
        }

        async void Close(dynamic result)
        {
            // The list is emptied before the refetch, so the old files are not shown while the new
            // ones load.
            archivosProveedor.Clear();
            // This passes the id as plain text without removing slashes, unlike OpenArchivos.
            await CargarArchivosProveedor(contratoSel[0].BLNKT_CNTRCT_ID.ToString(), "FA1");
            // Re-rendering goes through InvokeAsync so the view updates with the reloaded files.
            await InvokeAsync(StateHasChanged);
        }
        #endregion
    }
}

using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace JalnoVo.Client.Helpers
{
    /// <summary>
    /// Mensajes, confirmaciones y descargas del navegador (wwwroot/js/utilidades.js, sobre SweetAlert2).
    /// </summary>
    public static class IJSExtensions
    {
        public enum TipoMensajeSweetAlert { question, warning, error, success, info }

        public static ValueTask MostrarMensaje(this IJSRuntime js, string titulo, string mensaje, TipoMensajeSweetAlert tipo)
        {
            return js.InvokeVoidAsync("utilidades.mostrarMensaje", titulo, mensaje, tipo.ToString());
        }

        /// <summary>
        /// modo 0: pregunta con confirmar/cancelar (true al confirmar); 1 y 2: aviso con un solo botón.
        /// </summary>
        public static ValueTask<bool> Confirm(this IJSRuntime js, string titulo, string mensaje, TipoMensajeSweetAlert tipo, int modo = 0)
        {
            return js.InvokeAsync<bool>("utilidades.confirmar", titulo, mensaje, tipo.ToString(), modo);
        }

        public static ValueTask GuardarComo(this IJSRuntime js, string nombreArchivo, byte[] archivo)
        {
            return js.InvokeVoidAsync("utilidades.guardarComo", nombreArchivo, archivo);
        }
    }
}

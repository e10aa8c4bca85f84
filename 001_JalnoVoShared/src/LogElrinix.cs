/*
 * Holds one log entry, all as strings including IdLog and EstadoLog, so no id or status format is
 * enforced here.
 */
namespace JalnoVo.Shared
{
    public class LogElrinix
    {
        public string IdLog { get; set; }
        public string TipoLog { get; set; }
        public string TerceroLog { get; set; }
        public string TituloLog { get; set; }
        public string SunSystemsFormulario { get; set; }
        public string SunSystemsCampo { get; set; }
        public string EstadoLog { get; set; }
        public string MensajeLog { get; set; }
    }
}

/*
 * Three periods held as strings, unlike the int PERIOD in Periodo.
 */
namespace JalnoVo.Shared.Niif
{
    public class PeriodoActivo
    {
        public string CURRENT_PERD { get; set; }

        public string OPEN_PERD_FROM { get; set; }

        public string OPEN_PERD_TO { get; set; }
    }
}

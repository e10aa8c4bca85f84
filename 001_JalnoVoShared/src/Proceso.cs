/*
 * A process with an int level and DependenciaProceso, which reads 0 when unset since it is not
 * nullable.
 */
namespace JalnoVo.Shared
{
    public class Proceso
    {
        public int IdProceso { get; set; }
        public int NivelProceso { get; set; }
        public string NombreProceso { get; set; }
        public string DescripcionProceso { get; set; }
        public int DependenciaProceso { get; set; }
    }
}

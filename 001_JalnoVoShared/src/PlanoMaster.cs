/*
 * Holds an IdPlano string, the same property name Parametros carries, with unit, marker and bank
 * codes.
 */
namespace JalnoVo.Shared
{
    public class PlanoMaster
    {
        public string IdPlano { get; set; }
        public string NombrePlano { get; set; }
        public string Unidad { get; set; }
        public string Marcador { get; set; }
        public string CodigoDetalleBanco { get; set; }
        public string SubCodigoBanco { get; set; }
    }
}

/*
 * Holds one bank and account entry as plain string properties, including the ids and codes, so no
 * format or length is checked when values are set.
 */
namespace JalnoVo.Shared
{
    public class Banco
    {
        public string IdBanco { get; set; }
        public string CodigoDetalleBanco { get; set; }
        public string CodigoBanco { get; set; }
        public string SubCodigoBanco { get; set; }
        public string NombreBanco { get; set; }
        public string NumeroCuentaBanco { get; set; }
        public string TipoCuentaBanco { get; set; }
        public string NombreCuentaBanco { get; set; }
        public string SucursalBanco { get; set; }
    }
}

/*
 * One payment detail line; IdMovimiento and IdNitCC use the same names as in Movimientos, and
 * ValorMovimiento is decimal.
 */
namespace JalnoVo.Shared
{
    public class DetalleMovimiento
    {
        public string IdMovimiento { get; set; }
        public string IdNitCC { get; set; }
        public string CodigoBanco { get; set; }
        public string NombreBanco { get; set; }
        public string NumeroCuentaBanco { get; set; }
        public decimal ValorMovimiento { get; set; }
    }
}

/*
 * Holds one payment movement as plain properties. ValorPago is decimal but FechaIngreso is a
 * string, so any date parsing or formatting happens outside; the four Marcador fields are
 * independent, and MarcadorCodigoNombre is not built from the others.
 */
namespace JalnoVo.Shared
{
    public class Movimientos
    {
        public string IdNitCCTercero { get; set; }
        public string NombreTercero { get; set; }
        public string IdNitCC { get; set; }
        public string Beneficiario { get; set; }
        public string IdMovimiento { get; set; }
        public decimal ValorPago { get; set; }
        public string NumFactura { get; set; }
        public string Descripcion { get; set; }
        public string FechaIngreso { get; set; }
        public string MarcadorAsignado { get; set; }
        public string MarcadorNombre { get; set; }
        public string MarcadorCodigo { get; set; }
        public string MarcadorCodigoNombre { get; set; }
        public string Divisa { get; set; }

    }
}

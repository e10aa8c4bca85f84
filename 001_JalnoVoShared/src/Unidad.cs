/*
 * Holds a business unit with an int BuId and a destination code and name; UnidadBancoCuenta
 * separately pairs a bank code and name with one account number.
 */
namespace JalnoVo.Shared
{
    public class Unidad
    {
        public int BuId { get; set; }
        public string BuCode { get; set; }
        public string BuName { get; set; }
        public string BuNameConcat { get; set; }
        public string BuCodeDestino { get; set; }
        public string BuNameDestino { get; set; }
    }

    public class UnidadBancoCuenta
    {
        public string BuCodBanco { get; set; }
        public string BuNomBanco { get; set; }
        public string BuNumCuenta { get; set; }
    }
}

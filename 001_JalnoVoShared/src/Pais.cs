/*
 * Country with an int id, a name and a code; Unidades is one string.
 */
namespace JalnoVo.Shared
{
    public class Pais
    {
        public int IdPais { get; set; }
        public string NombrePais { get; set; }

        public string CodigoPais { get; set; }
        
        public string Unidades { get; set; }
    }
}

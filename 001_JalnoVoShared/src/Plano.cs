/*
 * Wraps a single string, Cadena, with no other members.
 */
namespace JalnoVo.Shared
{
    public class Plano
    {
        public string Cadena { get; set; }
    }
}

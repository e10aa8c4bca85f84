/*
 * A validation reply: Respuesta text and Status, null when unset.
 */
namespace JalnoVo.Shared
{
    public class ValidaUsuarioSS
    {
        public string Respuesta { get; set; }
        public int? Status { get; set; }
    }

}

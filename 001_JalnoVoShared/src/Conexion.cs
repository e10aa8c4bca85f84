/*
 * Carries a single int Valida, 0 when unset, unlike the string Valida in other result classes.
 */
namespace JalnoVo.Shared
{
    public class Conexion
    {
        public int Valida { get; set; }
    }
}

/*
 * Links a user name and e-mail to a process through the int IdProceso.
 */
namespace JalnoVo.Shared
{
    public class UsuarioProceso
    {
        public int IdUsuarioProceso { get; set; }
        public string NombreUsuarioProceso { get; set; }
        public string CorreoUsuarioProceso { get; set; }
        public int IdProceso { get; set; }
    }
}

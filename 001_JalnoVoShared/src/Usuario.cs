/*
 * Extends the Identity user with the four extra user fields that UserInfo also carries.
 */
using Microsoft.AspNetCore.Identity;

namespace JalnoVo.Shared
{
    public class Usuario : IdentityUser
    {
        public string NombreUsuario { get; set; }
        public string PaisUsuario { get; set; }
        public int? EstadoUsuario { get; set; }
        public int? BorradoUsuario { get; set; }
    }
}

/*
 * Carries login and user data plus the token reply. Required rejects a null, empty or blank
 * Password and EmailAddress accepts null, but both act only when a validator checks the model.
 * UserToken's ValidaPassword is bool? with three states, and UserInfo's Respuesta and Status
 * repeat ValidaUsuarioSS.
 */
using System.ComponentModel.DataAnnotations;

namespace JalnoVo.Shared
{
    public class RolInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string NormalizedName { get; set; }
    }

    public class UserInfo
    {
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        public string Password { get; set; }

        public string UserName { get; set; }
        public string NombreUsuario { get; set; }
        public string PaisUsuario { get; set; }
        public int? EstadoUsuario { get; set; }
        public int? BorradoUsuario { get; set; }
        public string Respuesta { get; set; }
        public int? Status { get; set; }
    }
    public class UserToken
    {
        public string Token { get; set; }
        public System.DateTime Expiration { get; set; }

        public bool? ValidaPassword { get; set; }
    }
}

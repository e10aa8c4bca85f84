/*
 * Handles user accounts for the web client: it reads user, country and role rows straight from the
 * identity database with Dapper, creates and signs in users through ASP.NET Core Identity, and
 * issues a one-hour JWT on login. GetUsuarioSS checks a name against a migration table. If the row
 * is active, it hands SOAP Authenticate and then Validate envelopes, along with the external
 * service URL, to a stored procedure. CambioPassword depends on that check and resets the Identity
 * password only after it returns Status 1. Every SQL call here opens its own connection with the
 * string built in the constructor from config.ini.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.IdentityModel.Tokens;
using JalnoVo.Shared;
using Microsoft.Extensions.Configuration;
using System.Data;
using Dapper;
using System.Net.Http;

namespace JalnoVo.Server.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class CuentasController : ControllerBase
    {
        /// <summary>
        /// These are the connection settings read from config.ini. _conexion is the assembled
        /// connection string that each query method uses to open its own connection.
        /// </summary>
        public string servidor, cluster, basedatos, usuario, contrasena, _conexion;
        private readonly UserManager<Usuario> _userManager;
        private readonly SignInManager<Usuario> _signInManager;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// The field initializer runs before the constructor body, so the settings can already be
        /// read there. ASP.NET Core creates a controller for each request, so this object and the
        /// connection string are built anew on every call.
        /// </summary>
        private Inifile configuracion = new Inifile("config.ini", ";");
        public CuentasController(UserManager<Usuario> userManager, SignInManager<Usuario> signInManager, IConfiguration configuration)
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _configuration = configuration;
            servidor = configuracion.mostrar("CONN", "servidor");
            cluster = configuracion.mostrar("CONN", "cluster");
            // The catalog comes from the auth key of the BD section, while the server and login
            // settings come from CONN.
            basedatos = configuracion.mostrar("BD", "auth");
            usuario = configuracion.mostrar("CONN", "usuario");
            contrasena = configuracion.mostrar("CONN", "contrasena");
            // Failover Partner names the server the client tries when Data Source cannot be
            // reached.
            _conexion = "Data Source = " + servidor + "; Failover Partner=" + cluster + "; Initial Catalog = " + basedatos + "; User Id=" + usuario + "; Password=" + contrasena + "; Encrypt=False; Integrated Security=False";
        }

        [HttpGet("GetInfoUsuario")]
        public async Task<List<UserInfo>> Get(String usuario)
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                string query = "select Email,UserName,PaisUsuario from AspNetUsers where UserName=@usuario";
                db.Open();
                var result = await db.QueryAsync<UserInfo>(query, new { usuario });
                return result.ToList();
            }
        }

        /// <summary>
        /// Returns every row of the countries table, which Dapper maps onto Pais by column name.
        /// </summary>
        [HttpGet("GetPaises")]
        public async Task<List<Pais>> GetPaises()
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                string query = "select * from AspNetPaises";
                db.Open();
                var result = await db.QueryAsync<Pais>(query);
                return result.ToList();
            }
        }

        /// <summary>
        /// The outcome is reported in Respuesta and Status. It is "existe" when metodo is "crear"
        /// and the name is already in AspNetUsers, and "vacio" when the name is not in the
        /// migration table. Otherwise it is the migrated row carrying the service's Status and
        /// Respuesta. For any other metodo, such as "login" from CambioPassword, an existing local
        /// account does not stop the check.
        /// </summary>
        [HttpPost("GetUsuarioSS")]
        public async Task<UserInfo> GetUsuarioSS([FromForm] String usuarioss, [FromForm] String passwordss, [FromForm] String metodo)
        {
            // A null or empty password is replaced with "|" so the Authenticate envelope never
            // carries an empty password element.
            if (passwordss == null || passwordss == "") { 
                passwordss = "|"; 
            }

            // ssc is the service URL passed to the stored procedure. tabla names the migration
            // table and becomes part of the SQL text below, because SQL parameters can carry only
            // values, not table names.
            var ssc = configuracion.mostrar("SS", "ssc");
            var tabla = configuracion.mostrar("MIGRAR", "tabla");

            UserInfo nuevo = new UserInfo(), nv = new UserInfo();

            using (IDbConnection db = new SqlConnection(_conexion))
            {
                
                string sql = "select * from AspNetUsers where UserName=@usuarioss";
                //buscamos si el usuario existe en la tabla creada dentro del sistema
                db.Open();
                var usr = await db.QueryAsync<UserInfo>(sql, new { usuarioss });
                
                // The local-account lookup only blocks the "crear" path. Count() walks the
                // buffered result Dapper returned.
                if (usr.Count() > 0 && metodo=="crear")
                {
                    nv.Respuesta = "existe";
                    return nv;
                }

                //Payload del metodo de autenticacion
                string payload = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:web=\"http://systemsunion.com/connect/webservices/\">"
                    + "<soapenv:Body>"
                    + "<web:SecurityProviderAuthenticateRequest>"
                    + "<web:name>" + System.Security.SecurityElement.Escape(usuarioss) + "</web:name>"
                    + "<web:password>" + System.Security.SecurityElement.Escape(passwordss) + "</web:password>"
                    + "</web:SecurityProviderAuthenticateRequest>"
                    + "</soapenv:Body>"
                    + "</soapenv:Envelope>";

                //buscamos si el usuario existe en la migracion
                sql = "select NAME as UserName,DELETED as BorradoUsuario,FULL_NAME as NombreUsuario, LOCKED as EstadoUsuario, EMAIL as Email from SunSystemsSecurity.dbo." + tabla + " where NAME=@usuarioss";
                // The lookup renames NAME, DELETED, FULL_NAME, LOCKED and EMAIL onto UserInfo
                // properties. The Authenticate envelope built above escapes name and password with
                // SecurityElement.Escape, so characters such as < or & cannot break the XML.
                var migrados = await db.QueryAsync<UserInfo>(sql, new { usuarioss });
                // Only the first match is kept; if NAME repeats in the table, the later rows are
                // ignored.
                nuevo = migrados.FirstOrDefault();
                

                if (migrados.Count() != 0)
                { //si existe en la tabla de la migracion
                    // Both flags must be 0. A deleted or locked user is returned as the migrated
                    // row with no service call, so Status is never set here for them.
                    if (nuevo.BorradoUsuario == 0 && nuevo.EstadoUsuario == 0)
                    {//si no esta borrado y no esta inactivo en sage
                        //Metodo 1
                        sql = "exec sp_CCue_CuentasWebService @Url,@HttpMethod,@SoapAction,@Payload";
                        // The stored procedure receives the URL, the "soap" method, the action
                        // name and the envelope. Status and Respuesta are then read from the first
                        // row it returns.
                        var parameters1 = new { Url = ssc, HttpMethod = "soap", SoapAction = "Authenticate", Payload = payload };
                        var respuesta1 = await db.QueryAsync<UserInfo>(sql, parameters1);
                        nuevo.Status = respuesta1.FirstOrDefault().Status;
                        nuevo.Respuesta = respuesta1.FirstOrDefault().Respuesta;



                        // Only Status 1 leads to the second call; any other value is returned
                        // exactly as Authenticate left it.
                        if (nuevo.Status == 1)
                        {//si la respuesta fue positiva, validamos la autenticacion
                            // The Validate request wraps the Respuesta returned by Authenticate in
                            // its authentication element. Its Status then replaces the first one,
                            // so callers see 1 only when both calls returned 1.
                            payload = "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:web=\"http://systemsunion.com/connect/webservices/\">"
                            + "<soapenv:Body>"
                            + "<web:SecurityProviderValidateRequest>"
                            + "<web:authentication>" + nuevo.Respuesta + "</web:authentication>"
                            + "</web:SecurityProviderValidateRequest>"
                            + "</soapenv:Body>"
                            + "</soapenv:Envelope>";

                            sql = "exec sp_CCue_CuentasWebService @Url,@HttpMethod,@SoapAction,@Payload";
                            var parameters2 = new { Url = ssc, HttpMethod = "soap", SoapAction = "Validate", Payload = payload };
                            var respuesta2 = await db.QueryAsync<UserInfo>(sql, parameters2);
                            nuevo.Status = respuesta2.FirstOrDefault().Status;
                            nuevo.Respuesta = respuesta2.FirstOrDefault().Respuesta;
                        }
                    }
                    return nuevo;
                }
                else
                {
                    nv.Respuesta = "vacio";
                    return nv;
                }
            }
        }

        /// <summary>
        /// Creates an Identity user from the posted fields. CreateAsync hashes model.Password and
        /// applies Identity's password and user-name rules, and every failure, whatever its cause,
        /// gets the same 400 message.
        /// </summary>
        [HttpPost("Crear")]
        public async Task<ActionResult<UserToken>> CreateUser([FromBody] UserInfo model)
        {
            var user = new Usuario { UserName = model.UserName, Email = model.Email, NombreUsuario = model.NombreUsuario, PaisUsuario = model.PaisUsuario };
            var result = await _userManager.CreateAsync(user, model.Password);
            if (result.Succeeded)
            {
                return null;
            }
            else
            {
                return BadRequest("Username or password invalid");
            }
        }

        /// <summary>
        /// The result is a code string in Token, with ValidaPassword true only for "200". "404"
        /// means an unknown local user, "401" means the password was rejected by the external
        /// check, and "400" means Identity refused the reset.
        /// </summary>
        [HttpPost("CambioPassword")]
        public async Task<ActionResult<UserToken>> CambioPassword([FromForm] String user, [FromForm] String password)
        {
            UserToken control = new UserToken();
            var usr = await _userManager.FindByNameAsync(user);
            if (usr == null) {
                control.Token = "404";
                control.ValidaPassword = false;
                return control;
            }
            //la nueva contraseña es la de SunSystems: se cambia solo si SunSystems la acepta para el usuario
            if ((await GetUsuarioSS(user, password, "login")).Status != 1)
            {
                // Passing "login" keeps GetUsuarioSS from short-circuiting with "existe". Any
                // Status other than 1, including a missing, deleted or locked migration row, ends
                // here.
                control.Token = "401";
                control.ValidaPassword = false;
                return control;
            }
            // A reset token lets Identity set the new password without the old one.
            // ResetPasswordAsync still runs the password validators, which is how "400" can follow
            // a password the external service accepted.
            var token = await _userManager.GeneratePasswordResetTokenAsync(usr);
            var result = await _userManager.ResetPasswordAsync(usr, token, password);
            if (result.Succeeded)
            {
                control.Token = "200";
                control.ValidaPassword = true;
                return control;
            }
            else
            {
                control.Token = "400";
                control.ValidaPassword = false;
                return control;
            }
        }

        /// <summary>
        /// Checks the password against Identity; lockoutOnFailure false means wrong attempts never
        /// count toward lockout. On success the reply holds a signed JWT; otherwise Token is "400"
        /// and Expiration is the current UTC time.
        /// </summary>
        [HttpPost("Login")]
        public async Task<ActionResult<UserToken>> Login([FromForm] String user, [FromForm] String password)
        {
            UserInfo userInfo = new UserInfo();
            userInfo.UserName = user;
            userInfo.Password = password;
            var result = await _signInManager.PasswordSignInAsync(user, password,
                isPersistent: false, lockoutOnFailure: false);
            if (result.Succeeded)
            {
                return BuildToken(userInfo);
            }
            else
            {
                UserToken token = new UserToken();
                token.Token = "400";
                token.Expiration = DateTime.UtcNow;
                return token;
            }
        }

        /// <summary>
        /// Signs the token with HMAC-SHA256 using the UTF-8 bytes of the jwt:key setting. The Jti
        /// claim gets a new GUID, so two tokens for the same user still differ, and no issuer or
        /// audience is set.
        /// </summary>
        private UserToken BuildToken(UserInfo userInfo)
        {
            var claims = new[] {
            new Claim(JwtRegisteredClaimNames.UniqueName, userInfo.UserName),
            new Claim(ClaimTypes.Name, userInfo.UserName),
            new Claim("miValor", "Lo que yo quiera"),
            new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
            };

            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_configuration["jwt:key"]));
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

            // Expiry is one hour from issue. For example, a token built at 14:20 UTC stops
            // validating at 15:20 UTC, plus any clock skew the validator allows.
            var expiration = DateTime.UtcNow.AddHours(1);
            JwtSecurityToken token = new JwtSecurityToken(
                   claims: claims,
                   expires: expiration,
                   signingCredentials: creds);

            return new UserToken()
            {
                Token = new JwtSecurityTokenHandler().WriteToken(token),
                Expiration = expiration,
            };
        }

        /// <summary>
        /// Returns every role row, mapped onto RolInfo by column name.
        /// </summary>
        [HttpGet("GetInfoRoles")]
        public async Task<List<RolInfo>> GetRoles()
        {
            using (IDbConnection db = new SqlConnection(_conexion))
            {
                string query = "select * from AspNetRoles";
                db.Open();
                var result = await db.QueryAsync<RolInfo>(query);
                return result.ToList();
            }
        }
    }
}

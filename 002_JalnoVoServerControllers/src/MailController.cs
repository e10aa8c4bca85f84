/*
 * Sends a notification email over SMTP with MailKit, using the server, port, sender name, address
 * and password read from config.ini. The novedad value picks the body text, and the employee name
 * and item text are escaped and inserted into the HTML. The outcome is returned in
 * MailResult.Valida: "1" after a completed send, or the exception message when any step fails.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MailKit.Net.Smtp;
using MimeKit;
using MimeKit.Cryptography;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using System;
using JalnoVo.Shared;

namespace JalnoVo.Server.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class MailController : ControllerBase
    {
        private readonly IConfiguration _configuration;
        /// <summary>
        /// These are the SMTP settings from the MAIL section. puerto is kept as text and parsed
        /// only at send time.
        /// </summary>
        public string smtp, puerto, nombre, mail, password;
        private Inifile configuracion = new Inifile("config.ini", ";");

        public MailController(IConfiguration configuration)
        {
            smtp = configuracion.mostrar("MAIL", "smtp");
            puerto = configuracion.mostrar("MAIL", "puerto");
            nombre = configuracion.mostrar("MAIL", "nombre");
            mail = configuracion.mostrar("MAIL", "mail");
            password = configuracion.mostrar("MAIL", "password");
            _configuration = configuration;
        }

        [HttpGet("EnvioMail")]
        public async Task<ActionResult<MailResult>> EnvioMail(String mailDestino, String empleado, String activo, String novedad)
        {
            MailResult resultado = new MailResult();
            try
            {
                var message = new MimeMessage();
                message.From.Add(new MailboxAddress(nombre, mail));
                // The recipient gets an empty display name, so only the address appears.
                message.To.Add(new MailboxAddress("", mailDestino));
                message.Subject = "Compras";
                BodyBuilder buider = new BodyBuilder();
                // Escaping turns &, <, >, quotes and apostrophes into entities, so the names and
                // text cannot change the HTML. It runs before the novedad comparisons, which still
                // match because COTIZACION, CONTRATO and APROBA contain none of those characters.
                empleado = System.Security.SecurityElement.Escape(empleado);
                activo = System.Security.SecurityElement.Escape(activo);
                novedad = System.Security.SecurityElement.Escape(novedad);
                if (novedad == "COTIZACION")
                {
                    buider.HtmlBody = "Buen día " + empleado + "<br/><br/>Se generaron COTIZACIONES de la Requisición " + activo + ", en el adjunto encontrará mayor información.<br/><br/>";
                }
                else if(novedad == "CONTRATO")
                {
                    buider.HtmlBody = "Buen día " + empleado + "<br/><br/>Se generó el contrato para Aprobación " + activo + ", en el adjunto encontrará mayor información.<br/><br/>";
                }
                else if(novedad == "APROBA")
                {
                    buider.HtmlBody = "Buen día " + empleado + "<br/><br/>Se Aprobó el contrato " + activo + ", en el adjunto encontrará mayor información.<br/><br/>";
                }
                else
                {
                    // Any other novedad value is quoted back, escaped, in this generic body.
                    buider.HtmlBody = "Buen día " + empleado + "<br/><br/>Adjunto en este correo, encontrará la información del Activo Fijo: " + activo + ", cuya novedad: " + novedad + ", ha sido asignada a usted.<br/>Cordialmente,<br/>BANCO MINOZO";
                }
                
                message.Body = buider.ToMessageBody();

                using (var cliente = new SmtpClient())
                {
                    // int.Parse throws on a non-numeric puerto, and the catch turns that into
                    // Valida text. SecureSocketOptions.Auto lets MailKit pick SSL on connect or
                    // STARTTLS based on the port and server.
                    await cliente.ConnectAsync(smtp, int.Parse(puerto), MailKit.Security.SecureSocketOptions.Auto);
                    await cliente.AuthenticateAsync(mail, password);
                    await cliente.SendAsync(message);
                    // Passing true sends QUIT before the socket closes.
                    await cliente.DisconnectAsync(true);
                }
                resultado.Valida = "1";
            }
            catch (Exception ex)
            {
                // Every failure, from parsing to authentication to sending, comes back as its
                // message inside a normal response rather than an HTTP error, so callers must
                // check for "1".
                resultado.Valida = ex.Message;
            }

            return resultado;
        }
    }
}

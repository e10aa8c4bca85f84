/*
 * Mail outcome as one string Valida, text rather than a flag.
 */
namespace JalnoVo.Shared
{
    public class MailResult
    {
        public string Valida { get; set; }
    }
}

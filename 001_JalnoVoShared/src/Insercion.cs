/*
 * Reports an insert as an int Codigo and an Error text.
 */
namespace JalnoVo.Shared
{
    public class Insercion
    {
        public int Codigo { get; set; }
        public string Error { get; set; }
    }
}

/*
 * Pairs an int PERIOD with an int JRNAL_NO.
 */
namespace JalnoVo.Shared.Niif
{
    public class Periodo
    {
        public int PERIOD { get; set; }

        public int JRNAL_NO { get; set; }
    }
}

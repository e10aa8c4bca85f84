/*
 * One journal line with int PERIOD, JRNAL_NO and JRNAL_LINE; AMOUNT is a decimal kept apart from
 * the D_C string, and nothing here ties its sign to D_C.
 */
namespace JalnoVo.Shared.Niif
{
    using System;

    public class Movimiento
    {
        public string ACCNT_CODE { get; set; }

        public int PERIOD { get; set; }

        public DateTime TRANS_DATETIME { get; set; }

        public int JRNAL_NO { get; set; }

        public int JRNAL_LINE { get; set; }

        public string LINK_REF_1 { get; set; }

        public string LINK_REF_2 { get; set; }

        public decimal AMOUNT { get; set; }
        
        public string D_C { get; set; }
        
        public string TREFERENCE { get; set; }
    }
}

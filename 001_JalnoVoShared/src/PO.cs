/*
 * Holds one purchase-order header as plain settable properties with no logic. The DateTime fields
 * are non-nullable, so an unset date reads as DateTime.MinValue, and PO_TXN_REF is the same
 * property name LineaPO carries on each line.
 */
namespace JalnoVo.Shared
{
    using System;

    public class PO
    {
        public string PO_TXN_REF { get; set; }

        public int UPDATE_COUNT { get; set; }

        public string LAST_CHANGE_USER_ID { get; set; }

        public DateTime LAST_CHANGE_DATETIME { get; set; }

        public string SECOND_REF { get; set; }

        public string PURCH_DEFN_CODE { get; set; }

        public string SUPP_CODE_ORDER_ADDR { get; set; }

        public string SUPP_ADDR_CODE { get; set; }

        public string INV_TO_ADDR_CODE { get; set; }

        public string ORDER_BY_ADDR_CODE { get; set; }

        public DateTime ENTRY_DATETIME { get; set; }

        public int STATUS { get; set; }

        public string CMMNT { get; set; }

        public string MISC_DESCR_1 { get; set; }

        public string MISC_DESCR_2 { get; set; }

        public string MISC_REF_1 { get; set; }

        public string MISC_REF_2 { get; set; }

        public string MISC_INPUT_1 { get; set; }

        public string MISC_INPUT_2 { get; set; }

        public DateTime COMPLETE_DATETIME { get; set; }

        /// <summary>
        /// SUPP_CODE is separate from SUPP_CODE_ORDER_ADDR and SUPP_NAME, and nothing here keeps
        /// them consistent.
        /// </summary>
        public string SUPP_CODE { get; set; }

        public DateTime MISC_1_DATETIME { get; set; }

        public DateTime MISC_2_DATETIME { get; set; }

        /// <summary>
        /// TXN_REF_NUM is a double, not an int.
        /// </summary>
        public double TXN_REF_NUM { get; set; }

        public int PO_PRINT_CNT { get; set; }

        public string CONTACT_CODE { get; set; }

        public string SUPP_NAME { get; set; }
    }
}

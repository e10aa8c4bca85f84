/*
 * Holds one contract row as plain properties with no checks between them. STATUS is an int with a
 * text form kept apart in NAME_STATUS, and QTY, PRICE and RECON_PRICE are double.
 */
namespace JalnoVo.Shared
{
    using System;

    public class Contrato
    {
        public int BLNKT_CNTRCT_ID { get; set; }

        public int UPDATE_COUNT { get; set; }

        public string LAST_CHANGE_USER_ID { get; set; }

        public DateTime LAST_CHANGE_DATETIME { get; set; }

        public int STATUS { get; set; }

        public string SUPP_CODE { get; set; }

        public string ITEM_CODE { get; set; }

        public string LOOKUP { get; set; }

        public string S_HEAD { get; set; }

        public string DESCR { get; set; }

        public double QTY { get; set; }

        public double PRICE { get; set; }

        public string CNTRCT_NUM { get; set; }

        public double RECON_PRICE { get; set; }

        public string UNIT_OF_PURCH_ULAB { get; set; }

        public string CURR_CODE { get; set; }

        /// <summary>
        /// Non-nullable, so an unset start or end date reads as DateTime.MinValue, and nothing
        /// ensures START_DATETIME comes before END_DATETIME.
        /// </summary>
        public DateTime START_DATETIME { get; set; }

        public DateTime END_DATETIME { get; set; }

        public string SUPP_NAME { get; set; }

        public string NAME_STATUS { get; set; }
    }
}

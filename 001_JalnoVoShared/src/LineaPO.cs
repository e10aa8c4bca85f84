/*
 * Holds one purchase-order line as plain settable properties with no logic, so every value is
 * stored as assigned and nothing is validated or derived. It carries PO_TXN_REF, the same property
 * name PO uses, alongside POL_NUM and POL_REV_NUM, and adds fields from PRESIDENCIA onward that PO
 * does not have. Non-nullable DateTime fields read as DateTime.MinValue and int fields as 0 when
 * never set, so an absent value cannot be told from those defaults.
 */
namespace JalnoVo.Shared
{
    using System;

    public class LineaPO
    {
        public string PO_TXN_REF { get; set; }

        public int POL_NUM { get; set; }

        public int POL_REV_NUM { get; set; }

        public int UPDATE_COUNT { get; set; }

        public string LAST_CHANGE_USER_ID { get; set; }

        public DateTime LAST_CHANGE_DATETIME { get; set; }

        public string DELV_ADDR_CODE { get; set; }

        public int USER_LINE_NUM { get; set; }

        public string ITEM_CODE { get; set; }

        public string ORIG_ITEM { get; set; }

        public string DESCR { get; set; }

        public string SUPP_ITEM_CODE { get; set; }

        /// <summary>
        /// DEMAND_QTY and ORIG_DEMAND_QTY are separate doubles; setting one does not update the
        /// other.
        /// </summary>
        public double DEMAND_QTY { get; set; }

        public double ORIG_DEMAND_QTY { get; set; }

        public string UNIT_OF_PURCH { get; set; }

        public string ACK_REF { get; set; }

        public DateTime ACK_DATETIME { get; set; }

        public DateTime ENTRY_DATETIME { get; set; }

        public int TXN_PERD { get; set; }

        public DateTime ORDER_DATETIME { get; set; }

        public DateTime SUPP_DUE_DATETIME { get; set; }

        public DateTime SUPP_LAT_DUE_DATETIME { get; set; }

        public DateTime OWN_DUE_DATETIME { get; set; }

        public DateTime OWN_LAT_DUE_DATETIME { get; set; }

        public DateTime PYMT_DATETIME { get; set; }

        public DateTime AUDIT_DATETIME { get; set; }

        public string ACNT_CODE { get; set; }

        /// <summary>
        /// STATUS is an int while STATUS_W further down is a string; the class does not convert
        /// between them, and STATUS_GRN and STATUS_INV are further separate ints.
        /// </summary>
        public int STATUS { get; set; }

        public string ASSET_CODE { get; set; }

        public string PYMT_TERMS_GRP_CODE { get; set; }

        /// <summary>
        /// Each DISC_PCENT value sits beside its own DateTime (DISC_1_DATETIME with DISC_PCENT_1,
        /// DISC_2_DATETIME with DISC_PCENT_2); like the late-payment and interest pairs below,
        /// nothing checks the range of the number.
        /// </summary>
        public DateTime DISC_1_DATETIME { get; set; }

        public double DISC_PCENT_1 { get; set; }

        public DateTime DISC_2_DATETIME { get; set; }

        public double DISC_PCENT_2 { get; set; }

        public DateTime LATE_PYMT_DATETIME { get; set; }

        public double LATE_PYMT_PCENT { get; set; }

        public DateTime INTEREST_DATETIME { get; set; }

        public double INTEREST_PCENT { get; set; }

        public int PROMO_PB { get; set; }

        /// <summary>
        /// Has the same name and int type as the first property of Contrato.
        /// </summary>
        public int BLNKT_CNTRCT_ID { get; set; }

        public string SRCE_OPR_CODE { get; set; }

        public int BUYER_ROLE_CODE { get; set; }

        public string BUYER_EMP_CODE { get; set; }

        public string ORDER_CONFIRM_OPR_CODE { get; set; }

        public string CURR_CODE { get; set; }

        public string SUPP_CARRIER { get; set; }

        public int STATUS_GRN { get; set; }

        public int STATUS_INV { get; set; }

        public DateTime CONFIRM_DATETIME { get; set; }

        public int CONFIRM_PERD { get; set; }

        public int NEG_POS_IND { get; set; }

        public int POL_IN_PROGRESS { get; set; }

        public int APRVL_STATUS { get; set; }

        public string BATCH_REF { get; set; }

        public int ENTRY_PERD { get; set; }

        public string PSET_CODE { get; set; }

        public string RPTG_UOM { get; set; }

        public string LOCN_ID { get; set; }

        public DateTime EXPY_DATETIME { get; set; }

        public int PRN_UPD_INV { get; set; }

        public string RTRN_LOCN_ID { get; set; }

        public string REASON_CODE { get; set; }

        public string PRN_ITEM_CODE { get; set; }

        public string PRN_SERIAL_NUM { get; set; }

        public string PREQ_TXN_REF { get; set; }

        public DateTime PREQ_LINE_NUM { get; set; }

        public DateTime PREQ_DATETIME { get; set; }

        public string PREQ_EMP_CODE { get; set; }

        public string PREQ_DETAILS { get; set; }

        public int RCVN_REQD { get; set; }

        public int PURCH_APRVL_SEQ { get; set; }

        public string MISC_DESCR_1 { get; set; }

        public string MISC_DESCR_2 { get; set; }

        public string MISC_REF_1 { get; set; }

        public string MISC_REF_2 { get; set; }

        public string MISC_INPUT_1 { get; set; }

        public string MISC_INPUT_2 { get; set; }

        public DateTime MISC_1_DATETIME { get; set; }

        public DateTime MISC_2_DATETIME { get; set; }

        public int BDGT_STATUS { get; set; }

        public double OS_TXN_QTY { get; set; }

        public string ORIGEN_GEOGRAFICO { get; set; }

        public string CENTRO_RESPONSABILIDAD { get; set; }

        public string CENTRO_OPERATIVO { get; set; }

        /// <summary>
        /// GetLineaPOId names these two columns without the underscore; Dapper fills the two above through them.
        /// </summary>
        public string CENTRORESPONSABILIDAD { set { CENTRO_RESPONSABILIDAD = value; } }

        /// <summary>
        /// Write-only like CENTRORESPONSABILIDAD; whichever of CENTROOPERATIVO and CENTRO_OPERATIVO
        /// is assigned last decides the stored value, and reading goes only through
        /// CENTRO_OPERATIVO.
        /// </summary>
        public string CENTROOPERATIVO { set { CENTRO_OPERATIVO = value; } }

        public string PRESIDENCIA { get; set; }

        public string ESTADO { get; set; }

        public string PRODUCTO { get; set; }

        public string NIT { get; set; }

        public string PROVEEDOR { get; set; }

        public string STATUS_W { get; set; }

        public double VAL_UNITARIO { get; set; }

        /// <summary>
        /// VAL_TOTAL holds whatever is assigned; the class does not compute it from VAL_UNITARIO
        /// and DEMAND_QTY, so callers that set both must keep them consistent.
        /// </summary>
        public double VAL_TOTAL { get; set; }
    }
}

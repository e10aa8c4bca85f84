/*
 * Holds the note record of a fixed asset as plain settable properties with no logic or parsing.
 * Almost every field is a string, including counts, prices, periods and most date fields, so
 * values keep whatever text format they were given and callers must parse them; only
 * LAST_CHANGE_DATETIME, FINANCE_START_DATETIME and FINANCE_END_DATETIME are typed, as DateTime?
 * that stays null when unset.
 */
using System;

namespace JalnoVo.Shared
{
    public class NotaActivoFijo
    {
        public string ASSET_CODE { get; set; }
        public string ASSET_NOTE_CODE { get; set; }
        /// <summary>
        /// UPDATE_COUNT is a string here, while PO, LineaPO and Contrato hold it as an int.
        /// </summary>
        public string UPDATE_COUNT { get; set; }
        public string LAST_CHANGE_USER_ID { get; set; }
        public DateTime? LAST_CHANGE_DATETIME { get; set; }
        public string STATUS { get; set; }
        public string S_HEAD { get; set; }
        public string LOOKUP { get; set; }
        /// <summary>
        /// The ten description fields are DESCR and DESCR_2 to DESCR_10; DESCR_5 onward sit further
        /// down, after the finance fields.
        /// </summary>
        public string DESCR { get; set; }
        public string DESCR_2 { get; set; }
        public string DESCR_3 { get; set; }
        public string DESCR_4 { get; set; }
        public string SERIAL_NUM { get; set; }
        public string PURCH_DATETIME { get; set; }
        /// <summary>
        /// PURCH_PRICE is text with its currency code in PURCH_PRICE_CURR_CODE; the insurance,
        /// disposal and finance amounts below follow the same value-plus-currency pattern, each
        /// pair as separate strings.
        /// </summary>
        public string PURCH_PRICE { get; set; }
        public string PURCH_PRICE_CURR_CODE { get; set; }
        public string COMM_DATETIME { get; set; }
        public string INSURE_VAL { get; set; }
        public string INSURE_DUE_PERD { get; set; }
        public string INSURE_DESCR { get; set; }
        public string INSURE_VAL_CURR_CODE { get; set; }
        public string INSURE_PREMIUM { get; set; }
        public string INSURE_PREMIUM_CURR { get; set; }
        public string INSURE_FREQ { get; set; }
        public string INSURE_SUPP { get; set; }
        public string MAINT_FREQ { get; set; }
        public string MAINT_DESCR { get; set; }
        public string MAINT_SUPP { get; set; }
        public string LOCN_EMP { get; set; }
        public string LOCN_ADDR { get; set; }
        public string DECOMM_DATETIME { get; set; }
        public string DISPOSAL_DATETIME { get; set; }
        public string DISPOSAL_PRICE { get; set; }
        public string DISPOSAL_REF { get; set; }
        public string DISPOSAL_PRICE_CURR { get; set; }
        public string DISPOSAL_CUST { get; set; }
        public string FINANCE_VAL { get; set; }
        public string FINANCE_VAL_CURR { get; set; }
        public string FINANCE_SUPP { get; set; }
        public string FINANCE_AGREE_NUM { get; set; }
        /// <summary>
        /// These two are nullable, so a missing finance start or end stays null instead of reading
        /// as DateTime.MinValue; nothing checks that the start precedes the end.
        /// </summary>
        public DateTime? FINANCE_START_DATETIME { get; set; }
        public DateTime? FINANCE_END_DATETIME { get; set; }
        public string DESCR_5 { get; set; }
        public string DESCR_6 { get; set; }
        public string DESCR_7 { get; set; }
        public string DESCR_8 { get; set; }
        public string DESCR_9 { get; set; }
        public string DESCR_10 { get; set; }
        /// <summary>
        /// Ten user date fields, then ten user period fields, all strings with no format enforced.
        /// </summary>
        public string USER_1_DATETIME { get; set; }
        public string USER_2_DATETIME { get; set; }
        public string USER_3_DATETIME { get; set; }
        public string USER_4_DATETIME { get; set; }
        public string USER_5_DATETIME { get; set; }
        public string USER_6_DATETIME { get; set; }
        public string USER_7_DATETIME { get; set; }
        public string USER_8_DATETIME { get; set; }
        public string USER_9_DATETIME { get; set; }
        public string USER_10_DATETIME { get; set; }
        public string USER_PERD_1 { get; set; }
        public string USER_PERD_2 { get; set; }
        public string USER_PERD_3 { get; set; }
        public string USER_PERD_4 { get; set; }
        public string USER_PERD_5 { get; set; }
        public string USER_PERD_6 { get; set; }
        public string USER_PERD_7 { get; set; }
        public string USER_PERD_8 { get; set; }
        public string USER_PERD_9 { get; set; }
        public string USER_PERD_10 { get; set; }
        /// <summary>
        /// Ten USER_VAL_n amounts, each followed by its USER_VAL_n_CURR string; the class does not
        /// keep a value and its currency in step.
        /// </summary>
        public string USER_VAL_1 { get; set; }
        public string USER_VAL_1_CURR { get; set; }
        public string USER_VAL_2 { get; set; }
        public string USER_VAL_2_CURR { get; set; }
        public string USER_VAL_3 { get; set; }
        public string USER_VAL_3_CURR { get; set; }
        public string USER_VAL_4 { get; set; }
        public string USER_VAL_4_CURR { get; set; }
        public string USER_VAL_5 { get; set; }
        public string USER_VAL_5_CURR { get; set; }
        public string USER_VAL_6 { get; set; }
        public string USER_VAL_6_CURR { get; set; }
        public string USER_VAL_7 { get; set; }
        public string USER_VAL_7_CURR { get; set; }
        public string USER_VAL_8 { get; set; }
        public string USER_VAL_8_CURR { get; set; }
        public string USER_VAL_9 { get; set; }
        public string USER_VAL_9_CURR { get; set; }
        public string USER_VAL_10 { get; set; }
        public string USER_VAL_10_CURR { get; set; }
        public string RESPONSABLE { get; set; }
        /// <summary>
        /// BASE_GROSS is a string here but a decimal in ActivoFijo, so copying between the two
        /// classes needs a parse that can fail on non-numeric text.
        /// </summary>
        public string BASE_GROSS { get; set; }
    }
}

/*
 * Holds one fixed-asset record as plain settable properties with no logic, so any value assigned
 * is kept as given. CANTIDAD is int? and stays null when unset, while BASE_GROSS and VALOR are
 * decimal and read as 0 when unset.
 */
namespace JalnoVo.Shared
{
    public class ActivoFijo
    {
        public string ASSET_CODE { get; set; }
        public string STATUS { get; set; }
        public string ASSET_STATUS { get; set; }
        public string S_HEAD { get; set; }
        public string LOOKUP { get; set; }
        public string DESCRAF { get; set; }
        public string START_PERD { get; set; }
        public string END_PERD { get; set; }
        public string LAST_PERD { get; set; }
        public string DISPOSAL_PERD { get; set; }
        public decimal BASE_GROSS { get; set; }
        /// <summary>
        /// Each descriptive field here has a code field further down (CODTIPO, CODGRUPO,
        /// CODSUBGRUPO, CODORIGEN, CODESTADO), and nothing in the class keeps a pair in step.
        /// </summary>
        public string TIPO_ACTIVO { get; set; }
        public string GRUPO_ACTIVO { get; set; }
        public string SUBGRUPO_ACTIVO { get; set; }
        public string ORIGEN_GEOGRAFICO { get; set; }
        public string ESTADO { get; set; }
        public string RESPONSABLE { get; set; }
        public string NAME { get; set; }
        public int? CANTIDAD { get; set; }
        public decimal VALOR { get; set; }
        public string CEDULA { get; set; }
        public string CODORIGEN { get; set; }
        public string CODTIPO { get; set; }
        public string CODGRUPO { get; set; }
        public string CODSUBGRUPO { get; set; }
        public string CODESTADO { get; set; }
    }
}

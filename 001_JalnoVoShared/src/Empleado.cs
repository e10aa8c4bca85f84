/*
 * Holds one employee record as plain string properties. ANL_CAT_ID, ANL_CODE and NAME repeat the
 * three fields of EstadoActivoFijo, and CODNAME is a separate field, not built here from code and
 * name.
 */
namespace JalnoVo.Shared
{
    public class Empleado
    {
        public string ANL_CAT_ID { get; set; }
        public string ANL_CODE { get; set; }
        public string NAME { get; set; }
        public string EMP_CODE { get; set; }
        public string CODNAME { get; set; }
        public string TITLE { get; set; }
        public string ROL { get; set; }
        public string DIRECCION { get; set; }
        public string CIUDAD { get; set; }
        public string MOBILE_PHONE { get; set; }
        public string EMAIL { get; set; }
        public string PAIS { get; set; }
    }
}

/*
 * Three string fields, the same names Empleado begins with.
 */
namespace JalnoVo.Shared
{
    public class EstadoActivoFijo
    {
        public string ANL_CAT_ID { get; set; }
        public string ANL_CODE { get; set; }
        public string NAME { get; set; }
    }
}

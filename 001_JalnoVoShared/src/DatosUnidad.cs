/*
 * Holds a business unit's identity and contact data, all as strings; BuId is text here but an int
 * in Unidad.
 */
namespace JalnoVo.Shared
{
    public class DatosUnidad
    {
        public string BuId { get; set; }
        public string BuCode { get; set; }
        public string BuName { get; set; }
        public string BuNit { get; set; }
        public string BuTel { get; set; }
        public string BuDir { get; set; }
        public string BuCiudad { get; set; }
        public string BuPais { get; set; }
    }
}

/*
 * Holds one supplier as plain string properties, dates and states included, so
 * VencimientoProveedor is text, not a DateTime. The property EstadoProveedor shares its name with
 * the EstadoProveedor class, so inside this class that name means the property, and
 * EstadoProveedor2 is a separate field.
 */
namespace JalnoVo.Shared
{
    public class Proveedor
    {
        public string IdNitCc { get; set; }
        public string NombreProveedor { get; set; }
        public string NombreProveedorConcat { get; set; }
        public string TipoProveedor { get; set; }
        public string TelefonoProveedor { get; set; }
        public string Direccion1Proveedor { get; set; }
        public string Direccion2Proveedor { get; set; }
        public string Direccion3Proveedor { get; set; }
        public string CiudadProveedor { get; set; }
        public string ProvinciaProveedor { get; set; }
        public string PaisProveedor { get; set; }
        public string EstadoProveedor { get; set; }
        public string VencimientoProveedor { get; set; }
        public string EstadoProveedor2 { get; set; }
    }
}

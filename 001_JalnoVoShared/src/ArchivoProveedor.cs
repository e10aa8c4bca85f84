/*
 * Describes one supplier file with plain properties; SuppliersFile carries the same seven fields
 * plus a MongoDB document Id.
 */
namespace JalnoVo.Shared
{
    public class ArchivoProveedor
    {
        public string NombreArchivo { get; set; }
        public string RutaArchivo { get; set; }
        public string RutaUrlArchivo { get; set; }
        public string IdProveedor { get; set; }
        public int IdCategoria { get; set; }
        public int IdEstado { get; set; }
        public string Unidad { get; set; }
    }
}

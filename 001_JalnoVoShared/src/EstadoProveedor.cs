/*
 * Supplier status with an int id, a name and a separate string code.
 */
namespace JalnoVo.Shared
{
    public class EstadoProveedor
    {
        public int IdEstadoProveedor { get; set; }
        public string NombreEstadoProveedor { get; set; }
        public string CodigoEstadoProveedorSS { get; set; }
    }
}

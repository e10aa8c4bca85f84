/*
 * Reports one table's bulk copy as counts and text; CantidadMigrada is stored as assigned, not
 * derived from the other two counts.
 */
namespace JalnoVo.Shared
{
    public class BulkCopyResult
    {
        public string Valida { get; set; }
        public int CantidadOrigen { get; set; }
        public int CantidadDestino { get; set; }
        public int CantidadMigrada { get; set; }
        public string Tabla { get; set; }
        public string Mensaje { get; set; }
    }
}

/*
 * One migration outcome: ACCION, source and target table names, an int count and a message.
 */
namespace JalnoVo.Shared.Migracion
{
    public class MigrarResultado
    {
        public string ACCION { get; set; }
        public string TablaOrigen { get; set; }
        public string TablaDestino { get; set; }
        public int Cantidad { get; set; }
        public string Mensaje { get; set; }
    }

}

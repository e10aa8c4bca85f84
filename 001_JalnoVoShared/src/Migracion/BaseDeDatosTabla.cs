/*
 * A table name with an int orden and a categoria string.
 */
namespace JalnoVo.Shared.Migracion
{
    public class BaseDeDatosTabla
    {
        public string name { get; set; }
        public int orden { get; set; }
        public string categoria { get; set; }
    }
}

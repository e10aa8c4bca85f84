/*
 * Describes one detail field linked by IdPlano, all as strings including the start and end
 * positions and the length, so callers must parse them; nothing checks that LongCampoDetails
 * agrees with the positions.
 */
namespace JalnoVo.Shared
{
    public class Parametros
    {
        public string IdDetails { get; set; }
        public string IdPlano { get; set; }
        public string NombreCampoDetails { get; set; }
        public string TipoCampoDetails { get; set; }
        public string TablaValorCampoDetails { get; set; }
        public string ValorCampoDetails { get; set; }
        public string PosIniCampoDetails { get; set; }
        public string PosFinalCampoDetails { get; set; }
        public string LongCampoDetails { get; set; }
        public string JustifCampoDetails { get; set; }
        public string RellenoCampoDetails { get; set; }
    }
}

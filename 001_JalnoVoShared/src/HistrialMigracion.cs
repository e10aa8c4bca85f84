/*
 * Plain data holder with no behavior: an Id marked with the Required annotation, an optional date,
 * several string fields and an integer.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace JalnoVo.Shared
{
    public class HistrialMigracion
    {
        /// <summary>
        /// Id is a non-nullable int, so Required always passes validation, even when it keeps its
        /// default of 0.
        /// </summary>
        [Required]
        public int Id { get; set; }
        public DateTime? Fecha { get; set; }
        public string Valida { get; set; }
        public string Tabla { get; set; }
        public string CantidadOrigen { get; set; }
        public string CantidadDestino { get; set; }
        public string CantidadMigrada { get; set; }
        public string Tiempo { get; set; }
        public string Mensaje { get; set; }
        public int UltimoDiario { get; set; }

    }
}

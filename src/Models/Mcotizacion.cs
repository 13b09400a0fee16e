/*
 * Holds one cotizacion row from VMListadoCotizacion: the id as text, a formatted date and estadoc
 * as a boolean.
 */
namespace ValraTra.Models
{
    public class Mcotizacion
    {
        public string idc { get; set; }
        public string fechac { get; set; }
        public string nombrec { get; set; }
        public string ubicacionc { get; set; }
        public string detallec { get; set; }
        public bool estadoc { get; set; }
    }
}

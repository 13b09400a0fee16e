/*
 * Holds one inventory list entry: code, description, stock, unit label and sale price, as
 * VMInventario builds it.
 */
using ValraTra.ViewModels;

namespace ValraTra.Models
{
    public class MInventario
    {
        public string codigoi { get; set; }
        public string descripcioni { get; set; }
        public double stocki { get; set; }
        public string unidadi { get; set; }
        public double pvpi { get; set; }
    }
}

/*
 * Holds one trabajos row from VMListadoHST: the id as text, a formatted date and estadoh as a
 * boolean.
 */
namespace ValraTra.Models
{
    public class Mhojas
    {
        public string idh { get; set; }
        public string fechah { get; set; }
        public string nombreh { get; set; }
        public string ubicacionh { get; set; }
        public string descripcionh { get; set; }
        public bool estadoh { get; set; }
    }
}

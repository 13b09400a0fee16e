/*
 * Holds one row of VMListadoDE's query; fechade is date text already formatted by the SQL, and
 * totalde is a double.
 */
namespace ValraTra.Models
{
    public class MDocumentosE
    {
        public string idde { get; set; }
        public string fechade { get; set; }
        public double totalde { get; set; }
        public string clientede { get; set; }
        public string correode { get; set; }
        public string claveaccesode { get; set; }
        
    }
}

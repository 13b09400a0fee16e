/*
 * Holds one customer row (id, name, email) filled by VMClientes.
 */
namespace ValraTra.Models
{
    public class MClientes
    {
        public string idc { get; set; }
        public string nombrec { get; set; }
        public string correoc { get; set; }
    }
}

/*
 * Holds one apuntesclientes row from VMListadoAclientes; both dates are preformatted text, and
 * fechamac is empty when unset.
 */
namespace ValraTra.Models
{
    public class MaClientes
    {
        public string idac { get; set; }
        public string nombreac { get; set; }
        public string fechacac { get; set; }
        public string fechamac { get; set; }
        public string detalleac { get; set; }
    }
}

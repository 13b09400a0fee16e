namespace ValraTra.ViewModels
{
    /// <summary>
    /// The customer notes whose name holds Funciones.nombrebuscarac.
    /// </summary>
    public class VMBusquedaAclientes : VMListadoAclientes
    {
        public VMBusquedaAclientes() : base("SELECT id,nombre,detalle,fechacreacion,fechamodificacion FROM apuntesclientes WHERE nombre LIKE @buscar ORDER BY nombre asc", "%" + Funciones.nombrebuscarac + "%") { }
    }
}

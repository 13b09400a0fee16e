namespace ValraTra.ViewModels
{
    /// <summary>
    /// The listed articles whose description or code holds Funciones.nombrecodbuscar.
    /// </summary>
    public class VMBusquedaInventario : VMInventario
    {
        public VMBusquedaInventario() : base("SELECT codart,descripcion,precio,existencia,stock,unidad,codigounidad,descripcionunidad,pvpunidad,inventario FROM invarticulos WHERE (inventario='2' or inventario='1') and (descripcion LIKE @buscar or codart LIKE @buscar or codigounidad LIKE @buscar) ORDER BY descripcion asc", "%" + Funciones.nombrecodbuscar + "%") { }
    }
}

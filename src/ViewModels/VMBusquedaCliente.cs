namespace ValraTra.ViewModels
{
    /// <summary>
    /// The customers whose name holds Funciones.nombrebuscarc.
    /// </summary>
    public class VMBusquedaCliente : VMClientes
    {
        public VMBusquedaCliente() : base("SELECT facicli,fanombre,facorreo FROM faclientes WHERE fanombre LIKE @buscar ORDER BY facicli asc", "%" + Funciones.nombrebuscarc + "%") { }
    }
}

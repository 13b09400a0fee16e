namespace ValraTra.Models
{
    /// <summary>
    /// Pending sale line (invoice or table order): code, description, quantity, price and total.
    /// </summary>
    public class MDetalle
    {
        public string codigod { get; set; }
        public string descripciond { get; set; }
        public double cantidadd { get; set; }
        public double valord { get; set; }
        public double totald { get; set; }
    }
}

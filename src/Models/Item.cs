/*
 * Plain record of id, text and description, kept by MockDataStore.
 */
namespace ValraTra.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}

/*
 * In-memory IDataStore<Item> over a List, seeded with six items that get fresh GUID ids for each
 * new instance. Every method finishes synchronously behind an already completed Task, and each
 * bool-returning method reports true whatever happened.
 */
using ValraTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValraTra.Services
{
    public class MockDataStore : IDataStore<Item>
    {
        /// <summary>
        /// The only state. GetItemsAsync hands out this list itself, so callers see later adds,
        /// updates and deletes.
        /// </summary>
        readonly List<Item> items;

        public MockDataStore()
        {
            items = new List<Item>()
            {
                new Item { Id = Guid.NewGuid().ToString(), Text = "First item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Second item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Third item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Fourth item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Fifth item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Sixth item", Description="This is an item description." }
            };
        }

        public async Task<bool> AddItemAsync(Item item)
        {
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(Item item)
        {
            // Update removes the first item with the same Id and appends the new one, so the item
            // moves to the end. With no match, Remove gets null, removes nothing, and the call
            // acts as an add.
            var oldItem = items.Where((Item arg) => arg.Id == item.Id).FirstOrDefault();
            items.Remove(oldItem);
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            // An unknown id gives null here, which removes nothing, and true is still returned.
            var oldItem = items.Where((Item arg) => arg.Id == id).FirstOrDefault();
            items.Remove(oldItem);

            return await Task.FromResult(true);
        }

        public async Task<Item> GetItemAsync(string id)
        {
            // Returns null when no item has that id.
            return await Task.FromResult(items.FirstOrDefault(s => s.Id == id));
        }

        public async Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            // forceRefresh is ignored; the same list is returned on every call.
            return await Task.FromResult(items);
        }
    }
}

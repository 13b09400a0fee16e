/*
 * Drives the items pages through the Movil harness, which takes text commands such as tap, type
 * and select, returns what the screen then shows, and exposes the current page as Pagina. Each
 * test reaches ItemsPage from the menu by way of LoginPage, then checks the listing, adding,
 * detail and store behaviour. The store is read back through DependencyService, so the page and
 * the test see the same IDataStore registration. Two further tests call Funciones and
 * MockDataStore directly, outside any page.
 */
using System.Linq;
using MySqlConnector;
using ValraTra.Models;
using ValraTra.Services;
using ValraTra.ViewModels;
using ValraTra.Views;
using Xamarin.Forms;
using Xunit;

namespace ValraTra.Tests
{
    public class ItemsTests
    {
        /// <summary>
        /// Starts on the menu page and taps through LoginPage, so each caller begins on ItemsPage.
        /// </summary>
        static Movil EnItems()
        {
            var movil = Movil.EnMenu();
            movil.Ejecutar("tap btitems", "tap btlogin");
            return movil;
        }

        [Fact]
        public void El_boton_de_LoginPage_abre_ItemsPage()
        {
            var movil = Movil.EnMenu();
            movil.Ejecutar("tap btitems");
            Assert.IsType<LoginPage>(movil.Pagina);
            movil.Ejecutar("tap btlogin");
            Assert.IsType<ItemsPage>(movil.Pagina);
        }

        [Fact]
        public void ItemsPage_lista_los_seis_del_almacen()
        {
            var salida = EnItems().Ejecutar("show");
            // The mock store is seeded with six items, and the sixth is shown last.
            Assert.Contains("lista: lista de 6", salida);
            Assert.Contains("6. Sixth item | This is an item description.", salida);
        }

        [Fact]
        public void Nuevo_item_se_guarda_en_el_almacen_y_se_lista()
        {
            var movil = EnItems();
            movil.Ejecutar("tap agregar", "type texto Nuevo", "type descripcion Algo nuevo", "tap guardar");
            Assert.IsType<ItemsPage>(movil.Pagina);
            // Saving pops back to ItemsPage, and the new item is numbered 7 after the six seeded
            // ones.
            Assert.Contains("7. Nuevo | Algo nuevo", movil.Ejecutar("show"));
            // Result blocks on the task, so the read from the registered store finishes before the
            // assertion.
            var items = DependencyService.Get<IDataStore<Item>>().GetItemsAsync().Result;
            Assert.Contains(items, i => i.Text == "Nuevo" && i.Description == "Algo nuevo");
        }

        [Fact]
        public void Elegir_un_item_abre_su_detalle()
        {
            var movil = EnItems();
            // Selection is 1-based, so index 2 opens the second seeded item.
            var salida = movil.Ejecutar("select lista 2");
            Assert.IsType<ItemDetailPage>(movil.Pagina);
            Assert.Contains("texto: Second item", salida);
            Assert.Contains("descripcion: This is an item description.", salida);
        }

        [Fact]
        public void SQLConnection_abre_y_settings2_cierra()
        {
            // Only sets up the harness, so Funciones holds its settings before its members are
            // used.
            Movil.EnMenu();
            using (var conexion = Funciones.SQLConnection())
                Assert.Equal(System.Data.ConnectionState.Open, conexion.State);
            // After settings2 the shared connection must be closed and built from the current
            // connection string.
            Funciones.settings2();
            Assert.Equal(System.Data.ConnectionState.Closed, Funciones.conexion.State);
            Assert.Equal(Funciones.connectionString, Funciones.conexion.ConnectionString);
        }

        [Fact]
        public void MockDataStore_reglas_de_sus_comentarios()
        {
            var almacen = new MockDataStore();
            // The list is taken before the changes and is then counted again, so these counts show
            // that the store returns its live collection and not a snapshot.
            var lista = almacen.GetItemsAsync().Result;
            // Updating an unknown Id still reports true and appends the item, so the count goes
            // from 6 to 7.
            Assert.True(almacen.UpdateItemAsync(new Item { Id = "x", Text = "desconocido" }).Result);
            Assert.Equal(7, lista.Count());
            Assert.Equal("desconocido", lista.Last().Text);
            // Deleting an unknown Id also reports true and leaves the count at 7.
            Assert.True(almacen.DeleteItemAsync("nadie").Result);
            Assert.Equal(7, lista.Count());
        }
    }
}

/*
 * Lists, searches, creates and disables rows of the MySQL menu table, and edits the mcantidades
 * rows that link each menu code to inventory articles with a quantity, across the tabs of a
 * TabbedPage. Selecting a row in lvdetalle stores its code and description in shared fields and
 * shows its components in lvinv. editarcon fills the detail tab from the database and reloads both
 * the component list and the article list. Each database method opens its own connection from
 * Funciones.connectionString and writes its SQL into the query field. The add, delete and quantity
 * handlers read the selection fields set by the ItemSelected handlers, use codigo.Text as the menu
 * code, and refresh through editarcon when done.
 */
using Android.Widget;
using ZXing;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MySqlConnector;
using Android.App;
using Xamarin.Forms.Internals;
using System.Text.RegularExpressions;
using Xamarin.Forms.Shapes;
using System.Linq;
using System.Globalization;
using System.Transactions;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Consolidacion : TabbedPage
    {
        /// <summary>
        /// Holds the SQL of the latest operation; every database method overwrites it before
        /// building its command, so no value is meant to carry over between calls.
        /// </summary>
        private string query;
        /// <summary>
        /// Number of '.' characters left in pvp after the latest validarPvp call, which resets and
        /// recomputes it each time.
        /// </summary>
        private int decimalSeparatorCount;
        /// <summary>
        /// Code of the menu row picked in lvdetalle, or of the row just created by guardar; empty
        /// means no selection, and btinhabilitar and editarcon then return at once.
        /// </summary>
        private string codigoGestion = "";
        /// <summary>
        /// Article code of the component picked in lvinvcon; eliminari and editarcantidad use it as
        /// codigoinv and do nothing while it is empty.
        /// </summary>
        private string codigoGestionInvCon = "";
        private string descripcionGestionInvCon = "";
        /// <summary>
        /// Article code picked in the full inventory list lvdetalleinv, the candidate that
        /// adicionari links to the current menu code.
        /// </summary>
        private string codigoGestionInv = "";
        private string descripcionGestionInv = "";
        /// <summary>
        /// Description paired with codigoGestion; it appears in confirmation texts and is copied
        /// into every component row built by cargarI and cargarInvCon.
        /// </summary>
        private string descripcionGestion = "";
        public Consolidacion()
        {
            InitializeComponent();
            // Makes en-US the default culture for threads, so numbers are formatted with '.' as
            // the decimal separator, the only separator validarPvp keeps.
            CultureInfo customCulture = new CultureInfo("en-US");
            CultureInfo.DefaultThreadCurrentCulture = customCulture;
            CultureInfo.DefaultThreadCurrentUICulture = customCulture;
            // The enabled menu rows load before the selection handlers are attached, and this call
            // also sets the search icon that btbuscar reads as its normal mode.
            cargarTodo();
            lvdetalle.ItemSelected += OnItemSelected;
            lvinvcon.ItemSelected += OnItemSelectedinvcon;
            lvdetalleinv.ItemSelected += OnItemSelectedinv;
        }
        /// <summary>
        /// Stores the inventory article chosen as the one to add, and clears the highlight in
        /// lvinvcon so only one of the two lists on the detail tab shows a selection.
        /// </summary>
        void OnItemSelectedinv(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null && e.SelectedItem is DataItemInv SelectedItem)
            {
                codigoGestionInv = SelectedItem.ColumnaInv1;
                descripcionGestionInv = SelectedItem.ColumnaInv2;
                lvinvcon.SelectedItem = null;
            }
        }
        /// <summary>
        /// Stores the chosen component: by the mapping in cargarInvCon, ColumnaI3 holds the
        /// codigoinv and ColumnaI2 the article description. It also clears the highlight in
        /// lvdetalleinv.
        /// </summary>
        void OnItemSelectedinvcon(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null && e.SelectedItem is DataItemI SelectedItem)
            {
                codigoGestionInvCon = SelectedItem.ColumnaI3;
                descripcionGestionInvCon = SelectedItem.ColumnaI2;
                lvdetalleinv.SelectedItem = null;
            }
        }
        /// <summary>
        /// Stores the chosen menu row and loads its components into lvinv. The two assignments must
        /// come before cargarI, because that method reads these fields.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null && e.SelectedItem is DataItem SelectedItem)
            {
                codigoGestion = SelectedItem.Columna1;
                descripcionGestion = SelectedItem.Columna2;
                cargarI();
            }
        }
        /// <summary>
        /// One menu row in SELECT order: codigo, descripcion, pvp, botonapp, nboton, iva0.
        /// cargarTodo and cargarBusquedad fill it.
        /// </summary>
        public class DataItem
        {
            public string Columna1 { get; set; }
            public string Columna2 { get; set; }
            public double Columna3 { get; set; }
            public string Columna4 { get; set; }
            public string Columna5 { get; set; }
            public string Columna6 { get; set; }
        }
        /// <summary>
        /// Editable component row for lvinvcon: ColumnaI1 menu description, ColumnaI2 article
        /// description, ColumnaI3 codigoinv, ColumnaI4 cantidad.
        /// </summary>
        public class DataItemI
        {
            public string ColumnaI1 { get; set; }
            public string ColumnaI2 { get; set; }
            public string ColumnaI3 { get; set; }
            public double ColumnaI4 { get; set; }
        }
        /// <summary>
        /// Read-only component row for lvinv with the menu description, article description and
        /// quantity, but no article code.
        /// </summary>
        public class DataItemcon
        {
            public string ColumnaIcon1 { get; set; }
            public string ColumnaIcon2 { get; set; }
            public double ColumnaIcon3 { get; set; }
        }
        /// <summary>
        /// Inventory article code and description, listed in lvdetalleinv as candidates to add.
        /// </summary>
        public class DataItemInv
        {
            public string ColumnaInv1 { get; set; }
            public string ColumnaInv2 { get; set; }
        }
        /// <summary>
        /// Loads the components of codigoGestion into lvinv. The query is a UNION of two joins: a
        /// codigoinv that matches invarticulos.codart yields descripcion, and one that matches
        /// codigounidad yields descripcionunidad. UNION merges identical description and quantity
        /// pairs into one row. With no matches, lvinv gets an empty list.
        /// </summary>
        public void cargarI()
        {
            try
            {
                var listaConsolidacion = new List<DataItemcon>();
                using (MySqlConnection connection2 = new MySqlConnection(Funciones.connectionString))
                {
                    connection2.Open();
                    query = "SELECT descripcion, cantidad FROM mcantidades, invarticulos WHERE codigoinv=codart and codigomenu=@codigo UNION SELECT descripcionunidad, cantidad FROM mcantidades, invarticulos WHERE codigoinv=codigounidad and codigomenu=@codigo";
                    using (MySqlCommand cmd2 = new MySqlCommand(query, connection2))
                    {
                        cmd2.Parameters.AddWithValue("@codigo", codigoGestion);
                        using (MySqlDataReader resultado = cmd2.ExecuteReader())
                        {
                            while (resultado.Read())
                            {
                                // ColumnaIcon1 comes from descripcionGestion and not from the row,
                                // so every line repeats the selected menu description.
                                DataItemcon itemcon = new DataItemcon
                                {
                                    ColumnaIcon1 = descripcionGestion,
                                    ColumnaIcon2 = resultado.GetString(0),
                                    ColumnaIcon3 = resultado.GetDouble(1)
                                };
                                listaConsolidacion.Add(itemcon);
                            }
                        }
                    }
                    lvinv.ItemsSource = listaConsolidacion;
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// The button image works as a mode flag. After a search, cargarBusquedad sets the refresh
        /// image, and the next press reloads every enabled row through cargarTodo, which restores
        /// the search image. Otherwise the user is asked for a search term. The test compares the
        /// UriImageSource's ToString text, the prefix "Uri: " followed by the address.
        /// </summary>
        private async void btbuscar(object sender, EventArgs e)
        {
            try
            {
                if (btnbuscar.ImageSource.ToString() == "Uri: https://static.example/img/refrescar.png")
                {
                    cargarTodo();
                    // The list has just been replaced, so the stored menu selection is cleared.
                    codigoGestion = "";
                    return;
                }
                string entrada = await DisplayPromptAsync("Ingrese Nombre/Codigo a Buscar", "", "Aceptar", "Cancelar", null, -1, null, "");
                // IsNullOrEmpty covers both Cancel, which returns null, and an empty entry.
                if (string.IsNullOrEmpty(entrada))
                {
                    return; // Si el usuario cancela la entrada, no se hace nada
                }
                cargarBusquedad(entrada);
                codigoGestion = "";
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Finds menu rows whose code or description contains the text, with no habilitado filter,
        /// so disabled rows appear as well. For example, "PA" becomes the pattern "%PA%" on both
        /// columns. Any % or _ typed by the user acts as a LIKE wildcard. Results are ordered by
        /// botonapp.
        /// </summary>
        public void cargarBusquedad(string codigo)
        {
            try
            {
                // Clears the list first, so an exception part way through leaves it empty instead
                // of showing the old rows.
                lvdetalle.ItemsSource = null;
                var listaConsolidacion = new List<DataItem> { };
                using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                {
                    connection.Open();
                    query = "SELECT codigo,descripcion,pvp,botonapp,nboton,iva0 FROM menu WHERE (codigo LIKE @codigo or descripcion LIKE @codigo2) order by botonapp asc ";
                    using (MySqlCommand cmd = new MySqlCommand(query, connection))
                    {
                        cmd.Parameters.AddWithValue("@codigo", "%" + codigo + "%");
                        cmd.Parameters.AddWithValue("@codigo2", "%" + codigo + "%");
                        using (MySqlDataReader resultado = cmd.ExecuteReader())
                        {
                            while (resultado.Read())
                            {
                                DataItem item = new DataItem
                                {
                                    Columna1 = resultado.GetString(0),
                                    Columna2 = resultado.GetString(1),
                                    Columna3 = resultado.GetDouble(2),
                                    Columna4 = resultado.GetString(3),
                                    Columna5 = resultado.GetString(4),
                                    Columna6 = resultado.GetString(5)
                                };
                                listaConsolidacion.Add(item);
                            }
                        }
                    }
                    lvdetalle.ItemsSource = listaConsolidacion;
                    // The refresh image marks search-result mode for the next btbuscar press; it
                    // is cached for 1000 days.
                    var uriImagenOnline = new UriImageSource
                    {
                        Uri = new Uri("https://static.example/img/refrescar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1000)
                    };
                    btnbuscar.ImageSource = uriImagenOnline;
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Loads only the menu rows with habilitado='SI', ordered by botonapp, into lvdetalle, and
        /// sets the search icon that marks normal mode for btbuscar. Any exception is shown as a
        /// toast and leaves the previous list in place.
        /// </summary>
        public void cargarTodo()
        {
            try
            {
                var listaConsolidacion = new List<DataItem> { };
                using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                {
                    connection.Open();
                    query = "SELECT codigo,descripcion,pvp,botonapp,nboton,iva0 FROM menu WHERE habilitado='SI' ORDER BY botonapp asc ";
                    using (MySqlCommand cmd = new MySqlCommand(query, connection))
                    {
                        using (MySqlDataReader resultado = cmd.ExecuteReader())
                        {
                            while (resultado.Read())
                            {
                                DataItem item = new DataItem
                                {
                                    Columna1 = resultado.GetString(0),
                                    Columna2 = resultado.GetString(1),
                                    Columna3 = resultado.GetDouble(2),
                                    Columna4 = resultado.GetString(3),
                                    Columna5 = resultado.GetString(4),
                                    Columna6 = resultado.GetString(5)
                                };
                                listaConsolidacion.Add(item);
                            }
                        }
                    }
                    lvdetalle.ItemsSource = listaConsolidacion;
                    var uriImagenOnline = new UriImageSource
                    {
                        Uri = new Uri("https://static.example/img/buscar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1)
                    };
                    btnbuscar.ImageSource = uriImagenOnline;
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Puts the detail tab into create mode: it clears the form and all three selection codes,
        /// makes codigo editable, disables the component buttons until a save succeeds, enables
        /// guardar, empties both component lists and switches to detalleC.
        /// </summary>
        public void btcrear(object sender, EventArgs e)
        {
            codigo.Text = "";
            codigoGestion = "";
            codigoGestionInv = "";
            codigoGestionInvCon = "";
            descripcion.Text = "";
            nboton.Text = "";
            var agregarListView = new List<string> { };
            // Builds the 48 slot names "b1" through "b48" offered in botonapp; editarcon builds
            // the same list.
            for (int i = 1; i <= 48; i++)
            {
                string valor = "b" + i.ToString();
                agregarListView.Add(valor);
            }
            botonapp.ItemsSource = agregarListView;
            codigo.IsReadOnly = false;
            var options = new List<string>
            {
                "SI", "NO"
            };
            iva0.ItemsSource = options;
            // iva0 defaults to "NO", so guardar never reads an empty iva0 even though it does not
            // check it.
            iva0.SelectedItem = "NO";
            pvp.Text = "";
            CurrentPage = detalleC;
            codigo.Focus();
            lvinvcon.ItemsSource = null;
            bteditarc.IsEnabled = false;
            btadicionari.IsEnabled = false;
            bteliminari.IsEnabled = false;
            btguardar.IsEnabled = true;
            lvdetalleinv.ItemsSource = null;
        }
        /// <summary>
        /// Keeps pvp numeric: it removes every character that is not a digit or '.', then keeps
        /// only the first dot. For example, "1,5.2.3" becomes "15.2.3" after the Regex and "15.23"
        /// after RemoveExtraDecimalSeparators.
        /// </summary>
        private void validarPvp(object sender, EventArgs e)
        {
            decimalSeparatorCount = 0;
            pvp.Text = Regex.Replace(pvp.Text, @"[^\d.]", "");
            decimalSeparatorCount = CountDecimalSeparators(pvp.Text);
            if (decimalSeparatorCount > 1)
            {
                pvp.Text = RemoveExtraDecimalSeparators(pvp.Text);
            }
        }
        private string RemoveExtraDecimalSeparators(string text)
        {
            // Splitting "15.2.3" gives ["15","2","3"], which joins back to "15" + "." + "23". With
            // one dot or none there are at most two parts, and the text is returned unchanged.
            string[] parts = text.Split('.');
            if (parts.Length > 2)
            {
                return parts[0] + "." + string.Join("", parts.Skip(1));
            }
            return text;
        }

        private int CountDecimalSeparators(string text)
        {
            return text.Count(c => c == '.');
        }
        /// <summary>
        /// Disables a menu code without deleting it: habilitado becomes 'NO', so the row leaves the
        /// list built by cargarTodo but can still be found by cargarBusquedad. The empty-code guard
        /// runs before any prompt.
        /// </summary>
        private async void btinhabilitar(object sender, EventArgs e)
        {
            try
            {
                if (codigoGestion == "")
                {
                    return;
                }
                bool respuesta = await DisplayAlert("Confirmación", "¿Seguro desea Inhabilitar? Codigo: " + codigoGestion + " Descripcion: " + descripcionGestion, "Sí", "No");
                if (respuesta)
                {
                    using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                    {
                        connection.Open();
                        query = "UPDATE menu SET habilitado = 'NO' WHERE codigo = @codigo";
                        using (MySqlCommand updateCmd = new MySqlCommand(query, connection))
                        {
                            updateCmd.Parameters.AddWithValue("@codigo", codigoGestion);
                            updateCmd.ExecuteNonQuery();
                            cargarTodo();
                            // The component list for lvinv belonged to the disabled row, so it is
                            // cleared.
                            lvinv.ItemsSource = null;
                            MostrarMensajeTemporal("Consolidacion Inhabilitada");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Links the article chosen in lvdetalleinv to the code in the codigo field. It first
        /// searches for an existing mcantidades row with that pair, and if one exists it shows a
        /// toast and stops. Otherwise it asks for confirmation and inserts the link. The first
        /// connection is disposed before the dialog is awaited, so no connection stays open while
        /// the user decides.
        /// </summary>
        private async void adicionari(object sender, EventArgs e)
        {
            if (codigoGestionInv == "") { return; };
            try
            {
                using (MySqlConnection connection1 = new MySqlConnection(Funciones.connectionString))
                {
                    connection1.Open();
                    query = "SELECT id FROM mcantidades WHERE codigoinv=@codigoinv and codigomenu=@codigomenu";
                    using (MySqlCommand cmd1 = new MySqlCommand(query, connection1))
                    {
                        cmd1.Parameters.AddWithValue("@codigoinv", codigoGestionInv);
                        cmd1.Parameters.AddWithValue("@codigomenu", codigo.Text);
                        using (MySqlDataReader result = cmd1.ExecuteReader())
                        {
                            if (result.HasRows)
                            {
                                MostrarMensajeTemporal("Itema ya es parte de consolidacion");
                                return;
                            }
                        }
                    }
                }
                if (codigoGestionInv == "")
                {
                    return;
                }
                bool respuesta = await DisplayAlert("Confirmación", "¿Seguro desea ADICIONAR? Item: -" + descripcionGestionInv + "- a: " + descripcionGestion+"-", "Sí", "No");
                if (respuesta)
                {
                    using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                    {
                        connection.Open();
                        // A new component always starts with quantity 1; editarcantidad changes it
                        // afterwards.
                        query = "INSERT into mcantidades(codigoinv,codigomenu,cantidad)VALUES(@codinv,@codmenu,'1')";
                        using (MySqlCommand updateCmd = new MySqlCommand(query, connection))
                        {
                            updateCmd.Parameters.AddWithValue("@codinv", codigoGestionInv);
                            updateCmd.Parameters.AddWithValue("@codmenu", codigo.Text.ToUpper());
                            updateCmd.ExecuteNonQuery();
                            // editarcon reloads the menu row and both lists for codigoGestion, so
                            // the new component appears in lvinvcon.
                            editarcon(sender, e);
                            MostrarMensajeTemporal("Item Agregado");
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Removes the selected component from the code in the codigo field after confirmation. The
        /// DELETE removes every mcantidades row with that article and menu pair, then editarcon
        /// refreshes the lists.
        /// </summary>
        private async void eliminari(object sender, EventArgs e)
        {
            try
            {
                if (codigoGestionInvCon == "")
                {
                    return;
                }
                bool respuesta = await DisplayAlert("Confirmación", "¿Seguro desea Eliminar? Item: -" + descripcionGestionInvCon + "- de: " + descripcionGestion+"-", "Sí", "No");
                if (respuesta)
                {
                    using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                    {
                        connection.Open();
                        query = "DELETE from mcantidades where codigoinv=@codigoinv and codigomenu=@codigomenu";
                        using (MySqlCommand eliminaritem = new MySqlCommand(query, connection))
                        {
                            eliminaritem.Parameters.AddWithValue("@codigoinv", codigoGestionInvCon);
                            eliminaritem.Parameters.AddWithValue("@codigomenu", codigo.Text);
                            eliminaritem.ExecuteNonQuery();
                            editarcon(sender, e);
                            MostrarMensajeTemporal("Item Eliminado");
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Shared loader for the detail tab, called directly and after each component change. With
        /// no menu selected it returns at once. Otherwise it switches to edit mode: codigo
        /// read-only, component buttons on, guardar off, since guardar only inserts. It then reads
        /// the menu row and fills the fields. If no row matches, the buttons are still toggled but
        /// the fields keep their old values.
        /// </summary>
        private void editarcon(object sender, EventArgs e)
        {
            try
            {
                if (codigoGestion == "")
                {
                    return;
                }
                codigo.IsReadOnly = true;
                bteditarc.IsEnabled = true;
                btadicionari.IsEnabled = true;
                bteliminari.IsEnabled = true;
                btguardar.IsEnabled = false;
                using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                {
                    connection.Open();
                    query = "SELECT codigo,descripcion,pvp,botonapp,nboton,iva0 FROM menu WHERE codigo=@codigo";
                    using (MySqlCommand cmd = new MySqlCommand(query, connection))
                    {
                        cmd.Parameters.AddWithValue("@codigo", codigoGestion);
                        using (MySqlDataReader result = cmd.ExecuteReader())
                        {
                            if (result.HasRows)
                            {
                                if (result.Read())
                                {
                                    codigo.Text = result.GetString(0).ToString();
                                    codigo.IsReadOnly = true;
                                    descripcion.Text = result.GetString(1);
                                    // The price is rounded to two decimals and formatted without
                                    // trailing zeros, so 2.499 shows as "2.5" and 3.10 shows as
                                    // "3.1".
                                    pvp.Text = Math.Round(result.GetDouble(2), 2).ToString();
                                    var agregarListView = new List<string> { };
                                    for (int i = 1; i <= 48; i++)
                                    {
                                        string valor = "b" + i.ToString();
                                        agregarListView.Add(valor);
                                    }
                                    botonapp.ItemsSource = agregarListView;
                                    botonapp.SelectedItem = result.GetString(3);
                                    nboton.Text = result.GetString(4);
                                    var options = new List<string>
                                {
                                    "SI", "NO"
                                };
                                    iva0.ItemsSource = options;
                                    iva0.SelectedItem = result.GetString(5);
                                    // The components load before the full article list, and the
                                    // tab switches only after both lists are filled.
                                    cargarInvCon();
                                    cargarInv();
                                    CurrentPage = detalleC;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Fills lvdetalleinv with the code and description of articles whose inventario is '1' or
        /// '2'. The query returns five columns, but only the first two are read. There is no catch
        /// here, so an exception reaches the caller, editarcon or guardar, whose catch shows it as
        /// a toast.
        /// </summary>
        private void cargarInv()
        {
            var listaInventario = new List<DataItemInv> { };
            using (MySqlConnection connection2 = new MySqlConnection(Funciones.connectionString))
            {
                connection2.Open();
                query = "SELECT codart,descripcion,tipo,precio,existencia FROM invarticulos WHERE inventario='2' or inventario='1'";
                using (MySqlCommand cmd2 = new MySqlCommand(query, connection2))
                {
                    using (MySqlDataReader resultado = cmd2.ExecuteReader())
                    {
                        while (resultado.Read())
                        {
                            DataItemInv itemInv = new DataItemInv
                            {
                                ColumnaInv1 = resultado.GetString(0),
                                ColumnaInv2 = resultado.GetString(1)
                            };
                            listaInventario.Add(itemInv);
                        }
                    }
                }
                lvdetalleinv.ItemsSource = listaInventario;
            }
        }
        /// <summary>
        /// Same UNION as cargarI, plus codigoinv as a third column so each line in lvinvcon can be
        /// targeted by eliminari and editarcantidad. Index 2 fills ColumnaI3 and index 1 fills
        /// ColumnaI4. As in cargarInv, exceptions go to the caller.
        /// </summary>
        private void cargarInvCon()
        {
            var listaConsolidacion = new List<DataItemI>();
            using (MySqlConnection connection2 = new MySqlConnection(Funciones.connectionString))
            {
                connection2.Open();
                query = "SELECT descripcion, cantidad,codigoinv FROM mcantidades, invarticulos WHERE codigoinv=codart and codigomenu=@codigo UNION SELECT descripcionunidad, cantidad,codigoinv FROM mcantidades, invarticulos WHERE codigoinv=codigounidad and codigomenu=@codigo";
                using (MySqlCommand cmd2 = new MySqlCommand(query, connection2))
                {
                    cmd2.Parameters.AddWithValue("@codigo", codigoGestion);
                    using (MySqlDataReader resultado = cmd2.ExecuteReader())
                    {
                        while (resultado.Read())
                        {
                            DataItemI itemcon = new DataItemI
                            {
                                ColumnaI1 = descripcionGestion,
                                ColumnaI2 = resultado.GetString(0),
                                ColumnaI3 = resultado.GetString(2),
                                ColumnaI4 = resultado.GetDouble(1)
                            };
                            listaConsolidacion.Add(itemcon);
                        }
                    }
                }
                lvinvcon.ItemsSource = listaConsolidacion;
            }
        }
        /// <summary>
        /// Changes the quantity of the selected component. Cancel returns null and does nothing.
        /// Only whole numbers above zero are stored: "2.5" and "" fail TryParse and go to the else
        /// branch, while "0" or "-3" show "Error en Cantidad" and keep the selection. After
        /// confirmation it updates every row with that article and menu pair, and editarcon
        /// refreshes the lists.
        /// </summary>
        private async void editarcantidad(object sender, EventArgs e)
        {
            if (codigoGestionInvCon == "") { return; };
            string textoIngresado = await DisplayPromptAsync("Ingrese Nueva Cantidad para ", descripcionGestionInvCon, "Aceptar", "Cancelar", null, -1, null, "");
            if (textoIngresado != null)
            {
                int cantidad;
                if (int.TryParse(textoIngresado, out cantidad))
                {
                    if (cantidad <= 0)
                    {
                        MostrarMensajeTemporal("Error en Cantidad");
                        return;
                    }
                    bool respuesta = await DisplayAlert("Confirmación", "¿Seguro desea EDITAR Cantidad? de: -" + descripcionGestionInvCon + "- a: " + cantidad.ToString() + " para: -" + descripcionGestion+"-", "Sí", "No");
                    if (respuesta)
                    {
                        try
                        {
                            using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                            {
                                connection.Open();
                                query = "UPDATE mcantidades SET cantidad=@cantidad where codigoinv=@codigoinv and codigomenu=@codigomenu";
                                using (MySqlCommand updateCmd = new MySqlCommand(query, connection))
                                {
                                    updateCmd.Parameters.AddWithValue("@codigoinv", codigoGestionInvCon);
                                    updateCmd.Parameters.AddWithValue("@codigomenu", codigo.Text);
                                    updateCmd.Parameters.AddWithValue("@cantidad", cantidad);
                                    updateCmd.ExecuteNonQuery();
                                    editarcon(sender, e);
                                    MostrarMensajeTemporal("Cantidad Actualizada");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MostrarMensajeTemporal(ex.Message.ToString());
                        }
                    }
                }
                else
                {
                    // After invalid input, the selection and its highlight are dropped, so the user
                    // must pick the component again.
                    codigoGestionInvCon = "";
                    lvinvcon.SelectedItem = null;
                    await DisplayAlert("Error", "Ingrese una cantidad numérica válida.", "Aceptar");
                }
            }
        }
        /// <summary>
        /// Creates a new menu row. It first requires every text field and a botonapp slot, then
        /// rejects a slot already held by any enabled row. After confirmation it inserts the row as
        /// enabled, with codigo and descripcion upper-cased.
        /// </summary>
        private async void guardar(object sender, EventArgs e)
        {
            try
            {
                if (codigo.Text == "" || descripcion.Text == "" || nboton.Text == "" || pvp.Text == "" || botonapp.SelectedItem == null)
                {
                    MostrarMensajeTemporal("Ingrese Todos los Campos");
                    return;
                }
                using (MySqlConnection connection1 = new MySqlConnection(Funciones.connectionString))
                {
                    connection1.Open();
                    // Only rows with habilitado='SI' hold a slot, so a slot left by a disabled row
                    // can be given to a new one.
                    query = "SELECT codigo FROM menu WHERE botonapp=@botonapp and habilitado='SI'";
                    using (MySqlCommand cmd1 = new MySqlCommand(query, connection1))
                    {
                        cmd1.Parameters.AddWithValue("@botonapp", botonapp.SelectedItem.ToString());
                        using (MySqlDataReader result = cmd1.ExecuteReader())
                        {
                            if (result.HasRows)
                            {
                                MostrarMensajeTemporal("Boton Ocupado");
                                return;
                            }
                        }
                    }
                }
                bool respuesta = await DisplayAlert("Confirmación", "¿Seguro desea CREAR? Codigo: " + codigo.Text + " Descripcion: " + descripcion.Text, "Sí", "No");
                if (respuesta)
                {
                    using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                    {
                        connection.Open();
                        query = "INSERT INTO menu(codigo,descripcion,pvp,nboton,iva0,habilitado,botonapp) VALUES(@codigo,@descripcion,@pvp,@nboton,@iva,'SI',@botonapp)";
                        using (MySqlCommand cmd = new MySqlCommand(query, connection))
                        {
                            cmd.Parameters.AddWithValue("@codigo", codigo.Text.ToUpper());
                            cmd.Parameters.AddWithValue("@descripcion", descripcion.Text.ToUpper());
                            // pvp is sent as the text itself; validarPvp limits it to digits and
                            // at most one '.'.
                            cmd.Parameters.AddWithValue("@pvp", pvp.Text);
                            cmd.Parameters.AddWithValue("@nboton", nboton.Text);
                            cmd.Parameters.AddWithValue("@iva", iva0.SelectedItem.ToString());
                            cmd.Parameters.AddWithValue("@botonapp", botonapp.SelectedItem.ToString());
                            cmd.ExecuteNonQuery();
                            // cargarTodo reloads the main list and resets btnbuscar to its search
                            // icon.
                            cargarTodo();
                            MostrarMensajeTemporal("Creacion OK");
                            // Making the new code the current selection lets the component buttons
                            // enabled below act on it at once.
                            codigoGestion = codigo.Text;
                            descripcionGestion = descripcion.Text;
                            bteditarc.IsEnabled = true;
                            btadicionari.IsEnabled = true;
                            bteliminari.IsEnabled = true;
                            // Fills the article list so components can be added straight away;
                            // lvinvcon stays empty because the new code has no components yet.
                            cargarInv();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // MySQL reports a unique-key violation with a message starting "Duplicate entry",
                // so a message whose first nine characters are "Duplicate" is shown as "Codigo YA
                // Existe" and focus returns to codigo.
                if (ex.Message.ToString().Substring(0, 9) == "Duplicate")
                {
                    MostrarMensajeTemporal("Codigo YA Existe");
                    codigo.Focus();
                    return;
                }
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        /// <summary>
        /// Back pushes a new Seleccionar page instead of popping this one, and returning true stops
        /// the default back handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PushAsync(new Seleccionar());
            return true;
        }
        /// <summary>
        /// Shows a short Android toast through the application context. Every error and status
        /// message on this page goes through here.
        /// </summary>
        private void MostrarMensajeTemporal(string mensaje)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
    }
}

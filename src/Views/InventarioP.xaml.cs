/*
 * Manages a product inventory screen backed by the MySQL table invarticulos, with a list tab and
 * the detalleS form tab. Loading or searching fills lvdetalle with DataItem rows, and selecting a
 * row stores its code and description in codigoGestion and descripcionGestion, which the edit and
 * disable handlers read. The edit handler copies a row into the form and btcrear clears it.
 * guardar then either updates or inserts, depending on whether the code already exists, and
 * reloads the list. The search button's image acts as the state flag that decides whether a press
 * searches or reloads everything, and errors from any database step appear as short Android
 * toasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InventarioP : TabbedPage
{
    /// <summary>
    /// Holds the SQL text of whichever command ran last; each method overwrites it before building
    /// its command.
    /// </summary>
    string query;
    /// <summary>
    /// Code and description of the row last selected in lvdetalle. An empty code makes bteditainv
    /// and btinhabilitar return without acting, and btbuscar resets the code to empty after each
    /// search or reload.
    /// </summary>
    private string codigoGestion = "";
    private string descripcionGestion = "";
    public InventarioP()
    {
        InitializeComponent();

        // Setting en-US as the default thread culture makes doubles format with a dot, which
        // matches the digits-and-dot filter applied to pvp and stock; for example 12.5 shows as
        // "12.5" rather than "12,5".
        System.Globalization.CultureInfo customCulture = new System.Globalization.CultureInfo("en-US");
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = customCulture;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = customCulture;

        // Loads the full list when the page is built; the handler attached next keeps the selected
        // row's code and description for later actions.
        cargarTodo();

        lvdetalle.ItemSelected += OnItemSelected;

    }
    void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Only DataItem selections are kept; a null selection leaves the previous code and
        // description in place.
        if (e.SelectedItem != null && e.SelectedItem is DataItem selectedItem)
        {
            codigoGestion = selectedItem.Columna1;
            descripcionGestion = selectedItem.Columna2;
        }
    }
    protected override bool OnBackButtonPressed()
    {
        // Returning true suppresses the default back navigation, and a new Seleccionar page is
        // pushed onto the stack instead.
        Navigation.PushAsync(new Seleccionar());
        return true;
    }
    /// <summary>
    /// Reloads every item whose inventario is '1' or '2', ordered by description, and sets the
    /// search button back to the search image, which btbuscar reads as the unfiltered state.
    /// </summary>
    public void cargarTodo()
    {
        try
        {
            List<DataItem> dataList = new List<DataItem>();
            using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
            {
                connection.Open();
                query = "SELECT codart,descripcion,tipo,precio,existencia FROM invarticulos WHERE inventario='2' or inventario='1' ORDER BY descripcion asc ";
                using (MySqlDataReader reader = new MySqlCommand(query, connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns map by position: Columna1 codart, Columna2 descripcion, Columna3
                        // tipo, Columna4 precio, Columna5 existencia. A NULL in any of them makes
                        // GetString or GetDouble throw, which lands in the catch and leaves the
                        // previously shown list untouched.
                        DataItem dataItem = new DataItem
                        {
                            Columna1 = reader.GetString(0),
                            Columna2 = reader.GetString(1),
                            Columna3 = reader.GetString(2),
                            Columna4 = reader.GetDouble(3),
                            Columna5 = reader.GetDouble(4),
                        };

                        dataList.Add(dataItem);
                    }
                }
                lvdetalle.ItemsSource = dataList;
                // Switching the image to the search icon marks that the full, unfiltered list is
                // on screen.
                var imageSource = new UriImageSource
                {
                    Uri = new Uri("https://assets.example/img/buscar.png"),
                    CachingEnabled = true,
                    CacheValidity = TimeSpan.FromDays(1)
                };
                btnbuscar.ImageSource = imageSource;
            }
        }
        catch (System.Exception e)
        {
            MostrarMensajeTemporal(e.Message.ToString());
        }
    }
    /// <summary>
    /// Searches items with inventario '1', '2' or '4', so items disabled by btinhabilitar appear
    /// here even though the full list omits them, matching codart or descripcion containing the
    /// given text.
    /// </summary>
    public void cargarBusquedad(string codigo)
    {
        try
        {
            // Clearing ItemsSource first means a failed query leaves the list empty rather than
            // showing the previous rows.
            lvdetalle.ItemsSource = null;
            List<DataItem> dataList = new List<DataItem>();
            using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
            {
                connection.Open();
                query = "SELECT codart,descripcion,tipo,precio,existencia,inventario FROM invarticulos WHERE (inventario='2' or inventario='1' or inventario='4') and (codart LIKE @busqueda or descripcion LIKE @busqueda) ORDER BY descripcion asc ";
                MySqlCommand comando = new MySqlCommand(query, connection);
                // Wrapping the text in % turns LIKE into a substring match on both columns; for
                // "ab" the pattern is "%ab%". Passing it as a parameter keeps quotes in the text
                // from altering the SQL.
                comando.Parameters.AddWithValue("@busqueda", "%" + codigo + "%");
                using (MySqlDataReader reader = comando.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DataItem dataItem = new DataItem
                        {
                            Columna1 = reader.GetString(0),
                            Columna2 = reader.GetString(1),
                            Columna3 = reader.GetString(2),
                            Columna4 = reader.GetDouble(3),
                            Columna5 = reader.GetDouble(4),
                        };

                        dataList.Add(dataItem);
                    }
                }
                lvdetalle.ItemsSource = dataList;
                // The refresh icon is the flag btbuscar checks: while it is set, the next press
                // reloads the full list instead of prompting.
                var imageSource = new UriImageSource
                {
                    Uri = new Uri("https://assets.example/img/refrescar.png"),
                    CachingEnabled = true,
                    CacheValidity = TimeSpan.FromDays(1000)
                };
                btnbuscar.ImageSource = imageSource;
            }
        }
        catch (System.Exception e)
        {
            MostrarMensajeTemporal(e.Message.ToString());
        }
    }
    /// <summary>
    /// Asks for confirmation and, only on "Sí", pushes a new Seleccionar page; "No" does nothing.
    /// </summary>
    async void ShowConfirmationDialog()
    {
        bool answer = await DisplayAlert("Confirmación", "¿Seguro desea salir?", "Sí", "No");
        if (answer)
        {
            await Navigation.PushAsync(new Seleccionar());
        }
    }
    /// <summary>
    /// Prepares the form for a new item: the code is editable, IVA defaults to "NO", and estado
    /// offers only "Habilitado", since guardar inserts new rows with inventario '2' regardless.
    /// </summary>
    void btcrear(object sender, EventArgs e)
    {
        codigo.Text = "";
        codigo.IsReadOnly = false;
        descripcion.Text = "";

        List<string> iva = new List<string> { "SI", "NO" };
        iva0.ItemsSource = iva;
        iva0.SelectedItem = "NO";
        pvp.Text = "";
        stock.Text = "";
        List<string> hab = new List<string> { "Habilitado" };
        estado.ItemsSource = hab;
        estado.SelectedItem = "Habilitado";

        // Switches the tabbed page to the detail form and focuses the code entry.
        CurrentPage = detalleS;
        codigo.Focus();
    }
    /// <summary>
    /// Number of dots found in the last validated entry; validarStock and validarPvp each reset and
    /// refill it.
    /// </summary>
    int decimalSeparatorCount = 0;
    /// <summary>
    /// Strips every character except digits and dots, then keeps only the first dot; for example
    /// "12a.5.6" becomes "12.5.6" and then "12.56".
    /// </summary>
    void validarStock(object sender, EventArgs e)
    {
        decimalSeparatorCount = 0;
        stock.Text = Regex.Replace(stock.Text, @"[^\d.]", "");
        decimalSeparatorCount = CountDecimalSeparators(stock.Text);
        if (decimalSeparatorCount > 1)
        {
            stock.Text = RemoveExtraDecimalSeparators(stock.Text);
        }
    }
    /// <summary>
    /// Keeps the first dot and joins everything after it without dots, so "1.2.3" splits into
    /// ["1","2","3"] and returns "1.23". Text with zero or one dot comes back unchanged.
    /// </summary>
    string RemoveExtraDecimalSeparators(string text)
    {
        var parts = text.Split('.');
        if (parts.Length > 2)
        {
            return parts[0] + '.' + string.Join("", parts.Skip(1));
        }

        return text;
    }

    int CountDecimalSeparators(string text)
    {
        return text.Count(c => c == '.');
    }
    /// <summary>
    /// Applies the same filtering as validarStock to the price entry.
    /// </summary>
    void validarPvp(object sender, EventArgs e)
    {
        decimalSeparatorCount = 0;
        pvp.Text = Regex.Replace(pvp.Text, @"[^\d.]", "");
        decimalSeparatorCount = CountDecimalSeparators(pvp.Text);
        if (decimalSeparatorCount > 1)
        {
            pvp.Text = RemoveExtraDecimalSeparators(pvp.Text);
        }
    }

    /// <summary>
    /// Saves the form. It requires all four text fields and rejects a code that exists as an
    /// enabled row in menu. It then updates the existing invarticulos row or inserts a new one
    /// after a confirmation dialog, reloading the list on success.
    /// </summary>
    async void guardar(object sender, EventArgs e)
    {
        if (codigo.Text == "") return;
        if (codigo.Text == "" || descripcion.Text == "" || pvp.Text == "" || stock.Text == "")
        {
            MostrarMensajeTemporal("Ingrese Todos los Campos");
            return;
        }
        try
        {
            using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
            {
                connection.Open();
                // A code present in menu with habilitado='SI' blocks the save entirely, for both
                // creation and modification.
                query = "SELECT codigo FROM menu WHERE codigo=@codigo and habilitado='SI'";
                MySqlCommand comando = new MySqlCommand(query, connection);
                comando.Parameters.AddWithValue("@codigo", codigo.Text);
                using (MySqlDataReader reader = comando.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        MostrarMensajeTemporal("Codigo YA Existe en Consolidacion");
                        return;
                    }
                }
            }
            using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
            {
                connection.Open();
                query = "SELECT codart FROM invarticulos WHERE codart=@codigo";
                MySqlCommand comm = new MySqlCommand(query, connection);
                comm.Parameters.AddWithValue("@codigo", codigo.Text);
                using (MySqlDataReader reader = comm.ExecuteReader())
                {
                    if (reader.HasRows && reader.Read())
                    {
                        // The update opens its own connection because the reader from the
                        // existence check is still open on this one.
                        bool answer = await DisplayAlert("Confirmación", "¿Seguro desea MODIFICAR? Codigo: " + codigo.Text + " Descripcion: " + descripcion.Text, "Sí", "No");
                        if (answer)
                        {
                            using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                            {
                                conn.Open();
                                // The stock entry's value is written to both the existencia and
                                // stock columns.
                                query = "UPDATE invarticulos SET descripcion = @descripcion, tipo=@tipo, precio=@pvp, existencia=@stock, inventario=@inventario, stock=@stock WHERE codart = @codigo";
                                MySqlCommand comando1 = new MySqlCommand(query, conn);
                                comando1.Parameters.AddWithValue("@descripcion", descripcion.Text.ToUpper());
                                comando1.Parameters.AddWithValue("@tipo", iva0.SelectedItem.ToString());
                                comando1.Parameters.AddWithValue("@pvp", pvp.Text);
                                comando1.Parameters.AddWithValue("@stock", stock.Text);

                                // "Habilitado" maps to inventario '2' and anything else maps to
                                // '4', the same value btinhabilitar writes. An item stored as '1'
                                // therefore becomes '2' when saved as enabled.
                                if (estado.SelectedItem.ToString() == "Habilitado")
                                {
                                    comando1.Parameters.AddWithValue("@inventario", "2");
                                }else
                                {
                                    comando1.Parameters.AddWithValue("@inventario", "4");
                                }
                                comando1.Parameters.AddWithValue("@codigo", codigo.Text);

                                comando1.ExecuteNonQuery();
                                cargarTodo();
                                MostrarMensajeTemporal("Modificacion OK");
                                return;
                            }
                        }
                    }
                    else
                    {
                        bool answer = await DisplayAlert("Confirmación", "¿Seguro desea CREAR? Codigo: " + codigo.Text + " Descripcion: " + descripcion.Text, "Sí", "No");
                        if (answer)
                        {
                            using (MySqlConnection conn = new MySqlConnection(Funciones.connectionString))
                            {
                                conn.Open();
                                // New rows get fixed values: inventario '2', unidad 'unidad' and
                                // categoria 'app'. Code and description are upper-cased.
                                query = "INSERT INTO invarticulos(codart,descripcion,precio,tipo,existencia,inventario,stock,unidad,categoria) VALUES(@codart,@descripcion,@precio,@tipo,@existencia,'2',@stock,'unidad','app')";
                                MySqlCommand comando1 = new MySqlCommand(query, conn);
                                comando1.Parameters.AddWithValue("@codart", codigo.Text.ToUpper());
                                comando1.Parameters.AddWithValue("@descripcion", descripcion.Text.ToUpper());
                                comando1.Parameters.AddWithValue("@precio", pvp.Text);
                                comando1.Parameters.AddWithValue("@tipo", iva0.SelectedItem.ToString());
                                comando1.Parameters.AddWithValue("@existencia", stock.Text);
                                comando1.Parameters.AddWithValue("@stock", stock.Text);

                                comando1.ExecuteNonQuery();
                                cargarTodo();
                                MostrarMensajeTemporal("Creacion OK");
                                return;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception exs)
        {
            MostrarMensajeTemporal(exs.Message.ToString());
        }
    }
    /// <summary>
    /// Loads the selected item into the form. The code entry is made read-only, so guardar finds
    /// the existing row and takes the update path.
    /// </summary>
    void bteditainv(object sender, EventArgs e)
    {
        try
        {
            if (codigoGestion == "") return;
            using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
            {
                connection.Open();
                query = "SELECT codart,descripcion,tipo,precio,existencia,inventario FROM invarticulos WHERE codart=@codigo";
                MySqlCommand comando = new MySqlCommand(query, connection);
                comando.Parameters.AddWithValue("@codigo", codigoGestion);
                using (MySqlDataReader reader = comando.ExecuteReader())
                {
                    if (reader.HasRows && reader.Read())
                    {
                        codigo.Text = reader.GetString(0).ToString();
                        codigo.IsReadOnly = true;
                        descripcion.Text = reader.GetString(1);
                        List<string> opc = new List<string> { "SI","NO" };
                        iva0.ItemsSource = opc;
                        iva0.SelectedItem = reader.GetString(2);
                        // The en-US culture set in the constructor makes these numbers render with
                        // a dot, so they pass the pvp and stock filters unchanged.
                        pvp.Text = reader.GetDouble(3).ToString();
                        stock.Text = reader.GetDouble(4).ToString();
                        List<string> hab = new List<string> { "Habilitado", "Inhabilitado" };
                        estado.ItemsSource = hab;
                        // inventario 1 or 2 shows as Habilitado, and 4 shows as Inhabilitado.
                        if (reader.GetInt32(5) == 1 | reader.GetInt32(5) == 2){
                            estado.SelectedItem = "Habilitado";
                        }else if (reader.GetInt32(5) == 4)
                        {
                            estado.SelectedItem = "Inhabilitado";
                        }
                   
                        CurrentPage = detalleS;
                    }
                }    
            }
        }
        catch (System.Exception es)
        {
            MostrarMensajeTemporal(es.Message.ToString());
        }
    }
    /// <summary>
    /// After confirmation, sets inventario to '4' for the selected code. This drops the item from
    /// the full list, though it still appears in searches, and codigoGestion is not cleared here.
    /// </summary>
    async void btinhabilitar(object sender, EventArgs e)
    {
        try
        {
            if (codigoGestion == "") return;
            bool answer = await DisplayAlert("Confirmación", "¿Seguro desea Inhabilitar? Codigo: " + codigoGestion + " Descripcion: " + descripcionGestion, "Sí", "No");
            if (answer)
            {
                using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
                {
                    connection.Open();
                    query = "UPDATE invarticulos SET inventario = '4' WHERE codart = @codigo";
                    MySqlCommand comando1 = new MySqlCommand(query, connection);
                    comando1.Parameters.AddWithValue("@codigo", codigoGestion);
                    comando1.ExecuteNonQuery();
                    cargarTodo();
                    return;
                }
            }
        }
        catch (System.Exception exs)
        {
            MostrarMensajeTemporal(exs.Message.ToString());
        }
    }
    async void btbuscar(object sender, EventArgs e)
    {
        try
        {
            // The button toggles: when it shows the refresh image it reloads everything, otherwise
            // it prompts for text and runs a search. The comparison works because UriImageSource's
            // string form is "Uri: " followed by the address.
            if (btnbuscar.ImageSource.ToString() == "Uri: https://assets.example/img/refrescar.png")
            {
                cargarTodo();
                // Clearing the stored code after the list is replaced stops edit or disable from
                // acting on a row picked from the previous list.
                codigoGestion = ""; return;
            }
            var respuesta = await DisplayPromptAsync("Ingrese Nombre/Codigo a Buscar", "", "Aceptar", "Cancelar");
            // Cancel or an empty answer leaves the current list and button state unchanged.
            if (string.IsNullOrEmpty(respuesta)) return;
            cargarBusquedad(respuesta);
            codigoGestion = "";
        }
        catch (System.Exception exs)
        {
            MostrarMensajeTemporal(exs.Message.ToString());
        }
    }
    /// <summary>
    /// One list row. The five properties hold codart, descripcion, tipo, precio and existencia in
    /// that order, as filled by cargarTodo and cargarBusquedad.
    /// </summary>
    public class DataItem
    {
        public string Columna1 { get; set; }
        public string Columna2 { get; set; }
        public string Columna3 { get; set; }
        public double Columna4 { get; set; }
        public double Columna5 { get; set; }
    }
    /// <summary>
    /// Shows the text as a short Android toast on the application context, for both status messages
    /// and exception messages.
    /// </summary>
    private void MostrarMensajeTemporal(string mensaje)
    {
        Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
    }

}
}

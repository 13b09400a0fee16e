/*
 * Page code for the invoice screen. Its state comes only through Funciones' static fields, which
 * other pages set before they push a new FacturaVenta. The constructor loads the customer row from
 * faclientes and the line rows through cargardetalle, which MenuVenta also calls with its own
 * query and table id. A database error while loading is shown as a short Android toast and leaves
 * the page partly filled. The buttons push new pages rather than popping, so the stack grows with
 * each round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using ValraTra.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.Views
{
    /// <summary>
    /// The invoice being made: its customer and the pending lines of Funciones.ci.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacturaVenta : ContentPage
    {
        string query;
        public FacturaVenta()
        {
            InitializeComponent();
            try
            {
                // Clientes and Inventario come back with vieneCliInv "SI" and the customer in
                // idcliente; from the menu the invoice starts with no customer.
                if (Funciones.vieneCliInv == "SI")
                {
                    cargarcliente();
                }
                else
                {
                    Funciones.idcliente = null;
                }
                // The flag is reset here, so a FacturaVenta opened later from the menu clears
                // idcliente rather than reloading this customer.
                Funciones.vieneCliInv = "NO";
                // Lines are loaded for Funciones.ci whether or not a customer was found.
                cargardetalle(lineas, total, "SELECT codigo,descripcion,cantidad,valor,total FROM fadetalleapp WHERE ci=@id", Funciones.ci);
            }
            catch (Exception ex)
            {
                // One catch covers both loads: if the customer query fails, the lines are not
                // loaded at all.
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }
        void cargarcliente()
        {
            using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
            {
                conexion.Open();
                query = "SELECT facicli,fanombre,facorreo FROM faclientes WHERE facicli=@id";
                MySqlCommand command = new MySqlCommand(query, conexion);
                command.Parameters.AddWithValue("@id", Funciones.idcliente);
                using (MySqlDataReader mdr = command.ExecuteReader())
                {
                    // Only the first row is used. If no customer matches, the labels keep their
                    // XAML values. A NULL column makes GetString throw, and the constructor's
                    // catch turns that into a toast.
                    if (mdr.Read())
                    {
                        idcliente.Text = mdr.GetString(0);
                        nombrecliente.Text = mdr.GetString(1);
                        correocliente.Text = mdr.GetString(2);
                    }
                }
            }
        }
        /// <summary>
        /// Lists the lines that the query gives for @id (code, description, quantity, price,
        /// total) and shows their sum.
        /// </summary>
        internal static void cargardetalle(ListView lista, Label total, string query, object id)
        {
            var detalle = new List<MDetalle>();
            using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
            {
                conexion.Open();
                MySqlCommand command = new MySqlCommand(query, conexion);
                // Every query passed in must name its parameter @id. The id may be the invoice's
                // ci or MenuVenta's int table number.
                command.Parameters.AddWithValue("@id", id);
                using (MySqlDataReader mdr = command.ExecuteReader())
                {
                    while (mdr.Read())
                    {
                        // Columns are read by position, so any query must return code,
                        // description, quantity, price and total in that order, with the last
                        // three readable by GetDouble.
                        detalle.Add(new MDetalle
                        {
                            codigod = mdr.GetString(0),
                            descripciond = mdr.GetString(1),
                            cantidadd = mdr.GetDouble(2),
                            valord = mdr.GetDouble(3),
                            totald = mdr.GetDouble(4)
                        });
                    }
                }
            }
            // Each call hands the ListView a new list, so a reload replaces everything shown
            // rather than adding to it.
            lista.ItemsSource = detalle;
            // Lines with totals 10.5 and 4.25 give "Total: 14.75", and no lines give "Total:
            // 0.00". The decimal separator follows the current culture.
            total.Text = "Total: " + detalle.Sum(d => d.totald).ToString("0.00");
        }
        private async void btclientes(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Clientes());
        }
        private async void btinventario(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Inventario());
        }
        private async void btregresar(object sender, EventArgs e)
        {
            // Returning to the menu pushes a fresh Seleccionar instead of popping, so the invoice
            // page stays under it on the stack.
            await Navigation.PushAsync(new Seleccionar());
        }
        private void MostrarMensajeTemporal(string mensaje)
        {
            // Calls Android's Toast directly, so this page runs only on Android.
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
    }
}

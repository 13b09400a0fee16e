/*
 * Loads the 20 newest trabajos rows by id into listahst when constructed, and on selection stores
 * the chosen id in Funciones.idhoja and opens MostrarHST. Load errors are shown as an Android
 * toast.
 */
using Android.Widget;
using MySqlConnector;
using ValraTra.Models;
using ValraTra.Views;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValraTra.ViewModels
{
    public class VMListadoHST
    {
        string query;

        /// <summary>
        /// Null if loading fails before the reader opens; otherwise the highest id comes first.
        /// </summary>
        public List<Mhojas> listahst { get; set; }
        public VMListadoHST()
        {
            try
            {
                using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    // Only the 20 highest ids are read, and the column order matches the index
                    // reads below.
                    query = "SELECT id, nombre,ubicacion,descripcion,fecha,estado FROM trabajos ORDER BY id DESC limit 20";
                    MySqlCommand command = new MySqlCommand(query, conexion);
                    using (MySqlDataReader mdr = command.ExecuteReader())
                    {
                        listahst = new List<Mhojas>();
                        while (mdr.Read())
                        {
                            Mhojas nc = new Mhojas()
                            {
                                idh = mdr.GetInt32(0).ToString(),
                                nombreh = mdr.GetString(1).ToString(),
                                ubicacionh = mdr.GetString(2).ToString(),
                                descripcionh= mdr.GetString(3).ToString(),
                                fechah = mdr.GetDateTime(4).ToString("dd-MM-yyyy HH:mm"),
                                estadoh = mdr.GetBoolean(5)
                            };
                            listahst.Add(nc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }

        }
        private void MostrarMensajeTemporal(string mensaje)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Long).Show();
        }

        /// <summary>
        /// idhoja is set before the push, so it holds the chosen id when MostrarHST is created.
        /// </summary>
        public async Task Alerta(Mhojas parametros)
        {
            Funciones.idhoja = parametros.idh;
            await Application.Current.MainPage.Navigation.PushAsync(new MostrarHST());
        }
        /// <summary>
        /// Each read of this property builds a new Command that forwards its parameter to Alerta.
        /// </summary>
        public ICommand Alertacommand => new Command<Mhojas>(async p =>
        {

            await Alerta(p);

        });

    }
}

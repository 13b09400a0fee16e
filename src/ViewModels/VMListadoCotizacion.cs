/*
 * Loads the 20 newest cotizacion rows by id into listacotizacion when constructed, and on
 * selection passes the chosen id through Funciones.idcotizacion to a new MostrarCotizacion page.
 * The query is fixed, and there is no search constructor. Errors while loading or navigating are
 * shown as an Android toast.
 */
using Android.Widget;
using MySqlConnector;
using ValraTra.Views;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValraTra.ViewModels
{
    public class VMListadoCotizacion
    {
        string query;

        /// <summary>
        /// Null if loading fails before the reader opens; otherwise the highest id comes first.
        /// </summary>
        public List<ValraTra.Models.Mcotizacion> listacotizacion { get; set; }
        public VMListadoCotizacion()
        {
            try
            {
                using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    // ORDER BY id DESC with limit 20 keeps only the 20 highest ids, so older
                    // quotes are not loaded.
                    query = "SELECT id, nombre,ubicacion,detalle,fecha,estado FROM cotizacion ORDER BY id DESC limit 20";
                    MySqlCommand command = new MySqlCommand(query, conexion);
                    using (MySqlDataReader mdr = command.ExecuteReader())
                    {
                        listacotizacion = new List<ValraTra.Models.Mcotizacion>();
                        while (mdr.Read())
                        {
                            ValraTra.Models.Mcotizacion nc = new ValraTra.Models.Mcotizacion()
                            {
                                idc = mdr.GetInt32(0).ToString(),
                                nombrec = mdr.GetString(1).ToString(),
                                ubicacionc = mdr.GetString(2).ToString(),
                                detallec= mdr.GetString(3).ToString(),
                                fechac = mdr.GetDateTime(4).ToString("dd-MM-yyyy HH:mm"),
                                estadoc = mdr.GetBoolean(5)
                            };
                            listacotizacion.Add(nc);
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
        /// idcotizacion is set before pushing MostrarCotizacion; a failure in either step shows a
        /// toast rather than propagating.
        /// </summary>
        public async Task Alerta(ValraTra.Models.Mcotizacion parametros)
        {
            try
            {
                Funciones.idcotizacion = parametros.idc;
                await Application.Current.MainPage.Navigation.PushAsync(new MostrarCotizacion());
            }
            catch (Exception ex) { MostrarMensajeTemporal(ex.Message.ToString()); }
        }
        /// <summary>
        /// Each read of this property builds a new Command that forwards its parameter to Alerta.
        /// </summary>
        public ICommand Alertacommand => new Command<ValraTra.Models.Mcotizacion>(async p =>
        {

            await Alerta(p);

        });

    }
}

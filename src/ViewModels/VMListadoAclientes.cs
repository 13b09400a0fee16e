/*
 * Loads notes from apuntesclientes into listaaclientes, ordered by name, and on selection stores
 * the chosen note's id in Funciones.idac before opening MostraAcliente. A protected constructor
 * lets subclasses supply another query together with a @buscar value. Dates become day-month-year
 * text with 24-hour time, and load errors are shown as an Android toast.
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
    public class VMListadoAclientes
    {
        string query;

        /// <summary>
        /// Stays null if loading fails before the reader opens.
        /// </summary>
        public List<MaClientes> listaaclientes { get; set; }
        public VMListadoAclientes() : this("SELECT id,nombre,detalle,fechacreacion,fechamodificacion FROM apuntesclientes ORDER BY nombre asc", null) { }

        /// <summary>
        /// Loads the notes that the query gives; @buscar takes the searched text.
        /// </summary>
        protected VMListadoAclientes(string consulta, string buscar)
        {
            try
            {
                using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    query = consulta;
                    MySqlCommand command = new MySqlCommand(query, conexion);
                    command.Parameters.AddWithValue("@buscar", buscar);
                    using (MySqlDataReader mdr = command.ExecuteReader())
                    {
                        listaaclientes = new List<MaClientes>();
                        while (mdr.Read())
                        {
                            // The integer id becomes text, and a NULL fechamodificacion becomes an
                            // empty string.
                            MaClientes nc = new MaClientes()
                            {
                                idac = mdr.GetInt32(0).ToString(),
                                nombreac = mdr.GetString(1).ToString(),                            
                                fechacac = mdr.GetDateTime(3).ToString("dd-MM-yyyy HH:mm"),
                                fechamac = mdr.IsDBNull(4) ? "" : mdr.GetDateTime(4).ToString("dd-MM-yyyy HH:mm")
                            };
                            // detalle is set outside the initializer so that NULL can become an
                            // empty string.
                            if (mdr.IsDBNull(2))
                            {
                                nc.detalleac = "";
                            }
                            else
                            {
                                // The verbatim string matches the two stored characters backslash
                                // and n, not a real line break, and turns each pair into the
                                // platform newline.
                                nc.detalleac = mdr.GetString(2).Replace(@"\n", System.Environment.NewLine); 
                            }
                            
                            listaaclientes.Add(nc);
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
        /// idac is set before the push, so it holds the chosen id when MostraAcliente is created.
        /// </summary>
        public async Task Alerta(MaClientes parametros)
        {
            Funciones.idac = parametros.idac;
            await Application.Current.MainPage.Navigation.PushAsync(new MostraAcliente());
        }
        /// <summary>
        /// Each read of this property builds a new Command that forwards its parameter to Alerta.
        /// </summary>
        public ICommand Alertacommand => new Command<MaClientes>(async p =>
        {

            await Alerta(p);

        });

    }
}

/*
 * Loads customers from faclientes into listaclientes when constructed, and on selection stores the
 * chosen customer in shared static fields on Funciones before opening FacturaVenta. Subclasses can
 * pass their own query and a @buscar value through the protected constructor. Load errors are
 * shown as an Android toast instead of being thrown.
 */
using MySqlConnector;
using ValraTra.Models;
using ValraTra.Views;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValraTra.ViewModels
{
    public class VMClientes
    {
        
        string query;

        private readonly INavigation _navigation;

        /// <summary>
        /// Stays null when the navigation constructor is used, or when loading fails before the
        /// reader opens.
        /// </summary>
        public List<MClientes> listaclientes { get; set; }
        public VMClientes() : this("SELECT facicli,fanombre,facorreo FROM faclientes ORDER BY facicli asc", null) { }

        /// <summary>
        /// Loads the customers that the query gives; @buscar takes the searched text.
        /// </summary>
        protected VMClientes(string consulta, string buscar)
        {
            try
            {
                using (MySqlConnection conexion = new
                MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    query = consulta;
                    MySqlCommand command = new MySqlCommand(query, conexion);
                    command.Parameters.AddWithValue("@buscar", buscar);
                    using (MySqlDataReader mdr = command.ExecuteReader())
                    {
                        listaclientes = new List<MClientes>();
                        while (mdr.Read())
                        {
                            MClientes nc = new MClientes()
                            {
                                idc = mdr.GetString(0).ToString(),
                                nombrec = mdr.GetString(1).ToString(),
                                correoc = mdr.GetString(2).ToString()
                            };
                            listaclientes.Add(nc);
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
        

        public VMClientes(INavigation navigation)
        {
            _navigation = navigation;
        }

        /// <summary>
        /// vieneCliInv and idcliente are set before the push, so both already hold the chosen
        /// customer when FacturaVenta is created.
        /// </summary>
        public async Task Alerta(MClientes parametros)
        {
            Funciones.vieneCliInv = "SI";            
            Funciones.idcliente = parametros.idc;
            await Application.Current.MainPage.Navigation.PushAsync(new FacturaVenta());
        }

        /// <summary>
        /// Each read of this property builds a new Command that hands its parameter to Alerta.
        /// </summary>
        public ICommand Alertacommand => new Command<MClientes>(async p =>
        {

            await Alerta(p);

        });

    }
}

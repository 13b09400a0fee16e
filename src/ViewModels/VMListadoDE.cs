/*
 * Loads document rows joined from facabecera and faclientes into listade, either for one day or
 * for one number, as chosen by shared static fields on Funciones read at construction time. Dates
 * are formatted inside the SQL, so they arrive as text. Load errors are shown as an Android toast,
 * and this class offers no selection command.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;

namespace ValraTra.ViewModels
{
    public class VMListadoDE
    {
        string query;

        /// <summary>
        /// Stays null if loading fails before the reader opens.
        /// </summary>
        public List<ValraTra.Models.MDocumentosE> listade { get; set; }
        public VMListadoDE()
        {
            try
            {
                using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    MySqlCommand command;
                    // Only the exact text "NO" selects the date search; any other value, null
                    // included, searches by number.
                    if (Funciones.buscardexId=="NO")
                    {
                        // A row is kept when the date part of fafecha, written as year-month-day,
                        // equals fechabuscar, so fechabuscar must use that same form. At most 20
                        // rows are read, highest number first.
                        query = "SELECT fanumero,DATE_FORMAT(fafecha, '%d-%m-%Y %H:%i'),fatotal,fanombre,facorreo,claveacceso FROM facabecera,faclientes where facicli=faci " +
                        "and DATE_FORMAT(fafecha, '%Y-%m-%d')=@fecha ORDER BY fanumero DESC limit 20";  
                        command = new MySqlCommand(query, conexion);
                        command.Parameters.AddWithValue("@fecha", Funciones.fechabuscar);
                    }
                    else
                    {
                        // Exact match on fanumero, with idabuscar bound as text.
                        query = "SELECT fanumero,DATE_FORMAT(fafecha, '%d-%m-%Y %H:%i'),fatotal,fanombre,facorreo,claveacceso FROM facabecera,faclientes where facicli=faci " +
                        "and fanumero=@numero";  
                        command = new MySqlCommand(query, conexion);
                        command.Parameters.AddWithValue("@numero", Funciones.idabuscar.ToString());
                    }
                    
                    using (MySqlDataReader mdr = command.ExecuteReader())
                    {
                        listade = new List<ValraTra.Models.MDocumentosE>();
                        while (mdr.Read())
                        {
                            ValraTra.Models.MDocumentosE nc = new ValraTra.Models.MDocumentosE()
                            {
                                idde = mdr.GetInt32(0).ToString(),
                                fechade = mdr.GetString(1).ToString(),
                                totalde = mdr.GetDouble(2),
                                clientede = mdr.GetString(3).ToString(),
                                correode=mdr.GetString(4).ToString(),
                                claveaccesode = mdr.GetString(5).ToString()
                            };
                            listade.Add(nc);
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

    }
}

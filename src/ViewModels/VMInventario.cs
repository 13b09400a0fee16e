/*
 * Loads sellable articles from MySQL into listainventario and, through Alerta, adds a chosen entry
 * to a sale detail table. An article whose unidad column is "unidad" gives one entry; any other
 * unit gives up to two entries, one per unit name looked up in unidades, each with its own code,
 * stock and price columns. Alerta reads shared static fields on Funciones: vieneMenuVenta picks
 * the medetalle branch keyed by numeroMesa, and otherwise fadetalleapp keyed by Funciones.ci is
 * updated or filled. Failures at any step are shown as an Android toast and are not rethrown.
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
    public class VMInventario
    {
        
        /// <summary>
        /// Holds the SQL of the latest command; each unit lookup and each Alerta call overwrites
        /// it.
        /// </summary>
        string query;

        private readonly INavigation _navigation;

        /// <summary>
        /// Stays null when the navigation constructor is used or when loading fails before the
        /// reader opens; otherwise entries follow the outer query's description order.
        /// </summary>
        public List<MInventario> listainventario { get; set; }
        /// <summary>
        /// Only articles whose inventario column is '1' or '2' are listed. Column order matters
        /// below: 0 codart, 1 descripcion, 2 precio, 3 existencia, 4 stock, 5 unidad, 6
        /// codigounidad, 7 descripcionunidad, 8 pvpunidad.
        /// </summary>
        public VMInventario() : this("SELECT codart,descripcion,precio,existencia,stock,unidad,codigounidad,descripcionunidad,pvpunidad,inventario FROM invarticulos WHERE inventario='2' or inventario='1' ORDER BY descripcion asc", null) { }

        /// <summary>
        /// Loads the articles that the query gives; @buscar takes the searched text.
        /// </summary>
        protected VMInventario(string consulta, string buscar)
        {
            // Any exception ends loading; entries added so far stay in the list and the message is
            // shown as a toast.
            try
            {
                using (MySqlConnection conexion = new
                MySqlConnection(Funciones.connectionString))
                {
                    conexion.Open();
                    query = consulta;
                    MySqlCommand command = new MySqlCommand(query, conexion);
                    // The same @buscar binding serves every subclass query; a query without that
                    // placeholder simply ignores it.
                    command.Parameters.AddWithValue("@buscar", buscar);
                    using (MySqlDataReader mdr = command.ExecuteReader())
                    {
                        listainventario = new List<MInventario>();                
                        while (mdr.Read())
                        {
                            // A row with unit "unidad" becomes a single entry, priced from precio
                            // with existencia as stock, and no lookup in unidades is made.
                            if (mdr.GetString(5)=="unidad") {
                                MInventario tempic = new MInventario()
                                {
                                    codigoi = mdr.GetString(0).ToString(),
                                    descripcioni = mdr.GetString(1).ToString(),
                                    stocki = mdr.GetDouble(3),
                                    unidadi = mdr.GetString(5).ToString(),
                                    pvpi = mdr.GetDouble(2)
                                };
                                listainventario.Add(tempic);
                            }                       
                            else {
                                // Each lookup opens its own connection because the outer reader
                                // still occupies conexion while rows are being read.
                                using (MySqlConnection conexion2 = new
                                    MySqlConnection(Funciones.connectionString))
                                {
                                    conexion2.Open();
                                    // The unidad name is looked up in unidades; unidad1 labels the
                                    // entry built from codart, descripcion, existencia and precio.
                                    query = "SELECT unidad1 from unidades where nombre=@nombre";
                                    MySqlCommand command2 = new MySqlCommand(query, conexion2);
                                    command2.Parameters.AddWithValue("@nombre", mdr.GetString(5));
                                    using (MySqlDataReader mdr2 = command2.ExecuteReader())
                                    {
                                        // An article whose unit name is missing from unidades is
                                        // left out, and loading goes on with the next one.
                                        if (!mdr2.Read()) continue;
                                        
                                        MInventario tempic = new MInventario()
                                        {
                                            codigoi = mdr.GetString(0).ToString(),
                                            descripcioni = mdr.GetString(1).ToString(),
                                            stocki = mdr.GetDouble(3),
                                            unidadi = mdr2.GetString(0).ToString(),
                                            pvpi = mdr.GetDouble(2)
                                        };
                                        listainventario.Add(tempic);
                                    }
                                }
                                // Second entry for the same article, labelled with unidad2 and
                                // built from the per-unit columns codigounidad, descripcionunidad,
                                // stock and pvpunidad. Example: an article with unidad 'caja'
                                // yields one entry under that row's unidad1 and one under its
                                // unidad2.
                                using (MySqlConnection conexion2 = new
                                    MySqlConnection(Funciones.connectionString))
                                {
                                    conexion2.Open();
                                    query = "SELECT unidad2 from unidades where nombre=@nombre";
                                    MySqlCommand command2 = new MySqlCommand(query, conexion2);
                                    command2.Parameters.AddWithValue("@nombre", mdr.GetString(5));
                                    using (MySqlDataReader mdr2 = command2.ExecuteReader())
                                    {
                                        mdr2.Read();
                                        
                                        MInventario tempic2 = new MInventario()
                                        {
                                            codigoi = mdr.GetString(6).ToString(),
                                            descripcioni = mdr.GetString(7).ToString(),
                                            stocki = mdr.GetDouble(4),
                                            unidadi = mdr2.GetString(0).ToString(),
                                            pvpi = mdr.GetDouble(8)
                                        };
                                        listainventario.Add(tempic2);
                                    }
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
        private void MostrarMensajeTemporal(string mensaje)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Long).Show();
        }
        /// <summary>
        /// Stores the navigation only; no query runs, so listainventario stays null.
        /// </summary>
        public VMInventario(INavigation navigation)
        {
            _navigation = navigation;
        }
        /// <summary>
        /// Adds one unit of the chosen entry to a detail table. When an article's tipo is 'NO',
        /// value and subtotal are precio divided by 1.12 (precio 11.20 gives 10.00); any other tipo
        /// keeps precio unchanged.
        /// </summary>
        public async Task Alerta(MInventario parametros)
        {
            // Only the exact text "SI" selects the medetalle branch; any other value, null
            // included, goes to fadetalleapp.
            if (Funciones.vieneMenuVenta == "SI")
            {
                using (MySqlConnection conexion = new MySqlConnection(Funciones.connectionString))
                {
                    try
                    {
                        conexion.Open();
                        // INSERT ... SELECT copies from the invarticulos row whose codart equals
                        // the code, so it adds a row only when that article exists. Each call adds
                        // a new row with cantidad '1' and does not increase an existing one.
                        query = "INSERT INTO medetalle (medid,medcodart,meddescripcion,medcantidad,medsubtotal,medvalor,medtipo,medobservacion) " +
                            "SELECT @mesaId,codart,descripcion,'1', CASE WHEN tipo = 'NO' THEN precio/1.12 ELSE precio END, " +
                            "CASE WHEN tipo = 'NO' THEN precio/1.12 ELSE precio END,tipo,'' FROM invarticulos WHERE codart = @codigo";
                        MySqlCommand comm = new MySqlCommand(query, conexion);
                        comm.Parameters.AddWithValue("@codigo", parametros.codigoi);
                        comm.Parameters.AddWithValue("@mesaId", Funciones.numeroMesa);
                        comm.ExecuteNonQuery();
                        MostrarMensajeTemporal("Item: " + parametros.descripcioni + " Agreado");
                    }
                    catch (Exception ex) { MostrarMensajeTemporal(ex.Message.ToString()); }
                }
            }
            else
            {
                using (MySqlConnection conexion = new
                        MySqlConnection(Funciones.connectionString))
                {
                    try
                    {
                        conexion.Open();
                        // Checks whether this code is already in fadetalleapp for the current
                        // Funciones.ci; the answer decides between raising the quantity and
                        // inserting new rows.
                        query = "SELECT codigo from fadetalleapp where codigo=@codigo and ci=@ci";
                        MySqlCommand command = new MySqlCommand(query, conexion);
                        command.Parameters.AddWithValue("@codigo", parametros.codigoi);
                        command.Parameters.AddWithValue("@ci", Funciones.ci);
                        using (MySqlDataReader mdr = command.ExecuteReader())
                        {
                            if (mdr.HasRows)
                            {
                                // The reader opened above still holds conexion, so the connection
                                // is closed and opened again before the next command runs on it.
                                conexion.Close();


                                conexion.Open();
                                // MySQL applies single-table UPDATE assignments left to right, so
                                // total uses the already increased cantidad: cantidad 2 and valor
                                // 5 become cantidad 3 and total 15.
                                query = "UPDATE fadetalleapp SET cantidad=cantidad + 1,total = valor * (cantidad) " +
                                    "WHERE codigo = @codigo and ci= @ci";
                                MySqlCommand comm2 = new MySqlCommand(query, conexion);
                                comm2.Parameters.AddWithValue("@codigo", parametros.codigoi);
                                comm2.Parameters.AddWithValue("@ci", Funciones.ci);
                                comm2.ExecuteNonQuery();


                            }
                            else
                            {
                                conexion.Close();

                                conexion.Open();
                                // The first insert matches the code against codart, which covers
                                // entries built from an article's main columns.
                                query = "INSERT INTO fadetalleapp (codigo, descripcion, cantidad, valor, total, descuento, ci, tipoinv, iva0) SELECT   " +
                                "codart,descripcion,'1', CASE WHEN tipo = 'NO' THEN precio/1.12 ELSE precio END, CASE WHEN tipo = 'NO' THEN precio/1.12 ELSE precio END,descuento, " +
                                "@ci, 'inventario', tipo FROM invarticulos WHERE codart = @codigo";
                                MySqlCommand comm = new MySqlCommand(query, conexion);
                                comm.Parameters.AddWithValue("@codigo", parametros.codigoi);
                                comm.Parameters.AddWithValue("@ci", Funciones.ci);
                                comm.ExecuteNonQuery();

                                conexion.Close();

                                conexion.Open();
                                // The second insert matches the same code against codigounidad and
                                // prices from pvpunidad, which covers entries built from the
                                // per-unit columns. Whichever column matches supplies rows; a code
                                // found in both columns adds a row from each.
                                query = "INSERT INTO fadetalleapp (codigo, descripcion, cantidad, valor, total, descuento, ci, tipoinv, iva0) SELECT   " +
                                "codigounidad,descripcionunidad,'1', CASE WHEN tipo = 'NO' THEN pvpunidad/1.12 ELSE pvpunidad END, CASE WHEN tipo = 'NO' THEN pvpunidad/1.12 ELSE pvpunidad END,descuento, " +
                                "@ci, 'inventario', tipo FROM invarticulos WHERE codigounidad = @codigo";
                                MySqlCommand comm2 = new MySqlCommand(query, conexion);
                                comm2.Parameters.AddWithValue("@codigo", parametros.codigoi);
                                comm2.Parameters.AddWithValue("@ci", Funciones.ci);
                                comm2.ExecuteNonQuery();
                            }
                        }
                        // Reached after either branch has finished without an exception.
                        MostrarMensajeTemporal("Item: " + parametros.descripcioni + " Agreado");
                    }
                    catch (Exception ex) { MostrarMensajeTemporal(ex.Message.ToString()); }
                }
            }
        }
        /// <summary>
        /// Each read of this property builds a new Command that passes its parameter to Alerta.
        /// </summary>
        public ICommand Alertacommand => new Command<MInventario>(async p =>
        {

            await Alerta(p);

        });
    }
}

/*
 * Signs the device in using two MySQL databases: an auxiliary one reached through
 * Funciones.connectionStringAux, and a main one whose connection string is read from the auxiliary
 * settingsapp table. When the page appears, it looks up the DeviceId stored in SecureStorage; a
 * matching row sets Funciones.ci and Funciones.connectionString and goes straight to Seleccionar.
 * Otherwise the user enters a ci, which selects the connection string and fills the user picker
 * from the personal table. Choosing a name and entering a password checks the credentials there. A
 * successful login writes a new GUID both to SecureStorage and to the settingsapp serial for that
 * ci, so the next start signs in automatically.
 */
using MySqlConnector;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;
using System.Data;


namespace ValraTra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage
	{
		/// <summary>
		/// Holds the SQL text for the main-database queries in Cedula_Completed and
		/// btlogin_Clicked.
		/// </summary>
		string query;
		public Login ()
		{
			InitializeComponent ();
            cedula.Focus();
		}
		/// <summary>
		/// Returns the first IPv4 address found for the local host name, or null when there is none
		/// or the lookup throws.
		/// </summary>
		async Task<string> GetLocalIPAddressAsync()
		{
			try
			{
				foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
				{
					if (ip.AddressFamily == AddressFamily.InterNetwork)
					{
						return ip.ToString();
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error al obtener la IP: " + ex.Message);
			}
			return null;
		}
		private async Task inicio()
		{
			try
			{
				// Funciones.settings is called before connectionStringAux is opened.
				Funciones.settings();
				// This is null until a login has stored a value, and a null serial makes
				// serial=@serial never true, so the user stays on the form.
				string deviceId = await SecureStorage.GetAsync("DeviceId");
               
                using (MySqlConnection connection = new MySqlConnection(Funciones.connectionStringAux))
				{
					connection.Open();
					// An ipConexion of 1 reads the primary connection column and any other value
					// reads the secondary one; in both queries, column 0 is the connection string
					// and column 1 is the ci.
					string stringSql = Funciones.ipConexion == 1 ? "SELECT conPrincipal,ci FROM settingsapp WHERE serial=@serial" :"SELECT conSecundaria,ci FROM settingsapp WHERE serial=@serial";
                    using (MySqlCommand command = new MySqlCommand(stringSql, connection))
					{
						command.Parameters.AddWithValue("@serial", deviceId);
						using (MySqlDataReader reader = command.ExecuteReader())
						{
							if (!reader.Read())
							{
								cedula.Focus();
								return;
							}
							else
							{
								Funciones.ci = reader.GetString(1);
								Funciones.connectionString = reader.GetString(0);
								await Navigation.PushAsync(new Seleccionar());
							}
						}
					}
				}
			}
			catch (MySqlException ex)
			{
				// A connect timeout gets a fixed message and other MySQL errors show their text;
				// exceptions of any other type pass up to OnAppearing.
				if (ex.Message.Contains("Connect Timeout expired"))
				{
					MostrarMensaje("Servidor DALDAREN sin conexión.");
					return;
				}
				else
				{
					MostrarMensaje("Error en la consulta SQL: " + ex.Message);
				}
			}
		}
		/// <summary>
		/// The first query finds the connection string for the entered ci. The second query uses
		/// that connection to load the full names of active staff into the picker, sorted by
		/// surname.
		/// </summary>
		private void Cedula_Completed(object sender, EventArgs e)
		{
			try
			{
				using (MySqlConnection connection = new MySqlConnection(Funciones.connectionStringAux))
				{
					connection.Open();
					string stringSql = Funciones.ipConexion == 1 ? "SELECT conPrincipal FROM settingsapp WHERE ci=@ci" : "SELECT conSecundaria FROM settingsapp WHERE ci=@ci";
					using (MySqlCommand command = new MySqlCommand(stringSql, connection))
					{
						command.Parameters.AddWithValue("@ci", cedula.Text);
						using (MySqlDataReader reader = command.ExecuteReader())
						{
							if (!reader.Read())
							{
								MostrarMensaje("No existe usuario.");
								cedula.Focus();
								return;
							}
							else
							{
                                // Locking the ci entry stops the ci from changing after it has
                                // chosen the database, and only this step enables the user picker.
                                cedula.TextColor = Color.IndianRed;
                                cedula.IsEnabled = false;
								Funciones.connectionString = reader.GetString(0);
								usuarios.IsEnabled = true;
								lbusuario.TextColor = Color.DodgerBlue;
							}
						}
					}
				}
				using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
				{
					connection.Open();
					query = "SELECT nomcedula, CONCAT(nomnombre, ' ', nomapellido) AS nombre \r\n                    FROM personal WHERE nomactivo='si' ORDER BY nomapellido ASC";
					using (MySqlCommand command = new MySqlCommand(query, connection))
					{
						using (MySqlDataReader reader = command.ExecuteReader())
						{
							usuarios.Items.Clear();
							while (reader.Read())
							{
								// Only the full name goes into the picker, and the login query
								// later matches it against the same first-and-last-name
								// concatenation.
								string nombre = reader.GetString(1);
								usuarios.Items.Add(nombre);
							}
						}
					}

				}
				// Clearing the selection and the password means every login needs a fresh pick and
				// password.
				usuarios.SelectedIndex = -1;  
				contrasena.Text = "";
			}
			catch (Exception ex)
			{
				MostrarMensaje(ex.Message.ToString());
			}
		}
		protected override async void OnAppearing()
		{
			try
			{
				base.OnAppearing();
				usuarios.Items.Clear();
				await this.inicio(); 
			}
			catch
			{
				// Any exception from inicio, including ones that are not MySQL errors, ends the
				// process.
				Process.GetCurrentProcess().Kill();
			}
		}
		private void UsuariosPickerSelectedIndexChanged(object sender, EventArgs e)
		{
			// The check skips the reset to index -1, where SelectedItem is null, so focus moves to
			// the password only after a real pick.
			if (usuarios.SelectedItem is string)
			{
				contrasena.Focus();
			}
		}
		private void ImagenTapped(object sender, EventArgs e)
		{
			Launcher.OpenAsync(new System.Uri("https://www.company.example"));
		}
		protected override bool OnBackButtonPressed()
		{
			// En este ejemplo, estamos cerrando la aplicación cuando se presiona el botón de regreso
			Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
			return true;
		}
		private void ContrasenaEntryCompleted(object sender, EventArgs e)
		{
			// Invocar la función btlogin_Clicked pasando los mismos parámetros
			btlogin_Clicked(sender, e);
		}
		/// <summary>
		/// Also called from the password entry's Completed event. A login matches only a personal
		/// row that has this password and the same "first last" name as the picked item.
		/// </summary>
		private void btlogin_Clicked(object sender, EventArgs e)
		{
			try
			{
				if(usuarios.SelectedItem== null || string.IsNullOrWhiteSpace(contrasena.Text))
				{
					MostrarMensaje("Debe seleccionar un usuario y/o ingresar la contraseña");
					return;
				}

				using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
				{
					connection.Open();
					query = "SELECT nomcedula, CONCAT(nomnombre, ' ', nomapellido) AS nombre FROM personal WHERE nomseguro = @clave AND CONCAT(nomnombre, ' ', nomapellido) = @nombre";
					using (MySqlCommand command = new MySqlCommand(query, connection))
					{
						command.Parameters.AddWithValue("@clave", contrasena.Text);
						command.Parameters.AddWithValue("@nombre", usuarios.SelectedItem?.ToString());
						using (MySqlDataReader reader = command.ExecuteReader())
							while (reader.Read())
							{
								Funciones.ci = reader.GetString(0);
								try
								{
									// A new GUID is made on each login and written as the serial
									// for the ci in the entry, which replaces the earlier serial;
									// if this step fails, the error is shown but the login still
									// goes ahead.
									string codigo = System.Guid.NewGuid().ToString();
									SecureStorage.SetAsync("DeviceId", codigo);

									using (MySqlConnection connection2 = new MySqlConnection(Funciones.connectionStringAux))
									{
										connection2.Open();			
										MySqlCommand command2 = new MySqlCommand("UPDATE settingsapp SET serial = @serial WHERE ci = @cedula", connection2);
										command2.Parameters.AddWithValue("@serial", codigo);
										command2.Parameters.AddWithValue("@cedula", cedula.Text);
										command2.ExecuteNonQuery();
									}
								}
								catch (Exception ex)
								{
									MostrarMensaje(ex.Message.ToString());
								}
								// Column 1 holds the concatenated name of the matched user.
								MostrarMensajeTemporal("Usuario: " + reader.GetString(1) + " Ingreso Exitoso");
								Navigation.PushAsync(new Seleccionar());
								contrasena.Text = "";
								// Returning on the first match means the failure toast below
								// appears only when no row matched.
								return;
							}
					}
				}
				MostrarMensajeTemporal("Error en Credenciales");
			}
			catch (Exception ex)
			{
				MostrarMensaje(ex.Message.ToString());
			}
		}
        /// <summary>
        /// Callers do not wait for this alert, so their code keeps running while it is on screen.
        /// </summary>
        private async void MostrarMensaje(string mensaje)
		{
			await DisplayAlert("Inicio Sesion", mensaje, "Cerrar");
		}
		private void MostrarMensajeTemporal(string mensaje)
		{
			Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
		}
	}
}

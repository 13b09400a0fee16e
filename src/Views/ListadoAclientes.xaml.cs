/*
 * Lists client notes from MySQL and lets the user add a note or search by name. The page's
 * BindingContext switches between VMListadoAclientes for the full list and VMBusquedaAclientes for
 * a search, and the search button's icon records which mode is active. A new note is inserted with
 * an empty detail, its generated id goes into Funciones.idac, and then MostraAcliente is pushed to
 * show it. Both back paths ask for confirmation before the page is popped.
 */
using ValraTra.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MySqlConnector;

namespace ValraTra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListadoaClientes : ContentPage
	{
		/// <summary>
		/// Holds the SQL text that btnuevo sets just before it builds its command.
		/// </summary>
		string query;
		public ListadoaClientes ()
		{
			InitializeComponent ();
		}
		/// <summary>
		/// Reads the rows each time the page shows, so a note made or saved meanwhile is listed; a
		/// search shown stays a search, as its button's icon says.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
            BindingContext = BindingContext is VMBusquedaAclientes ? new VMBusquedaAclientes() : new VMListadoAclientes();
		}
		protected override bool OnBackButtonPressed()
		{
			ShowConfirmationDialog();
			// Returning true cancels the default back action, so the page is popped only when the
			// dialog is confirmed.
			return true;
		}
		private async void ShowConfirmationDialog()
		{
			bool answer = await DisplayAlert("Confirmación", "¿Seguro desea salir?", "Sí", "No");
			if (answer)
			{
				await Navigation.PopAsync();
			}
		}
		private async void btregresar(object sender, EventArgs e)
		{
			bool answer = await DisplayAlert("Confirmación", "¿Seguro desea salir?", "Sí", "No");
			if (answer)
			{
				await Navigation.PopAsync();
			}
		}
        string nuevonac = "";
        private async void btnuevo(object sender, EventArgs e)
        {
            try
            {
                nuevonac = await DisplayPromptAsync("Ingrese Nombre", "", "Aceptar", "Cancelar", null, -1, null, "");
                // The prompt gives null on Cancel and empty text on an empty accept, and both end
                // the handler before the database is opened.
                if (nuevonac == ""| nuevonac == null) { return; }
                using (MySqlConnection connection = new MySqlConnection(Funciones.connectionString))
				{
					connection.Open();
					// Names are stored in upper case, so "ana" and "Ana" both become "ANA".
					string nuevonacMayus = nuevonac.ToUpper();
					// Both statements run as one batch on the same connection, so LAST_INSERT_ID
					// returns the id this insert produced, and ExecuteScalar reads that single
					// value.
					query = @"INSERT INTO apuntesclientes(nombre,detalle) VALUES (@nombre,''); SELECT LAST_INSERT_ID();";                   
                    MySqlCommand command = new MySqlCommand(query, connection);
					command.Parameters.AddWithValue("@nombre", nuevonacMayus);
                    // The new id reaches MostraAcliente through Funciones.idac, so it must be set
                    // before the page is pushed.
                    Funciones.idac = Convert.ToString(command.ExecuteScalar());
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new MostraAcliente());

                }

            }
            catch (Exception ex)
            {
                // A MySQL duplicate-key error message contains "Duplicate entry" and is reported
                // as the client already existing; any other error shows its own message.
                if (ex.Message.Contains("Duplicate entry"))
                {
                    MostrarMensajeTemporal("Cliente ya existe");
                }
                else 
                {
                    MostrarMensajeTemporal(ex.Message.ToString());
                }
                
            }
        }
        /// <summary>
        /// Uses the Android toast API directly, so this call only works on Android.
        /// </summary>
        private void MostrarMensajeTemporal(string mensaje)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
        private async void btbuscar(object sender, EventArgs e)
        {
            try
            {
                // The refresh icon means a search is being shown, so a tap goes back to the full
                // list and restores the search icon without asking for a name.
                if (btnbuscar.ImageSource.ToString() == "Uri: https://app.example/valratrai/refrescar.png")
                {
                    BindingContext = new VMListadoAclientes();
                    UriImageSource uriImageSourceb = new UriImageSource
                    {
                        Uri = new Uri("https://app.example/valratrai/buscar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1)
                    };
                    btnbuscar.ImageSource = uriImageSourceb;
                    return;
                }
                // The term is passed through Funciones.nombrebuscarac, which has to be set before
                // VMBusquedaAclientes is created; a cancelled or empty prompt leaves both the list
                // and the icon unchanged.
                Funciones.nombrebuscarac = await DisplayPromptAsync("Ingrese Nombre a Buscar", "", "Aceptar", "Cancelar", null, -1, null, "");
                if (string.IsNullOrEmpty(Funciones.nombrebuscarac))return; 
                BindingContext = new VMBusquedaAclientes();
                UriImageSource uriImageSource = new UriImageSource
                {
                    Uri = new Uri("https://app.example/valratrai/refrescar.png"),
                    CachingEnabled = true,
                    CacheValidity = TimeSpan.FromDays(1)
                };
                // The refresh icon now marks search mode, which the next tap on this button
                // checks.
                btnbuscar.ImageSource = uriImageSource;
            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
          
        }
    }
}

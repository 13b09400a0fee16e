using MySqlConnector;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValraTra.ViewModels;
using System.Text.RegularExpressions;

namespace ValraTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Clientes : ContentPage
    {
        string query;
        /// <summary>
        /// "05" is the type code for a 10-digit cedula; btnuevo sets "04" for a 13-digit RUC.
        /// </summary>
        string tipoid = "05";
        string nuevonac = "";

        public Clientes()
        {
            InitializeComponent();
            BindingContext = new VMClientes();
        }
        /// <summary>
        /// Returning true stops the default back navigation. The invoice screen is pushed instead,
        /// with vieneCliInv marking that it was reached from here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            Funciones.vieneCliInv = "SI";
            Navigation.PushAsync(new FacturaVenta());
            return true;
        }
        private async void btregresar(object sender, EventArgs e)
        {
            Funciones.vieneCliInv = "SI";
            await Application.Current.MainPage.Navigation.PushAsync(new FacturaVenta());
        }
        static bool EsCorreoValido(string correo)
        {
            // Patrón de expresión regular para un correo electrónico
            string patron = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$";

            // Verificar si el correo coincide con el patrón
            return Regex.IsMatch(correo, patron);
        }
        // Función para validar si una cadena es un número válido
        static bool EsCedulaValida(string cedula)
        {
            // Verificar que la cédula tenga exactamente 10 dígitos
            if (Regex.IsMatch(cedula, @"^\d{10}$"))
            {
                // Realizar la validación mediante algoritmo específico para cédulas de Ecuador
                return ValidarCedula(cedula);
            }
            else
            {
                return false;
            }
        }

        // Función auxiliar para sumar los dígitos de un número
        static int SumarDigitos(int numero)
        {
            int suma = 0;
            while (numero > 0)
            {
                suma += numero % 10;
                numero /= 10;
            }
            return suma;
        }

        // Función para realizar la validación de una cédula mediante algoritmo específico
        static bool ValidarCedula(string cedula)
        {
            int total = 0;
            // The tenth digit is the check digit. The first nine alternate weights 2,1,2,1…, and
            // doubled values above 9 have their digits summed (e.g. 6*2=12 gives 3).
            int digitoVerificador = int.Parse(cedula[9].ToString());

            for (int i = 0; i < 9; i++)
            {
                int digito = int.Parse(cedula[i].ToString());

                // Aplicar la regla de validación
                total += (i % 2 == 0) ? SumarDigitos(digito * 2) : digito;
            }

            // Calcular el dígito verificador
            int resultado = ((total / 10 + 1) * 10) - total;

            // Verificar si el dígito verificador es igual al valor obtenido
            return resultado == digitoVerificador || (resultado == 10 && digitoVerificador == 0);
        }

        // Función para validar si una cadena es un número válido de RUC de Ecuador
        static bool EsRucValido(string ruc)
        {
            // Verificar que el RUC tenga exactamente 13 dígitos
            if (Regex.IsMatch(ruc, @"^\d{13}$"))
            {
                // Realizar la validación mediante algoritmo específico para RUC de Ecuador
                return ValidarRuc(ruc);
            }
            else
            {
                return false;
            }
        }

        // Función para realizar la validación de un RUC mediante algoritmo específico
        static bool ValidarRuc(string ruc)
        {
            // A natural person's RUC (third digit below 6) is the cedula followed by 001, so the
            // cedula rule checks its first ten digits.
            if (ruc[2] < '6')
            {
                return ValidarCedula(ruc);
            }
            int total = 0;
            // A company's check digit is at index 9 after nine weighted digits; a public entity's
            // (third digit 6) is at index 8 after eight.
            bool publica = ruc[2] == '6';
            int digitoVerificador = int.Parse(ruc[publica ? 8 : 9].ToString());
            int[] coeficientes = publica ? new[] { 3, 2, 7, 6, 5, 4, 3, 2 } : new[] { 4, 3, 2, 7, 6, 5, 4, 3, 2 };

            for (int i = 0; i < coeficientes.Length; i++)
            {
                int digito = int.Parse(ruc[i].ToString());

                // Aplicar el coeficiente correspondiente
                total += digito * coeficientes[i];
            }

            // Obtener el residuo de la división total/11
            int residuo = total % 11;

            // Calcular el dígito verificador esperado
            int digitoVerificadorEsperado = (residuo == 0) ? 0 : 11 - residuo;

            // Verificar si el dígito verificador es igual al valor obtenido
            return digitoVerificadorEsperado == digitoVerificador || (digitoVerificadorEsperado == 10 && digitoVerificador == 0);
        }
        private async void btnuevo(object sender, EventArgs e)
        {
            try
            {
                // Pedir el nuevo id
                string nuevoid = await DisplayPromptAsync("Ingrese Nuevo CI/RUC", "", "Aceptar", "Cancelar");
                // A cancelled prompt returns null and an empty entry returns "". Either one ends
                // registration without saving.
                if (nuevoid == "" | nuevoid == null)
                {
                    return;
                }
                // The length alone decides which checksum applies. Only 10 or 13 digits are
                // accepted.
                if (nuevoid.Length == 10)
                {
                    if (!EsCedulaValida(nuevoid))
                    {
                        MostrarMensajeTemporal("Error en Cedula");
                        return;
                    }
                }
                else
                {
                    if (nuevoid.Length == 13)
                    {
                        if (!EsRucValido(nuevoid))
                        {
                            MostrarMensajeTemporal("Error en RUC");
                            return;
                        }
                    }
                    else
                    {
                        MostrarMensajeTemporal("Error en Identificacion");
                        return;
                    }
                }
                // The existing-ID lookup runs before asking for the other fields, so the user does
                // not type them for a customer who already exists.
                using (MySqlConnection sqlConnection = new MySqlConnection(Funciones.connectionString))
                {
                    sqlConnection.Open();
                    query = "SELECT fanombre from faclientes where facicli=@id ";
                    MySqlCommand consulta = new MySqlCommand(query, sqlConnection);
                    consulta.Parameters.AddWithValue("@id", nuevoid);
                    using (MySqlDataReader reader = consulta.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            MostrarMensajeTemporal("Cliente Ya Existe " + reader.GetString(0));
                            return;
                        }
                    }
                }

                // Pedir el nuevo nombre
                string nuevonombre = (await DisplayPromptAsync("Ingrese Nombre", "", "Aceptar", "Cancelar", keyboard: Keyboard.Text))?.ToUpper();
                if (nuevonombre == "" | nuevonombre == null)
                {
                    return;
                }

                // Pedir la nueva direccion
                string nuevadireccion = (await DisplayPromptAsync("Ingrese Direccion", "", "Aceptar", "Cancelar"))?.ToUpper();
                if (nuevadireccion == "" | nuevadireccion == null)
                {
                    return;
                }

                // Pedir el nuevo telefono
                string nuevofono = await DisplayPromptAsync("Ingrese Telefono", "", "Aceptar", "Cancelar", keyboard: Keyboard.Numeric);
                if (nuevofono == "" | nuevofono == null)
                {
                    return;
                }

                //Pedir el nuevo correo validado*
                string nuevocorreo;
                // Keeps asking until the address matches the pattern. Cancelling or an empty entry
                // aborts the whole registration.
                while (true)
                {
                    nuevocorreo = (await DisplayPromptAsync("Ingrese Correo", "", "Aceptar", "Cancelar", keyboard: Keyboard.Email))?.ToLower();
                    if (nuevocorreo == "" | nuevocorreo == null)
                    {
                        return;
                    }
                    if (EsCorreoValido(nuevocorreo))
                    {
                        break;
                    }
                    else
                    {
                        await DisplayAlert("Error", "Correo no válido. Por favor, ingrese un correo válido.", "Aceptar");
                    }
                }

                // The type code must follow the validated length: 13 digits gives "04", 10 digits
                // gives "05".
                if (nuevoid.Length == 13)
                {
                    tipoid = "04";
                }
                if (nuevoid.Length == 10)
                {
                    tipoid = "05";
                }

                // Guardar nuevo cliente
                using (MySqlConnection sqlConnection = new MySqlConnection(Funciones.connectionString))
                {
                    sqlConnection.Open();
                    query = "INSERT INTO faclientes(facicli,fanombre,fadireccion,facorreo,faciudad,fatipoid,fatelefono) VALUES (@id,@nombre,@direccion,@correo,@ciudad,@tipoid,@fono)";
                    MySqlCommand comando = new MySqlCommand(query, sqlConnection);
                    comando.Parameters.AddWithValue("@id", nuevoid);
                    comando.Parameters.AddWithValue("@nombre", nuevonombre);
                    comando.Parameters.AddWithValue("@direccion", nuevadireccion);
                    comando.Parameters.AddWithValue("@correo", nuevocorreo);
                    // Every customer created here gets this fixed city.
                    comando.Parameters.AddWithValue("@ciudad", "CUENCA");
                    comando.Parameters.AddWithValue("@tipoid", tipoid);
                    comando.Parameters.AddWithValue("@fono", nuevofono);
                    comando.ExecuteNonQuery();
                    MostrarMensajeTemporal("Guardado Exitoso");
                }
                // The new ID is stored before navigating, so the invoice screen can pick up this
                // customer.
                Funciones.idcliente = nuevoid;
                Funciones.vieneCliInv = "SI";
                await Application.Current.MainPage.Navigation.PushAsync(new FacturaVenta());

            }
            catch (Exception ex)
            {
                // Covers the server rejecting the insert as a duplicate, for example when the same
                // ID is saved between the lookup and the insert.
                if (ex.Message.Contains("Duplicate entry"))
                {
                    MostrarMensajeTemporal("Cliente ya existe");
                    return;
                }
                else
                {
                    MostrarMensajeTemporal(ex.Message.ToString());
                }
            }
        }
        void MostrarMensajeTemporal(string mensaje)
        {
            // Uses the Android toast API directly, so this page only works on Android.
            Android.Widget.Toast.MakeText(Android.App.Application.Context, mensaje, Android.Widget.ToastLength.Short).Show();
        }
        private async void btbuscar(object sender, EventArgs e)
        {
            try
            {
                // The button's current image stores whether a search is showing. This text must
                // exactly match the ToString form of the refresh Uri set below, or the page never
                // returns to the full list.
                if (btnbuscar.ImageSource.ToString() == "Uri: https://cdn.example/app/refrescar.png") // refresca orden
                {
                    BindingContext = new VMClientes();
                    UriImageSource imgBuscar = new UriImageSource
                    {
                        Uri = new Uri("https://cdn.example/app/buscar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1)
                    };
                    btnbuscar.ImageSource = imgBuscar;
                }
                else
                {
                    Funciones.nombrebuscarc = await DisplayPromptAsync("Ingrese Nombre a Buscar", "", "Aceptar", "Cancelar");

                    // A cancelled or empty entry keeps the current list and icon. The name is shared
                    // through Funciones for VMBusquedaCliente to read.
                    if (string.IsNullOrEmpty(Funciones.nombrebuscarc))
                    {
                        return;
                    }
                    BindingContext = new VMBusquedaCliente();

                    UriImageSource imgRefrescar = new UriImageSource
                    {
                        Uri = new Uri("https://cdn.example/app/refrescar.png"),
                        CachingEnabled = true,
                        CacheValidity = TimeSpan.FromDays(1)
                    };
                    btnbuscar.ImageSource = imgRefrescar;
                }


            }
            catch (Exception ex)
            {
                MostrarMensajeTemporal(ex.Message.ToString());
            }
        }

    }
}

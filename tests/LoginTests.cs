/*
 * Covers the login screen that Movil.Nuevo starts on, and the menu that Movil.EnMenu reaches. The
 * tests check what start-up sets in Funciones, and the messages for each wrong cedula, user or
 * password. A successful first login stores a device id on disk, and a later start reads it back
 * and skips the login screen. The last test taps each menu button in turn and expects the page
 * paired with it. Commands given as bare words, such as Cerrar, answer the dialog that is open at
 * that moment.
 */
using System.IO;
using ValraTra.Views;
using Xunit;

namespace ValraTra.Tests
{
    public class LoginTests
    {
        [Fact]
        public void Inicio_muestra_Login_y_hace_ping_a_127()
        {
            var movil = Movil.Nuevo();
            Assert.IsType<Login>(movil.Pagina);
            Assert.Contains("== Inicio Sesion (Login) ==", movil.Todo);
            Assert.Equal("127.0.0.1", Funciones.ipPrincipal);
            Assert.Equal(1, Funciones.ipConexion);
            Assert.Contains("Server=127.0.0.1;", Funciones.connectionStringAux);
        }

        [Fact]
        public void Primer_ingreso_guarda_el_id_y_abre_Seleccionar()
        {
            var movil = Movil.Nuevo();
            // The user list only fills after the cedula is entered, so the pick must come after
            // that enter.
            var salida = movil.Ejecutar("type cedula 0102030405", "enter cedula", "pick usuarios Demo Usuario", "type contrasena demo123", "enter contrasena");
            Assert.Contains("[toast] Usuario: Demo Usuario Ingreso Exitoso", salida);
            Assert.IsType<Seleccionar>(movil.Pagina);
            // The harness keeps secure storage as a file under Datos, holding one DeviceId line.
            var guardado = File.ReadAllText(Path.Combine(movil.Datos, "securestorage")).Trim();
            // The stored id must equal the serial column that settingsapp holds for the test
            // cedula.
            Assert.Equal(guardado, "DeviceId=" + Movil.Valor("SELECT serial FROM settingsapp WHERE ci=@ci", ("@ci", Movil.Cedula)));
            // A successful login switches Funciones.connectionString to the harness database.
            Assert.Equal(Movil.Conexion, Funciones.connectionString);
        }

        [Fact]
        public void Mensajes_de_cedula_usuario_y_contrasena()
        {
            var movil = Movil.Nuevo();
            Assert.Contains("[alerta] Inicio Sesion: No existe usuario.", movil.Ejecutar("type cedula 0999999999", "enter cedula"));
            // Cerrar dismisses the alert before the valid cedula is tried.
            movil.Ejecutar("Cerrar", "type cedula 0102030405", "enter cedula");
            // A password alone, with no user picked, is refused with the same message as a missing
            // password.
            Assert.Contains("Debe seleccionar un usuario y/o ingresar la contraseña", movil.Ejecutar("type contrasena demo123", "tap btlogin"));
            movil.Ejecutar("Cerrar", "pick usuarios Demo Usuario");
            // A password made only of spaces counts as empty.
            Assert.Contains("Debe seleccionar un usuario y/o ingresar la contraseña", movil.Ejecutar("type contrasena  ", "tap btlogin"));
            // A wrong password gives a toast and leaves the app on Login.
            Assert.Contains("[toast] Error en Credenciales", movil.Ejecutar("Cerrar", "type contrasena otra", "enter contrasena"));
            Assert.IsType<Login>(movil.Pagina);
        }

        [Fact]
        public void Siguiente_inicio_ingresa_con_el_id_guardado()
        {
            // EnMenu starts after a stored id exists, so the app opens on Seleccionar and the
            // login header is never printed.
            var movil = Movil.EnMenu();
            Assert.IsType<Seleccionar>(movil.Pagina);
            Assert.Equal(Movil.Cedula, Funciones.ci);
            Assert.DoesNotContain("Inicio Sesion (Login) ==", movil.Todo);
        }

        [Fact]
        public void La_imagen_abre_el_sitio_y_atras_cierra_la_app()
        {
            var movil = Movil.Nuevo();
            Assert.Contains("[abre] https://www.company.example/", movil.Ejecutar("tap imagen"));
            movil.Ejecutar("back");
            // Back on the login page ends the app and does not navigate.
            Assert.True(movil.Telefono.Terminado);
        }

        [Fact]
        public void Seleccionar_abre_cada_pagina_de_su_lista()
        {
            var movil = Movil.EnMenu();
            var botones = new (string, System.Type)[]
            {
                ("bthoja", typeof(HojaServicioTecnico)), ("btlistadohst", typeof(ListadoHST)), ("btcotizacion", typeof(Cotizacion)),
                ("btlistadocotizacion", typeof(ListadoCotizacion)), ("btapuntes", typeof(ListadoaClientes)), ("btfactura", typeof(FacturaVenta)),
                ("btmenuventa", typeof(MenuVenta)), ("btlistadode", typeof(ListadoDE)), ("btinventario", typeof(InventarioP)),
                ("btconsolidacion", typeof(Consolidacion)), ("btitems", typeof(LoginPage)),
            };
            // Each button is tapped from Seleccionar; popping afterwards returns there before the
            // next tap.
            foreach (var (boton, pagina) in botones)
            {
                movil.Ejecutar("tap " + boton);
                Assert.IsType(pagina, movil.Pagina);
                movil.Telefono.Navegacion.PopAsync();
            }
            // No error, alert or toast may appear anywhere in the whole transcript, not just in
            // the last output.
            Assert.DoesNotContain("[error]", movil.Todo);
            Assert.DoesNotContain("[alerta]", movil.Todo);
            Assert.DoesNotContain("[toast]", movil.Todo);
        }
    }
}

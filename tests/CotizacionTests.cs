/*
 * Covers the quotation form, its photo evidence, its listing and its detail page. New quotations
 * are checked field by field before any insert. Photos wait in per-quotation folders under
 * Movil.Imagenes until the save puts at most six into the row, and the detail page reads the
 * stored photo columns back as tabs. Several tests end by pointing Funciones.connectionString at
 * an unreachable server to reach the alert paths.
 */
using System.IO;
using ValraTra.Views;
using Xunit;

namespace ValraTra.Tests
{
    public class CotizacionTests
    {
        /// <summary>
        /// One completed quotation with estado 1, where only the second and fifth photo columns are
        /// filled.
        /// </summary>
        const string Cotizacion = "INSERT INTO cotizacion (nombre,fecha,ubicacion,detalle,whatsapp,ci,estado,foto2,foto5) "
            + "VALUES ('PEDRO','2026-03-02 11:05','Azogues','Techo','0991234567','0102030405',1,X'01',X'02');";
        /// <summary>
        /// The full form. Tests that open the page themselves run it from index 1, which skips the
        /// tap.
        /// </summary>
        static readonly string[] Formulario = { "tap btcotizacion", "type nombre Pedro", "type whatsapp 0991234567", "type ubica Azogues", "type detalle Techo" };

        [Fact]
        public void Nueva_cotizacion_valida_en_orden()
        {
            var movil = Movil.EnMenu();
            // With an empty table the form proposes id 1.
            Assert.Contains("  id: 1\n", movil.Ejecutar("tap btcotizacion"));
            // The checks run in a fixed order and stop at the first gap: client, WhatsApp, its ten
            // digits, location, then detail.
            Assert.Contains("[toast] No Hay Cliente", movil.Ejecutar("tap btnguardar"));
            Assert.Contains("[toast] No Hay Whatsapp", movil.Ejecutar("type nombre Pedro", "tap btnguardar"));
            Assert.Contains("[toast] Whatsapp tiene que ser 10 dígitos", movil.Ejecutar("type whatsapp 099-12a3", "tap btnguardar"));
            // The WhatsApp field keeps digits only, so 099-12a3 becomes 099123 and fails the
            // length check.
            Assert.Contains("whatsapp: 099123\n", movil.Ejecutar("show"));
            Assert.Contains("[toast] No Hay Ubicación", movil.Ejecutar("type whatsapp 0991234567", "tap btnguardar"));
            Assert.Contains("[toast] No Hay Detalle", movil.Ejecutar("type ubica Azogues", "tap btnguardar"));
            Assert.Equal(0L, Movil.Numero("SELECT COUNT(*) FROM cotizacion"));
        }

        [Fact]
        public void Guardar_inserta_bloquea_y_lleva_a_lo_sumo_seis_fotos_a_la_fila_guardada()
        {
            // Inserting id 1 and then deleting it leaves the table empty but pushes the next
            // generated id to 2. The proposed id and the saved id therefore differ.
            var movil = Movil.EnMenu("INSERT INTO cotizacion (id,nombre,fecha,ubicacion,detalle,whatsapp,ci) VALUES (1,'A',NOW(),'U','D','0990000000','x');DELETE FROM cotizacion;");
            movil.Ejecutar("tap btcotizacion");
            // An earlier visit left a photo under the id that the save gets.
            File.Copy(Movil.Foto(), Directory.CreateDirectory(Movil.Imagenes + "/C2").FullName + "/vieja.jpg");
            // Seven photos are added while the form still shows its proposed id.
            for (int i = 0; i < 7; i++) movil.Ejecutar("tap btnevidencia", "1", Movil.Foto());
            movil.Ejecutar(Formulario[1..]);
            Assert.Contains("[alerta] Cotizacion: Guardado Exitoso", movil.Ejecutar("tap btnguardar", "Cerrar", "Cerrar"));
            // The ci value is never typed on the form, yet it is stored with the row.
            Assert.Equal("PEDRO|0991234567|0102030405", Movil.Valor("SELECT CONCAT(nombre,'|',whatsapp,'|',ci) FROM cotizacion"));
            // Only six photo columns exist, and all of them are filled on row 2 even though more
            // photos were gathered.
            Assert.Equal(6L, Movil.Numero("SELECT (foto1 IS NOT NULL)+(foto2 IS NOT NULL)+(foto3 IS NOT NULL)+(foto4 IS NOT NULL)+(foto5 IS NOT NULL)+(foto6 IS NOT NULL) FROM cotizacion WHERE id=2"));
            var salida = movil.Ejecutar("show");
            // After saving, the form shows the stored id, disables saving and offers WhatsApp.
            Assert.Contains("  id: 2\n", salida);
            Assert.Contains("btnguardar: Guardar (desactivado)", salida);
            Assert.Contains("btnwhatsapp: WhatsApp\n", salida);
        }

        [Fact]
        public void Evidencia_al_crear_se_cuenta_se_ve_y_se_borra()
        {
            var movil = Movil.EnMenu();
            // The named gallery option and option 1 each add one photo to the folder for id 1.
            movil.Ejecutar("tap btcotizacion", "tap btnevidencia", "Seleccionar Foto", Movil.Foto(), "tap btnevidencia", "1", Movil.Foto());
            Assert.Equal(2, Directory.GetFiles(Movil.Imagenes + "/C1").Length);
            Assert.Contains("numeroevidencia: 2", movil.Ejecutar("show"));
            movil.Ejecutar("tap numeroevidencia");
            Assert.IsType<MostrarEvidenciaCotizacion>(movil.Pagina);
            // Deleting the second photo with confirmation and going back leaves one file.
            movil.Ejecutar("tap 2", "Sí", "back");
            Assert.Single(Directory.GetFiles(Movil.Imagenes + "/C1"));
        }

        [Fact]
        public void WhatsApp_va_al_telefono_de_la_empresa()
        {
            var movil = Movil.EnMenu();
            movil.Ejecutar(Formulario);
            var salida = movil.Ejecutar("tap btnguardar", "Cerrar", "tap btnwhatsapp");
            // The message goes to a fixed number, not the typed one. The typed number appears in
            // the body as the client phone.
            Assert.Contains("[abre] https://wa.me/593990000000?text=Solicitud%20de%20Cotizacion%0A%0A", salida);
            Assert.Contains("%2ATelefonoCliente%3A%200991234567", salida);
            Funciones.connectionString = Movil.SinServidor;
            // With the server unreachable, the error is an alert titled Cotizacion.
            Assert.Contains("[alerta] Cotizacion: Unable to connect", movil.Ejecutar("tap btnwhatsapp"));
        }

        [Fact]
        public void Listado_abre_MostrarCotizacion_con_estado_y_fotos()
        {
            var movil = Movil.EnMenu("INSERT INTO cotizacion (nombre,fecha,ubicacion,detalle,whatsapp,ci) "
                + "SELECT CONCAT('C',seq),NOW(),'U','D','0990000000','0102030405' FROM seq_1_to_20;" + Cotizacion);
            // Twenty-one rows exist but only twenty are listed. The seeded quotation was inserted
            // last and is listed first.
            Assert.Matches("lista: lista de 20\n    1. \\d+ \\| 02-03-2026 11:05 \\| PEDRO", movil.Ejecutar("tap btlistadocotizacion"));
            var salida = movil.Ejecutar("select lista 1");
            Assert.IsType<MostrarCotizacion>(movil.Pagina);
            // Estado 1 is shown as Realizado, and the evidence count is the number of non-null
            // photo columns.
            foreach (var campo in new[] { "lbfecha: 02-03-2026 11:05", "nombre: PEDRO", "ubica: Azogues", "fono: 0991234567", "detalle: Techo", "estado: Realizado", "numeroevidencia: 2" })
                Assert.Contains(campo, salida);
        }

        [Fact]
        public void MostrarCotizacion_edita_envia_muestra_fotos_y_regresa()
        {
            var movil = Movil.EnMenu(Cotizacion);
            movil.Ejecutar("tap btlistadocotizacion", "select lista 1");
            // Editing saves the detail in place, and the list shows the change after going back.
            Assert.Contains("[toast] Guardado OK", movil.Ejecutar("type detalle Techo y paredes", "tap btneditar"));
            Assert.Equal("Techo y paredes", Movil.Valor("SELECT detalle FROM cotizacion"));
            Assert.Contains("[abre] https://wa.me/593990000000?text=", movil.Ejecutar("tap btnwhatsapp"));
            // There is one tab per non-null photo column, named after that column, with the first
            // tab selected.
            Assert.Contains("pestaña 1: Foto 2 * imagen\n  pestaña 2: Foto 5 imagen\n", movil.Ejecutar("tap btnevidencia"));
            Assert.Contains("| Techo y paredes |", movil.Ejecutar("back", "tap btnregresar"));
            Assert.IsType<ListadoCotizacion>(movil.Pagina);
            movil.Ejecutar("select lista 1");
            Funciones.connectionString = Movil.SinServidor;
            // Cerrar dismisses the first alert before the second action runs.
            Assert.Contains("[alerta] Cotizacion: Unable to connect", movil.Ejecutar("tap btneditar"));
            Assert.Contains("[alerta] Cotizacion: Unable to connect", movil.Ejecutar("Cerrar", "tap btnwhatsapp"));
        }

        [Fact]
        public void Evidencia_no_abre_sin_fotos()
        {
            // With every photo column null, the evidence button leaves the current page open.
            var movil = Movil.EnMenu(Cotizacion + "UPDATE cotizacion SET foto2=NULL, foto5=NULL;");
            movil.Ejecutar("tap btlistadocotizacion", "select lista 1", "tap btnevidencia");
            Assert.IsType<MostrarCotizacion>(movil.Pagina);
        }
    }
}

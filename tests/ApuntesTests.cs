/*
 * Drives the notes screens through the Movil harness. Each test seeds the apuntesclientes table
 * with SQL, taps into the notes list from the menu, and asserts on the transcript that Ejecutar
 * returns and on rows read back with Numero and Valor. Steps given to one Ejecutar call run in
 * order, so a prompt answer must come right after the tap that raises it.
 */
using ValraTra.Views;
using Xunit;

namespace ValraTra.Tests
{
    public class ApuntesTests
    {
        /// <summary>
        /// Two notes, where the first gets id 1. The four backslashes become two in the C# string
        /// and one after the SQL string escape, so the stored detail holds a literal backslash-n
        /// rather than a line break.
        /// </summary>
        const string Apuntes = "INSERT INTO apuntesclientes (nombre,detalle,fechacreacion,fechamodificacion) VALUES "
            + "('LUIS',NULL,'2026-01-01 08:00','2026-02-01 09:00'),('ANA','linea1\\\\nlinea2','2026-01-03 08:00','2026-01-04 09:00');";

        [Fact]
        public void Listado_por_nombre_con_fechas_abre_la_nota()
        {
            var movil = Movil.EnMenu(Apuntes);
            var salida = movil.Ejecutar("tap btapuntes");
            // The list sorts by name, not by id, so the row inserted second comes first. Dates
            // show as day-month-year with hours and minutes.
            Assert.Contains("1. ANA | 03-01-2026 08:00 | 04-01-2026 09:00\n", salida);
            Assert.Contains("2. LUIS | 01-01-2026 08:00 | 01-02-2026 09:00\n", salida);
            // Position 2 is the row with id 1. Its null detail still prints the two-space gap
            // before the read-only marker.
            salida = movil.Ejecutar("select lista 2");
            Assert.IsType<MostraAcliente>(movil.Pagina);
            foreach (var campo in new[] { "id: 1", "nombre: LUIS", "fcreacion: 01-01-2026 08:00", "fmodificacione: 01-02-2026 09:00", "detalleac:  (solo lectura)" })
                Assert.Contains(campo, salida);
        }

        [Fact]
        public void El_detalle_convierte_la_barra_n_en_saltos()
        {
            var movil = Movil.EnMenu(Apuntes);
            // The stored backslash-n is turned into a real line break only when the note is shown.
            Assert.Contains("detalleac: linea1\nlinea2 (solo lectura)", movil.Ejecutar("tap btapuntes", "select lista 1"));
        }

        [Fact]
        public void Buscar_y_refrescar()
        {
            var movil = Movil.EnMenu(Apuntes);
            // Cancelling the search prompt, or answering it with an empty string, leaves the
            // button on its search icon and the list unfiltered.
            movil.Ejecutar("tap btapuntes", "tap btnbuscar", "Cancelar", "tap btnbuscar", "");
            Assert.Contains("btnbuscar: Uri: https://app.example/valratrai/buscar.png\n", movil.Ejecutar("show"));
            // A filter narrows the list to matching names and switches the icon to refresh. The
            // filter survives opening a note and going back, and a tap on refresh restores both
            // rows.
            var salida = movil.Ejecutar("tap btnbuscar", "lu", "show");
            Assert.Contains("btnbuscar: Uri: https://app.example/valratrai/refrescar.png", salida);
            Assert.Contains("lista: lista de 1\n    1. LUIS |", salida);
            salida = movil.Ejecutar("select lista 1", "tap btnregresar");
            Assert.Contains("btnbuscar: Uri: https://app.example/valratrai/refrescar.png\n", salida);
            Assert.Contains("lista: lista de 1\n    1. LUIS |", salida);
            Assert.Contains("lista: lista de 2", movil.Ejecutar("tap btnbuscar", "show"));
        }

        [Fact]
        public void Nueva_nota_en_mayusculas_y_nombre_repetido()
        {
            var movil = Movil.EnMenu(Apuntes);
            // The typed name is stored upper-cased and opens the new note directly. Back on the
            // list it sorts third.
            movil.Ejecutar("tap btapuntes", "tap btnnuevo", "Rosa Vega");
            Assert.IsType<MostraAcliente>(movil.Pagina);
            Assert.Contains("nombre: ROSA VEGA", movil.Ejecutar("show"));
            Assert.Contains("    3. ROSA VEGA |", movil.Ejecutar("tap btnregresar"));
            // The duplicate check matches the lower-case entry against the stored upper-case name,
            // so no insert happens and the count stays 3.
            Assert.Contains("[toast] Cliente ya existe", movil.Ejecutar("tap btnnuevo", "luis"));
            Assert.Equal(3L, Movil.Numero("SELECT COUNT(*) FROM apuntesclientes"));
        }

        [Fact]
        public void Editar_marca_la_hora_escanea_y_guarda()
        {
            var movil = Movil.EnMenu(Apuntes);
            // The first edit tap opens the detail for editing and appends a time stamp between
            // asterisk markers, set off by blank lines. Because the stored detail is null, only
            // the blank lines come before it.
            movil.Ejecutar("tap btapuntes", "select lista 2", "tap edit");
            var salida = movil.Ejecutar("show");
            Assert.Matches("detalleac: \n\n\\*\\*\\*\\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d\\*\\*\\*\n\n", salida);
            Assert.Contains("edit: Uri: https://media.example/valratrai/guardar.png", salida);
            // A scan result is appended to the detail. An empty scan only shows a toast.
            Assert.Contains("[toast] Escaneo cancelado o fallido.", movil.Ejecutar("tap btqr", "SN-1", "tap btqr", ""));
            // The second edit tap saves. The detail then ends with the scanned text, the
            // modification time moves past the seeded one, and scanning is disabled.
            movil.Ejecutar("tap edit");
            Assert.Matches("^\n\n\\*\\*\\*.*\\*\\*\\*\n\nSN-1$", (string)Movil.Valor("SELECT detalle FROM apuntesclientes WHERE id=1"));
            Assert.Equal(1L, Movil.Numero("SELECT fechamodificacion > '2026-02-01 09:00' FROM apuntesclientes WHERE id=1"));
            Assert.Contains("[desactivado] btqr", movil.Ejecutar("tap btqr"));
        }

        [Fact]
        public void WhatsApp_solo_con_diez_digitos()
        {
            var movil = Movil.EnMenu(Apuntes);
            movil.Ejecutar("tap btapuntes", "select lista 2");
            // A number shorter than ten digits opens nothing. A ten-digit number drops its leading
            // zero behind the 593 prefix, and the message text is percent-encoded.
            Assert.DoesNotContain("[abre]", movil.Ejecutar("tap btnwhatsapp", "12345"));
            Assert.Contains("[abre] https://wa.me/593991234567?text=ApunteCliente%0A%0A%2AID%3A%201%0A%2ANombre%3A%20LUIS", movil.Ejecutar("tap btnwhatsapp", "0991234567"));
        }

        [Fact]
        public void Atras_pregunta_y_vuelve_a_Seleccionar()
        {
            var movil = Movil.EnMenu();
            // Going back from the notes list asks for confirmation, and answering yes returns to
            // Seleccionar.
            Assert.Contains("[alerta] Confirmación: ¿Seguro desea salir?", movil.Ejecutar("tap btapuntes", "back"));
            movil.Ejecutar("Sí");
            Assert.IsType<Seleccionar>(movil.Pagina);
        }
    }
}

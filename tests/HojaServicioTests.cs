/*
 * Covers the technical service sheet: its creation form with validation, signature, selfie, photo
 * evidence and scanned materials, its listing, and the MostrarHST detail page. A sheet row is
 * first inserted either by the save, which needs a signature, or by the selfie, which does not.
 * Photos wait in a per-id folder under Movil.Imagenes, and the save puts at most five into the
 * row. Tests needing an existing sheet seed it with SQL, and some end by pointing
 * Funciones.connectionString at an unreachable server.
 */
using System;
using System.IO;
using ValraTra.Views;
using Xunit;

namespace ValraTra.Tests
{
    public class HojaServicioTests
    {
        /// <summary>
        /// A completed sheet with estado 1, a signature text, a lower-case signer name and a
        /// responsibility photo, where only foto1 and foto3 are filled.
        /// </summary>
        const string Hoja = "INSERT INTO trabajos (nombre,fecha,ubicacion,descripcion,materiales,observaciones,horae,horas,ci,estado,firma,nombrefirma,fotoresponsabilidad,foto1,foto3) "
            + "VALUES ('ANA','2026-05-01 09:30','Loja','Cambio','Cable','Listo','08:15','10:45','0102030405',1,'iVBORw0KGgo=','maria lopez',X'FFD8',X'01',X'02');";
        /// <summary>
        /// Everything except the times and the signature. Running it from index 1 skips opening the
        /// page.
        /// </summary>
        static readonly string[] Formulario = { "tap bthoja", "type nombre Juan", "type ubica Cuenca", "type descripcion Revision", "type obs Ninguna" };

        [Fact]
        public void Nueva_hoja_valida_en_orden_y_pide_firma()
        {
            var movil = Movil.EnMenu();
            var salida = movil.Ejecutar("tap bthoja");
            Assert.Contains("  id: 1", salida);
            // The page date is UTC shifted back five hours, in the runtime culture's short date
            // format.
            Assert.Contains("  lbfecha: " + DateTime.UtcNow.AddHours(-5).ToString("d"), salida);
            // Validation stops at the first gap: client, location, description, observations, then
            // the signature. Nothing is inserted along the way.
            Assert.Contains("[toast] No Hay Cliente", movil.Ejecutar("tap btnguardar"));
            Assert.Contains("[toast] No Hay Ubicación", movil.Ejecutar("type nombre Juan", "tap btnguardar"));
            Assert.Contains("[toast] No Hay Descripción", movil.Ejecutar("type ubica Cuenca", "tap btnguardar"));
            Assert.Contains("[toast] No Hay Observaciones", movil.Ejecutar("type descripcion D", "tap btnguardar"));
            Assert.Contains("[toast] No hay firma", movil.Ejecutar("type obs O", "tap btnguardar"));
            Assert.Equal(0L, Movil.Numero("SELECT COUNT(*) FROM trabajos"));
        }

        [Fact]
        public void El_siguiente_id_es_el_mayor_mas_uno()
        {
            var movil = Movil.EnMenu("INSERT INTO trabajos (id,nombre,fecha,ubicacion,descripcion,materiales,observaciones,horae,horas,ci) VALUES (41,'A',NOW(),'U','D','','O','08:00','09:00','x');");
            // The proposed id is the highest stored id plus one, 41 + 1 = 42, not a count of rows.
            Assert.Contains("  id: 42", movil.Ejecutar("tap bthoja"));
        }

        [Fact]
        public void Guardar_con_firma_inserta_la_hoja_y_bloquea()
        {
            var movil = Movil.EnMenu();
            movil.Ejecutar(Formulario);
            // Both times come from pickers. The signer name is asked for before the signature is
            // drawn between two points.
            movil.Ejecutar("time horaEntradaPicker 08:30", "time horaSalidaPicker 10:15", "tap btnfirma", "jose lopez", "sign firma 1,1 20,10");
            var salida = movil.Ejecutar("tap btnguardar", "Cerrar");
            Assert.Contains("[alerta] HojaServicioTecnico: Guardado Exitoso", salida);
            // The drawn signature is stored as base64 text, and the test checks the first four
            // decoded bytes.
            var firma = Convert.FromBase64String((string)Movil.Valor("SELECT firma FROM trabajos WHERE id=1"));
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, firma[..4]);
            // The typed signer name is stored with each word capitalized.
            Assert.Equal("Jose Lopez", Movil.Valor("SELECT nombrefirma FROM trabajos WHERE id=1"));
            // Picker times are stored with seconds, and ci is filled even though it was never
            // typed.
            Assert.Equal("08:30:00|10:15:00|0102030405", Movil.Valor("SELECT CONCAT(horae,'|',horas,'|',ci) FROM trabajos WHERE id=1"));
            salida = movil.Ejecutar("show");
            // After saving, the whole form grid and the save button are disabled and WhatsApp is
            // offered.
            Assert.Contains("btnguardar: Guardar (desactivado)", salida);
            Assert.Contains("contentGrid: Grid (desactivado)", salida);
            Assert.Contains("btnwhatsapp: WhatsApp\n", salida);
        }

        [Fact]
        public void Selfie_inserta_sin_firma_y_guarda_la_foto()
        {
            var movil = Movil.EnMenu();
            movil.Ejecutar(Formulario);
            // The selfie asks for the responsible person's name, uses the front camera and inserts
            // the sheet by itself.
            var salida = movil.Ejecutar("tap btnselfie", "ana ruiz", Movil.Foto());
            Assert.Contains("[camara Front]", salida);
            // The row exists with its photo bytes and a null signature, and a copy of the photo
            // sits in the FR folder for id 1.
            Assert.Equal(9L, Movil.Numero("SELECT LENGTH(fotoresponsabilidad) FROM trabajos WHERE id=1 AND firma IS NULL"));
            Assert.True(File.Exists(Movil.Imagenes + "/FR1/fr.jpg"));
        }

        [Fact]
        public void Evidencia_por_camara_y_galeria_se_cuenta_se_ve_y_se_borra()
        {
            var movil = Movil.EnMenu();
            // The named camera option and option 2 each add one photo, and the temp folder used
            // along the way is removed.
            movil.Ejecutar("tap bthoja", "tap btnevidencia", "Tomar Foto", Movil.Foto(), "tap btnevidencia", "2", Movil.Foto("g.jpg"));
            Assert.Equal(2, Directory.GetFiles(Movil.Imagenes + "/E1").Length);
            Assert.False(Directory.Exists(Movil.Imagenes + "/temp"));
            var salida = movil.Ejecutar("show", "tap numeroevidencia");
            Assert.Contains("numeroevidencia: 2", salida);
            Assert.IsType<MostrarEvidencia>(movil.Pagina);
            // Deleting the first photo with confirmation and going back brings the count down to
            // 1.
            movil.Ejecutar("tap 1", "Sí", "back");
            Assert.Single(Directory.GetFiles(Movil.Imagenes + "/E1"));
            Assert.Contains("numeroevidencia: 1", movil.Ejecutar("show"));
        }

        [Fact]
        public void Guardar_lleva_a_lo_sumo_cinco_fotos_a_la_fila_guardada()
        {
            // The insert and delete leave the table empty but make the next generated id 2, while
            // the form proposes 1.
            var movil = Movil.EnMenu("INSERT INTO trabajos (id,nombre,fecha,ubicacion,descripcion,materiales,observaciones,horae,horas,ci) VALUES (1,'A',NOW(),'U','D','','O','08:00','09:00','x');DELETE FROM trabajos;");
            movil.Ejecutar("tap bthoja");
            // An earlier visit left a photo under the id that the save gets.
            File.Copy(Movil.Foto(), Directory.CreateDirectory(Movil.Imagenes + "/E2").FullName + "/vieja.jpg");
            // Six photos are added under the proposed id before the save.
            for (int i = 0; i < 6; i++) movil.Ejecutar("tap btnevidencia", "1", Movil.Foto());
            movil.Ejecutar(Formulario[1..]);
            movil.Ejecutar("tap btnfirma", "jose", "sign firma 1,1 5,5", "tap btnguardar", "Cerrar", "Cerrar");
            // Only five photo columns exist, and all are filled on the saved row 2. The form then
            // shows that id.
            Assert.Equal(5L, Movil.Numero("SELECT (foto1 IS NOT NULL)+(foto2 IS NOT NULL)+(foto3 IS NOT NULL)+(foto4 IS NOT NULL)+(foto5 IS NOT NULL) FROM trabajos WHERE id=2"));
            Assert.Contains("  id: 2\n", movil.Ejecutar("show"));
        }

        [Fact]
        public void Materiales_por_escaner()
        {
            var movil = Movil.EnMenu();
            // Each scan is added as a new line in the materials field, and an empty scan only
            // shows a toast.
            movil.Ejecutar("tap bthoja", "tap btnmateriales", "S1", "tap btnmateriales", "S2");
            Assert.Contains("mate: S1\nS2\n", movil.Ejecutar("show"));
            Assert.Contains("[toast] Escaneo cancelado o fallido.", movil.Ejecutar("tap btnmateriales", ""));
        }

        [Fact]
        public void WhatsApp_tras_guardar_solo_con_diez_digitos()
        {
            var movil = Movil.EnMenu();
            movil.Ejecutar(Formulario);
            movil.Ejecutar("tap btnfirma", "jose", "sign firma 1,1 5,5", "tap btnguardar", "Cerrar");
            // The client number is asked for at send time. Six digits open nothing, and ten digits
            // go out with the 593 prefix in place of the leading zero.
            Assert.DoesNotContain("[abre]", movil.Ejecutar("tap btnwhatsapp", "099123"));
            var salida = movil.Ejecutar("tap btnwhatsapp", "0991234567");
            Assert.Contains("[abre] https://wa.me/593991234567?text=Hoja%20Servicio%20T%C3%A9cnico%0A%0A%2AID%3A%201%0A", salida);
        }

        [Fact]
        public void Listado_de_las_20_mas_nuevas_abre_MostrarHST()
        {
            var movil = Movil.EnMenu("INSERT INTO trabajos (nombre,fecha,ubicacion,descripcion,materiales,observaciones,horae,horas,ci) "
                + "SELECT CONCAT('C',seq),NOW(),'U','D','','O','08:00','09:00','0102030405' FROM seq_1_to_20;" + Hoja);
            var salida = movil.Ejecutar("tap btlistadohst");
            // Twenty-one rows exist but only twenty are listed. The seeded sheet, inserted last,
            // comes first.
            Assert.Matches("lista: lista de 20\n    1. \\d+ \\| 01-05-2026 09:30 \\| ANA", salida);
            salida = movil.Ejecutar("select lista 1");
            Assert.IsType<MostrarHST>(movil.Pagina);
            // The stored lower-case signer name is shown capitalized, and a null observaciones2
            // shows a fixed placeholder.
            foreach (var campo in new[] { "nombre: ANA", "lbfecha: 01-05-2026 09:30", "ubica: Loja", "mate: Cable", "lbempresa: DALDAREN",
                "horaEntradaPicker: 08:15", "horaSalidaPicker: 10:45", "signatureimage: imagen\n", "foto: imagen\n", "lbfirma: Maria Lopez",
                "obs2: SIN OBSERVACIONES INTERNAS", "estado: Realizado", "lbresponsable: Demo Usuario", "numeroevidencia: 2" })
                Assert.Contains(campo, salida);
        }

        [Fact]
        public void MostrarHST_observaciones_internas_evidencia_whatsapp_y_regresar()
        {
            var movil = Movil.EnMenu(Hoja);
            movil.Ejecutar("tap btlistadohst", "select lista 1");
            // The internal observations prompt saves its answer straight to the row. The next
            // prompt shows the current value in parentheses, and Cancelar changes nothing.
            Assert.Contains("[pregunta] Ingrese Observaciones Internas:  [", movil.Ejecutar("tap btnobservaciones2", "Revisar cable"));
            Assert.Equal("Revisar cable", Movil.Valor("SELECT observaciones2 FROM trabajos"));
            Assert.Contains("(Revisar cable) [", movil.Ejecutar("tap btnobservaciones2", "Cancelar"));
            Assert.Contains("[abre] https://wa.me/593991234567?text=", movil.Ejecutar("tap btnwhatsapp", "0991234567"));
            var salida = movil.Ejecutar("tap btnevidencia");
            // There is one tab per non-null photo column, with the first tab selected.
            Assert.Contains("pestaña 1: Foto 1 * imagen\n  pestaña 2: Foto 3 imagen\n", salida);
            movil.Ejecutar("back");
            Funciones.connectionString = Movil.SinServidor;
            // With the server unreachable, the observations tap raises an alert. Cerrar dismisses
            // it before going back to the listing.
            Assert.Contains("[alerta] HojaServicioTecnico: Unable to connect", movil.Ejecutar("tap btnobservaciones2"));
            movil.Ejecutar("Cerrar", "tap btnregresar");
            Assert.IsType<ListadoHST>(movil.Pagina);
        }
    }
}

/*
 * Exercises the sales pages (invoice, clients, inventory, table sales and the e-document listing)
 * against a database seeded with SQL. Each test passes Datos, sometimes with extra statements, to
 * Movil.EnMenu and starts on the menu. From there it taps into FacturaVenta or MenuVenta and runs
 * dialogs by giving their answers as bare commands. Results are checked two ways: in the page text
 * returned by Ejecutar, and straight from the tables through Movil.Valor and Movil.Numero. The
 * line tables are scoped to the logged-in cedula, so rows seeded for other users must never show.
 */
using System;
using ValraTra.Views;
using Xunit;

namespace ValraTra.Tests
{
    public class VentasTests
    {
        /// <summary>
        /// The seed data sets up the rest of the file. G1 carries a unit code, so the inventory
        /// lists it twice: once as a CAJA and once as G1U priced at 0.25. X1 is expected to be left
        /// out of the inventory list. There are two detail lines: the logged-in cedula owns 2 AGUA
        /// and 'otro' owns 9, so only the first shows on the invoice.
        /// </summary>
        const string Datos = "INSERT INTO unidades VALUES ('caja','CAJA','UNIDAD');"
            + "INSERT INTO invarticulos (codart,descripcion,precio,tipo,existencia,stock,inventario,unidad,codigounidad,descripcionunidad,pvpunidad) VALUES "
            + "('A1','AGUA',1.12,'NO',10,10,2,'unidad',NULL,NULL,0),('G1','GALLETAS',12,'SI',5,60,1,'caja','G1U','GALLETA UNIDAD',0.25),('X1','VIEJO',3,'SI',1,1,4,'unidad',NULL,NULL,0);"
            + "INSERT INTO faclientes VALUES ('0102030400','JUAN','CUENCA','j@x.com','CUENCA','05','099'),('0911111111','MARIA','QUITO','m@x.com','QUITO','05','098');"
            + "INSERT INTO fadetalleapp (codigo,descripcion,cantidad,valor,total,ci,tipoinv,iva0) VALUES ('A1','AGUA',2,1,2,'0102030405','inventario','NO'),('A1','AGUA',9,1,9,'otro','inventario','NO');";

        [Fact]
        public void FacturaVenta_desde_el_menu_sin_cliente_con_lineas_del_usuario()
        {
            var movil = Movil.EnMenu(Datos);
            var salida = movil.Ejecutar("tap btfactura");
            // With no client chosen yet, the client id renders empty.
            Assert.Contains("idcliente: \n", salida);
            // Only the user's own line counts: quantity 2 at 1 gives a total of 2.00, and the 9
            // owned by 'otro' is left out.
            Assert.Contains("lineas: lista de 1\n    1. A1 | AGUA | 2 | 1 | 2\n  total: Total: 2.00", salida);
            movil.Ejecutar("tap btnclientes");
            Assert.IsType<Clientes>(movil.Pagina);
            movil.Ejecutar("back", "tap btninventario");
            Assert.IsType<Inventario>(movil.Pagina);
            movil.Ejecutar("back", "tap btnregresar");
            Assert.IsType<Seleccionar>(movil.Pagina);
        }

        [Fact]
        public void Elegir_cliente_abre_la_factura_con_el_y_regresar_la_deja_igual()
        {
            var movil = Movil.EnMenu(Datos);
            // Clients are listed in id order, and each line shows id, name and email.
            Assert.Contains("1. 0102030400 | JUAN | j@x.com\n    2. 0911111111", movil.Ejecutar("tap btfactura", "tap btnclientes"));
            var salida = movil.Ejecutar("select lista 2");
            Assert.IsType<FacturaVenta>(movil.Pagina);
            // Selecting a client returns to the invoice and fills the id, name and email from that
            // row.
            Assert.Contains("idcliente: 0911111111\n  nombrecliente: MARIA\n  correocliente: m@x.com", salida);
            // Leaving Clients by back or by btnregresar keeps the client already chosen.
            Assert.Contains("nombrecliente: MARIA", movil.Ejecutar("tap btnclientes", "back"));
            Assert.Contains("nombrecliente: MARIA", movil.Ejecutar("tap btnclientes", "tap btnregresar"));
        }

        [Fact]
        public void Buscar_cliente_y_refrescar()
        {
            var movil = Movil.EnMenu(Datos);
            // The bare mar answers the search prompt; the lower-case term still matches MARIA.
            var salida = movil.Ejecutar("tap btfactura", "tap btnclientes", "tap btnbuscar", "mar", "show");
            // While a filter is active the search button shows the refresh icon, and tapping it
            // again clears the filter back to 2 clients.
            Assert.Contains("btnbuscar: Uri: https://cdn.example/app/refrescar.png", salida);
            Assert.Contains("lista: lista de 1\n    1. 0911111111", salida);
            Assert.Contains("lista: lista de 2", movil.Ejecutar("tap btnbuscar", "show"));
        }

        [Fact]
        public void Nuevo_cliente_valida_la_identificacion()
        {
            var movil = Movil.EnMenu(Datos);
            movil.Ejecutar("tap btfactura", "tap btnclientes");
            // Each identifier is checked before any other prompt: a bad 10-digit one fails as a
            // cedula, a bad 13-digit one as a RUC, any other length as an identification, and a
            // known one names the client who has it.
            Assert.Contains("[toast] Error en Cedula", movil.Ejecutar("tap btnnuevo", "1710034064"));
            Assert.Contains("[toast] Error en RUC", movil.Ejecutar("tap btnnuevo", "1790011675001"));
            Assert.Contains("[toast] Error en Identificacion", movil.Ejecutar("tap btnnuevo", "12345"));
            Assert.Contains("[toast] Cliente Ya Existe JUAN", movil.Ejecutar("tap btnnuevo", "0102030400"));
            // Cancelling at the prompt after the address saves nothing, so the count stays at the
            // 2 seeded clients.
            movil.Ejecutar("tap btnnuevo", "1710034065", "Pablo", "Sucre 1", "Cancelar");
            Assert.Equal(2L, Movil.Numero("SELECT COUNT(*) FROM faclientes"));
        }

        [Fact]
        public void Nuevo_cliente_con_cedula_y_correo_repreguntado()
        {
            var movil = Movil.EnMenu(Datos);
            movil.Ejecutar("tap btfactura", "tap btnclientes");
            // Answers follow the prompt order: id, name, address, phone, email. An invalid email
            // raises an alert, Aceptar closes it, and the email is asked again.
            var salida = movil.Ejecutar("tap btnnuevo", "1710034065", "Pablo Paz", "Sucre 1", "0991", "pablo@correo", "Aceptar", "Pablo@Correo.ec");
            Assert.Contains("[alerta] Error: Correo no válido.", salida);
            Assert.Contains("[toast] Guardado Exitoso", salida);
            Assert.IsType<FacturaVenta>(movil.Pagina);
            // Name and address are stored upper-cased and the email lower-cased.
            Assert.Contains("idcliente: 1710034065\n  nombrecliente: PABLO PAZ\n  correocliente: pablo@correo.ec", salida);
            // A cedula client gets type 05, and its city comes out as CUENCA although no city was
            // entered.
            Assert.Equal("SUCRE 1|CUENCA|05|0991", Movil.Valor("SELECT CONCAT(fadireccion,'|',faciudad,'|',fatipoid,'|',fatelefono) FROM faclientes WHERE facicli='1710034065'"));
        }

        [Fact]
        public void Nuevo_cliente_con_ruc_es_tipo_04()
        {
            var movil = Movil.EnMenu(Datos);
            // A 13-digit id passes RUC validation and is saved with type 04.
            movil.Ejecutar("tap btfactura", "tap btnclientes", "tap btnnuevo", "1790011674001", "Empresa", "Quito", "022", "ventas@empresa.com");
            Assert.Equal("04", Movil.Valor("SELECT fatipoid FROM faclientes WHERE facicli='1790011674001'"));
            // A natural person's RUC is the cedula and 001; a public entity's check digit is the ninth.
            movil.Ejecutar("tap btnclientes", "tap btnnuevo", "1710034065001", "Pablo", "Cuenca", "099", "p@x.com");
            movil.Ejecutar("tap btnclientes", "tap btnnuevo", "1760013210001", "Servicio", "Quito", "02", "s@x.gob.ec");
            Assert.Equal(2L, Movil.Numero("SELECT COUNT(*) FROM faclientes WHERE facicli IN ('1710034065001','1760013210001') AND fatipoid='04'"));
        }

        [Fact]
        public void Inventario_divide_por_unidad_y_busca()
        {
            var movil = Movil.EnMenu(Datos);
            // Cancelling the search prompt keeps the full list and raises no toast.
            var salida = movil.Ejecutar("tap btfactura", "tap btninventario", "tap btnbuscar", "Cancelar", "show");
            Assert.DoesNotContain("[toast]", salida);
            Assert.Contains("btnbuscar: Uri: https://assets.example/icons/buscar.png", salida);
            // Each line shows code, description, unit, stock and price. For the G1U row, the unit
            // comes from the unidades table and the stock from the stock column, not from
            // existencia.
            Assert.Contains("lista: lista de 3\n    1. A1 | AGUA | unidad | 10 | 1.12\n"
                + "    2. G1 | GALLETAS | CAJA | 5 | 12\n    3. G1U | GALLETA UNIDAD | UNIDAD | 60 | 0.25\n", salida);
            // a1 matches the code A1 whatever the case.
            salida = movil.Ejecutar("tap btnbuscar", "a1", "show");
            Assert.Contains("lista: lista de 1\n    1. A1 |", salida);
            Assert.Contains("btnbuscar: Uri: https://assets.example/icons/refrescar.png", salida);
            Assert.Contains("lista: lista de 3", movil.Ejecutar("tap btnbuscar", "show"));
        }

        [Fact]
        public void Elegir_articulo_agrega_o_incrementa_la_linea()
        {
            // Clearing fadetalleapp makes the invoice start with no lines.
            var movil = Movil.EnMenu(Datos + "DELETE FROM fadetalleapp;");
            movil.Ejecutar("tap btfactura", "tap btninventario");
            Assert.Contains("[toast] Item: AGUA Agreado", movil.Ejecutar("select lista 1"));
            // Picking G1U twice raises its quantity to 2 on one line, 2 x 0.25 = 0.5. Lines keep
            // the order in which they were first added.
            movil.Ejecutar("select lista 3", "select lista 3", "select lista 2");
            var salida = movil.Ejecutar("back");
            Assert.IsType<FacturaVenta>(movil.Pagina);
            Assert.Contains("1. A1 | AGUA | 1 | 1 | 1\n", salida);
            Assert.Contains("2. G1U | GALLETA UNIDAD | 2 | 0.25 | 0.5\n", salida);
            // The total sums the line totals: 1 + 0.5 + 12 = 13.50.
            Assert.Contains("3. G1 | GALLETAS | 1 | 12 | 12\n  total: Total: 13.50", salida);
            movil.Ejecutar("tap btninventario");
            Funciones.connectionString = Movil.SinServidor;
            // A failed connection is reported as a toast with the driver's message.
            Assert.Contains("[toast] Unable to connect", movil.Ejecutar("select lista 1"));
        }

        [Fact]
        public void MenuVenta_agrega_a_la_mesa_y_al_salir_vuelve_a_la_factura()
        {
            var movil = Movil.EnMenu(Datos + "INSERT INTO medetalle (medid,medcodart,meddescripcion,medcantidad,medsubtotal,medvalor,medtipo) VALUES (3,'Z','SOPA',1,2.5,2.5,'SI');");
            // Entering table 3 loads that table's seeded medetalle row as the page's lines.
            Assert.Contains("lineas: lista de 1\n    1. Z | SOPA | 1 | 2.5 | 2.5", movil.Ejecutar("tap btmenuventa", "type mesa 3", "enter mesa", "show"));
            // Added from MenuVenta, the item goes into medetalle, and back returns to MenuVenta.
            movil.Ejecutar("tap btninventario", "select lista 1");
            var salida = movil.Ejecutar("back");
            Assert.IsType<MenuVenta>(movil.Pagina);
            // 2.5 for SOPA plus 1 for AGUA gives 3.50.
            Assert.Contains("2. A1 | AGUA | 1 | 1 | 1\n  total: Total: 3.50", salida);
            movil.Ejecutar("tap btnregresar", "tap btfactura", "tap btninventario", "select lista 1");
            // Added from the invoice, AGUA goes to fadetalleapp. The table keeps its 2 rows, and
            // the user's seeded AGUA line grows from 2 to 3.
            Assert.Equal(2L, Movil.Numero("SELECT COUNT(*) FROM medetalle"));
            Assert.Equal(3L, Movil.Numero("SELECT cantidad FROM fadetalleapp WHERE ci='0102030405'"));
        }

        [Fact]
        public void ListadoDE_del_dia_de_otra_fecha_y_por_numero()
        {
            // The sequence table inserts invoices 1 to 21 dated now, and one more invoice is
            // inserted on a fixed other day.
            var movil = Movil.EnMenu(Datos + "INSERT INTO facabecera SELECT seq, NOW(), seq, '0102030400', CONCAT('CLAVE',seq) FROM seq_1_to_21;"
                + "INSERT INTO facabecera VALUES (30,'2026-01-02 10:00',3,'0911111111','CLAVE30');");
            var salida = movil.Ejecutar("tap btlistadode");
            Assert.Contains("fecha: " + DateTime.Today.ToString("yyyy-MM-dd"), salida);
            // The day's list is cut to 20 rows with the highest number first, so invoice 1 is left
            // out.
            Assert.Contains("lista: lista de 20\n    1. 21 | " + DateTime.Now.ToString("dd-MM-yyyy"), salida);
            // Picking the other day lists only invoice 30, with the client name and email joined
            // from faclientes.
            Assert.Contains("lista: lista de 1\n    1. 30 | 02-01-2026 10:00 | MARIA | m@x.com | 3 | CLAVE30", movil.Ejecutar("date fecha 2026-01-02", "show"));
            // Searching by number finds one invoice whatever its date.
            Assert.Contains("lista: lista de 1\n    1. 7 |", movil.Ejecutar("tap btnbuscar", "7", "show"));
        }
    }
}

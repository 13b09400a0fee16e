/*
 * Exercises the inventory and consolidation back-office pages. Each test seeds the article, menu
 * and quantity tables, walks list, search, create, edit and disable flows, and checks both the
 * transcript and the database. Articles and menus share one code space, and a menu button slot is
 * held only by an enabled menu. One test points Funciones.connectionString at an unreachable
 * server to drive the error paths.
 */
using Xunit;

namespace ValraTra.Tests
{
    public class BackOfficeTests
    {
        /// <summary>
        /// Four articles, one with inventario 4, which the pages treat as disabled. Two menus, only
        /// M1 enabled. M1's components point at P1 and at Q1U, the unit code of Q1.
        /// </summary>
        const string Datos = "INSERT INTO invarticulos (codart,descripcion,precio,tipo,existencia,stock,inventario,unidad,codigounidad,descripcionunidad,pvpunidad) VALUES "
            + "('P1','PAN',0.5,'NO',40,40,2,'unidad',NULL,NULL,0),('A1','AGUA',1.12,'NO',10,10,1,'unidad',NULL,NULL,0),('Q1','QUESO',8,'SI',2,2,1,'caja','Q1U','QUESO TAJADA',0.4),('X1','VIEJO',3,'SI',1,1,4,'unidad',NULL,NULL,0);"
            + "INSERT INTO menu VALUES ('M1','COMBO',5,'b2','Combo','NO','SI'),('M0','ANTIGUO',1,'b1','Ant','NO','NO');"
            + "INSERT INTO mcantidades (codigoinv,codigomenu,cantidad) VALUES ('P1','M1',2),('Q1U','M1',3);";

        [Fact]
        public void InventarioP_lista_busca_con_inhabilitados_y_recarga()
        {
            var movil = Movil.EnMenu(Datos);
            var salida = movil.Ejecutar("tap btinventario");
            // Disabled articles are left out and the rest sort by code, so X1 is missing from the
            // three rows.
            Assert.Contains("lvdetalle: lista de 3\n    1. A1 | AGUA | NO | 1.12 | 10\n    2. P1 |", salida);
            // Search also matches disabled articles. A second tap on the button reloads the full
            // list.
            salida = movil.Ejecutar("tap btnbuscar", "vie", "show");
            Assert.Contains("lvdetalle: lista de 1\n    1. X1 |", salida);
            Assert.Contains("lvdetalle: lista de 3", movil.Ejecutar("tap btnbuscar", "show"));
        }

        [Fact]
        public void InventarioP_crear_filtra_decimales_y_choca_con_el_menu()
        {
            var movil = Movil.EnMenu(Datos);
            // Price input keeps digits and only the first decimal point, so 1a.2.5 becomes 1.25.
            // Stock keeps digits only, so 3,5 becomes 35.
            var salida = movil.Ejecutar("tap btinventario", "tap btcre", "type pvp 1a.2.5", "type stock 3,5", "show");
            Assert.Contains("pestaña 2:  *", salida);
            Assert.Contains("iva0: NO de [SI, NO]\n  pvp: 1.25\n  stock: 35\n  estado: Habilitado de [Habilitado]", salida);
            // With only the code filled in, the save is refused.
            Assert.Contains("[toast] Ingrese Todos los Campos", movil.Ejecutar("type codigo l1", "tap btguardar"));
            // A code already used by a menu is refused on the inventory side too.
            Assert.Contains("[toast] Codigo YA Existe en Consolidacion", movil.Ejecutar("type descripcion Leche", "type codigo M1", "tap btguardar"));
            // A lone point passes the field filter. The database rejects it, and its message is
            // shown as the toast.
            Assert.Contains("[toast] Incorrect double value: '.'", movil.Ejecutar("type pvp .", "type codigo l1", "tap btguardar", "Sí"));
            movil.Ejecutar("type pvp 1.25");
            salida = movil.Ejecutar("type codigo l1", "tap btguardar", "Sí");
            Assert.Contains("[toast] Creacion OK", salida);
            // Code and description are stored upper-cased. Existencia and stock both take the
            // typed stock, and a new article gets inventario 2 and category app.
            Assert.Equal("LECHE|1.25|NO|35|35|2|unidad|app", Movil.Valor("SELECT CONCAT_WS('|',descripcion,precio,tipo,existencia,stock,inventario,unidad,categoria) FROM invarticulos WHERE codart='L1'"));
            Assert.Contains("lvdetalle: lista de 4", movil.Ejecutar("show"));
        }

        [Fact]
        public void InventarioP_editar_e_inhabilitar()
        {
            var movil = Movil.EnMenu(Datos);
            var salida = movil.Ejecutar("tap btinventario", "select lvdetalle 2", "tap btneditarinv", "show");
            Assert.Contains("codigo: P1 (solo lectura)\n  descripcion: PAN\n  iva0: NO de [SI, NO]\n  pvp: 0.5\n  stock: 40\n  estado: Habilitado", salida);
            // Choosing Inhabilitado while editing stores inventario 4, the same value the disable
            // button writes.
            salida = movil.Ejecutar("type pvp 0.6", "pick estado Inhabilitado", "tap btguardar", "Sí");
            Assert.Contains("¿Seguro desea MODIFICAR? Codigo: P1", salida);
            Assert.Contains("[toast] Modificacion OK", salida);
            Assert.Equal("0.6|4", Movil.Valor("SELECT CONCAT_WS('|',precio,inventario) FROM invarticulos WHERE codart='P1'"));
            // Once P1 is hidden, position 1 is A1. Disabling A1 leaves Q1 as the only listed
            // article, yet search still finds A1.
            movil.Ejecutar("select lvdetalle 1", "tap btninha", "Sí");
            Assert.Equal(4L, Movil.Numero("SELECT inventario FROM invarticulos WHERE codart='A1'"));
            Assert.Contains("lvdetalle: lista de 1\n    1. Q1 |", movil.Ejecutar("show"));
            Assert.Contains("1. A1 | AGUA", movil.Ejecutar("tap btnbuscar", "agua", "show"));
        }

        [Fact]
        public void Consolidacion_lista_busca_y_muestra_componentes()
        {
            var movil = Movil.EnMenu(Datos);
            var salida = movil.Ejecutar("tap btconsolidacion");
            // Only enabled menus are listed by default, while search also returns the disabled M0.
            Assert.Contains("lvdetalle: lista de 1\n    1. M1 | COMBO | 5 | b2 |", salida);
            Assert.Contains("lvdetalle: lista de 2\n    1. M0 |", movil.Ejecutar("tap btnbuscar", "m", "show"));
            movil.Ejecutar("tap btnbuscar");
            salida = movil.Ejecutar("select lvdetalle 1", "show");
            // Each component line shows the menu name, the article name and the quantity. The Q1U
            // line takes its name from Q1's unit description.
            Assert.Contains("lvinv: lista de 2\n    1. COMBO | PAN | 2\n    2. COMBO | QUESO TAJADA | 3", salida);
        }

        [Fact]
        public void Consolidacion_crear_valida_campos_boton_y_codigo()
        {
            var movil = Movil.EnMenu(Datos);
            // Without a button slot chosen, the save is refused.
            var salida = movil.Ejecutar("tap btconsolidacion", "tap btncrear", "type codigo m5", "type descripcion Desayuno", "type pvp 4.5", "type nboton Desay", "tap btguardar");
            Assert.Contains("[toast] Ingrese Todos los Campos", salida);
            // Slot b2 is held by the enabled M1. Slot b1 is accepted because its only holder, M0,
            // is disabled.
            Assert.Contains("[toast] Boton Ocupado", movil.Ejecutar("pick botonapp b2", "tap btguardar"));
            salida = movil.Ejecutar("pick botonapp b1", "tap btguardar", "Sí", "show");
            Assert.Contains("[toast] Creacion OK", salida);
            // After creation the component buttons appear, and the menu is stored upper-cased and
            // enabled.
            Assert.Contains("bteditarc: Cantidad\n  bteliminari: Eliminar\n  btadicionari: Adicionar\n", salida);
            Assert.Equal("DESAYUNO|4.5|b1|SI", Movil.Valor("SELECT CONCAT_WS('|',descripcion,pvp,botonapp,habilitado) FROM menu WHERE codigo='M5'"));
            // Reusing code M1 fails only after the confirmation, with a different toast than the
            // inventory page shows.
            Assert.Contains("[toast] Codigo YA Existe", movil.Ejecutar("tap btncrear", "type codigo M1", "type descripcion Otro", "type pvp 1", "type nboton O", "pick botonapp b9", "tap btguardar", "Sí"));
        }

        [Fact]
        public void Consolidacion_componentes_agregar_cantidad_y_quitar()
        {
            var movil = Movil.EnMenu(Datos);
            var salida = movil.Ejecutar("tap btconsolidacion", "select lvdetalle 1", "tap btneditar", "show");
            Assert.Contains("pestaña 3: Detalle *", salida);
            Assert.Contains("codigo: M1 (solo lectura)", salida);
            Assert.Contains("lvinvcon: lista de 2\n    1. COMBO | PAN | P1 | 2", salida);
            // The first inventory row, A1, is added with quantity 1, and adding it again is
            // refused.
            Assert.Contains("[toast] Item Agregado", movil.Ejecutar("select lvdetalleinv 1", "tap btadicionari", "Sí"));
            Assert.Contains("[toast] Itema ya es parte de consolidacion", movil.Ejecutar("select lvdetalleinv 1", "tap btadicionari"));
            Assert.Equal(1L, Movil.Numero("SELECT cantidad FROM mcantidades WHERE codigoinv='A1' AND codigomenu='M1'"));
            // The quantity prompt takes positive whole numbers. Zero gives a toast, and
            // non-numeric text gives an alert that must be dismissed with Aceptar.
            Assert.Contains("[toast] Cantidad Actualizada", movil.Ejecutar("select lvinvcon 1", "tap bteditarc", "4", "Sí"));
            Assert.Contains("[toast] Error en Cantidad", movil.Ejecutar("select lvinvcon 1", "tap bteditarc", "0"));
            Assert.Contains("[alerta] Error: Ingrese una cantidad numérica válida.", movil.Ejecutar("select lvinvcon 1", "tap bteditarc", "dos"));
            Assert.Equal(4L, Movil.Numero("SELECT cantidad FROM mcantidades WHERE codigoinv='A1'"));
            // With A1 added it is component row 1, so row 1 is the one changed above and removed
            // here.
            Assert.Contains("[toast] Item Eliminado", movil.Ejecutar("Aceptar", "select lvinvcon 2", "select lvinvcon 1", "tap bteliminari", "Sí"));
            Assert.Equal(0L, Movil.Numero("SELECT COUNT(*) FROM mcantidades WHERE codigoinv='A1'"));
            // From here on every database call fails, and both quantity changes and additions
            // report the connection error as a toast.
            Funciones.connectionString = Movil.SinServidor;
            Assert.Contains("[toast] Unable to connect", movil.Ejecutar("select lvinvcon 1", "tap bteditarc", "5", "Sí"));
            Assert.Contains("[toast] Unable to connect", movil.Ejecutar("select lvdetalleinv 2", "tap btadicionari"));
        }

        [Fact]
        public void Consolidacion_inhabilitar_libera_el_boton()
        {
            var movil = Movil.EnMenu(Datos);
            // Disabling M1 frees slot b2, so a new menu can take it.
            Assert.Contains("[toast] Consolidacion Inhabilitada", movil.Ejecutar("tap btconsolidacion", "select lvdetalle 1", "tap btninhabilitar", "Sí"));
            Assert.Equal("NO", Movil.Valor("SELECT habilitado FROM menu WHERE codigo='M1'"));
            Assert.Contains("[toast] Creacion OK", movil.Ejecutar("tap btncrear", "type codigo M7", "type descripcion Otro", "type pvp 1", "type nboton O", "pick botonapp b2", "tap btguardar", "Sí"));
        }
    }
}

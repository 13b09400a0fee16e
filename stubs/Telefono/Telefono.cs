// The stand-in phone (stand-in for the Android device and the Forms renderer): it starts the real
// App headless, prints the shown page, every toast, dialog and opened address, and takes one typed
// command a line. A pending dialog, camera, gallery or scanner takes the next line as its answer.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SignaturePad.Forms;
using Stubs;
using ValraTra;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telefono
{
    public class Telefono
    {
        static Telefono actual;
        static readonly object suscriptor = new object();

        static Telefono()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(suscriptor, Page.AlertSignalName, (p, a) => actual.Alerta(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(suscriptor, Page.PromptSignalName, (p, a) => actual.Pregunta(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(suscriptor, Page.ActionSheetSignalName, (p, a) => actual.Opciones(a));
        }

        readonly TextWriter salida;
        readonly Bucle bucle = new Bucle();
        readonly Queue<Action<string>> respuestas = new Queue<Action<string>>();
        Page mostrada;

        public bool Terminado { get; private set; }
        public App App { get; private set; }
        public NavigationPage Navegacion => (NavigationPage)App.MainPage;
        public Page Pagina => Navegacion.CurrentPage;

        /// <summary>Starts the app; datos is the phone's private folder (secure storage).</summary>
        public Telefono(TextWriter salida, string datos)
        {
            this.salida = salida;
            actual = this;
            Dispositivo.Datos = datos;
            Dispositivo.Mostrar = Imprimir;
            Dispositivo.Preguntar = PreguntarLinea;
            Dispositivo.Terminar = () => Terminado = true;
            Device.PlatformServices = new Plataforma(bucle);
            DependencyService.Register<ISystemResourcesProvider, Recursos>();
            EnBucle(() =>
            {
                App = new App();
                Application.Current = App;
                App.SendStart();
                Navegacion.IsPlatformEnabled = true;
                // Appearing and Disappearing are raised here from the NavigationPage's push and
                // pop events instead of by a renderer, so a modal push raises neither.
                Navegacion.Pushed += (s, e) => { mostrada?.SendDisappearing(); Aparecer(e.Page); };
                Navegacion.Popped += (s, e) => { e.Page.SendDisappearing(); Aparecer(Pagina); };
                Aparecer(Pagina);
            });
        }

        void Aparecer(Page pagina)
        {
            mostrada = pagina;
            pagina.IsPlatformEnabled = true;
            pagina.SendAppearing();
        }

        void Imprimir(string texto) => salida.WriteLine(texto);

        /// <summary>Runs one input line: the answer to a pending question, or a command.</summary>
        public void Ejecutar(string linea)
        {
            Imprimir("> " + linea);
            EnBucle(() =>
            {
                if (respuestas.Count > 0)
                    respuestas.Dequeue()(linea);
                else
                    Comando(linea.Trim());
            });
        }

        void EnBucle(Action accion)
        {
            var anterior = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(bucle);
            try
            {
                bucle.Post(_ => accion(), null);
                bucle.Vaciar();
                if (App != null && Pagina != null && Pagina != mostradaImpresa)
                    Mostrar();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(anterior);
            }
        }

        Page mostradaImpresa;

        // ---- questions ----

        Task<string> PreguntarLinea(string pregunta)
        {
            Imprimir(pregunta);
            var respuesta = new TaskCompletionSource<string>();
            respuestas.Enqueue(l => respuesta.SetResult(l));
            return respuesta.Task;
        }

        void Alerta(AlertArguments a)
        {
            Imprimir("[alerta] " + a.Title + ": " + a.Message + " [" + string.Join("/", new[] { a.Accept, a.Cancel }.Where(b => b != null)) + "]");
            respuestas.Enqueue(l => a.SetResult(a.Accept != null && Igual(l, a.Accept)));
        }

        void Pregunta(PromptArguments a)
        {
            Imprimir("[pregunta] " + a.Title + ": " + a.Message + (string.IsNullOrEmpty(a.InitialValue) ? "" : " (" + a.InitialValue + ")") + " [" + a.Accept + "/" + a.Cancel + "]");
            // The prompt's Keyboard setting is not applied, so a numeric prompt can be answered
            // with letters. Typing the cancel label gives null, as a device's cancel button does.
            respuestas.Enqueue(l => a.SetResult(Igual(l, a.Cancel) ? null : l));
        }

        void Opciones(ActionSheetArguments a)
        {
            var botones = a.Buttons.ToList();
            Imprimir("[opciones] " + a.Title + ": " + string.Join(" ", botones.Select((b, i) => (i + 1) + ") " + b)) + " [" + a.Cancel + "]");
            // A line that is not a button number is returned exactly as typed, which a device
            // sheet never does; it gives only a button's text or the cancel text.
            respuestas.Enqueue(l => a.SetResult(int.TryParse(l, out int n) && n >= 1 && n <= botones.Count ? botones[n - 1] : l));
        }

        static bool Igual(string a, string b) => string.Compare(a?.Trim(), b, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0;

        // ---- commands ----

        void Comando(string linea)
        {
            var partes = linea.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length == 0) return;
            string orden = partes[0], nombre = partes.Length > 1 ? partes[1] : "", resto = partes.Length > 2 ? partes[2] : "";
            switch (orden)
            {
                case "show": Mostrar(); return;
                case "back":
                    if (!Navegacion.SendBackButtonPressed()) Terminado = true;
                    return;
                case "quit": Terminado = true; return;
                case "tab":
                    var pestanas = (TabbedPage)Pagina;
                    pestanas.CurrentPage = pestanas.Children[int.Parse(nombre) - 1];
                    Imprimir("[pestaña] " + Titulo(pestanas.CurrentPage));
                    return;
            }
            var elemento = Buscar(nombre);
            if (elemento == null)
            {
                Imprimir("[no existe] " + nombre);
                return;
            }
            if (elemento is VisualElement visual && !Activo(visual))
            {
                Imprimir("[desactivado] " + nombre);
                return;
            }
            switch (orden)
            {
                case "tap":
                    // Only the click is sent; a touch on a device also raises Pressed and Released
                    // first.
                    if (elemento is Button boton) ((IButtonController)boton).SendClicked();
                    else if (!(elemento is View vista && Tocar(vista))) Imprimir("[no se puede tocar] " + nombre);
                    break;
                case "type":
                    if (elemento is InputView entrada && entrada.IsReadOnly) Imprimir("[solo lectura] " + nombre);
                    else
                    {
                        // Like a keyboard: the field is cleared, then each character is typed.
                        var campo = (InputView)elemento;
                        campo.Text = "";
                        foreach (char c in resto.Replace("\\n", Environment.NewLine)) campo.Text += c;
                    }
                    break;
                case "enter": ((IEntryController)elemento).SendCompleted(); break;
                case "pick":
                    var selector = (Picker)elemento;
                    var opciones = ((IEnumerable)selector.ItemsSource ?? selector.Items).Cast<object>().ToList();
                    int indice = opciones.FindIndex(o => Igual(o?.ToString(), resto));
                    if (indice < 0) Imprimir("[no existe] " + resto);
                    else selector.SelectedIndex = indice;
                    break;
                case "select":
                    // Like a tap on the row: its template's tap gesture if it has one, else the list's selection.
                    var fila = Filas(elemento).ElementAt(int.Parse(resto) - 1);
                    // The gesture goes to a fresh copy of the row built from the template, not to
                    // a row the list shows, so a handler that changes its sender changes nothing
                    // visible.
                    if (Vistas(Plantilla(elemento, fila)).OfType<View>().Any(Tocar)) break;
                    // Setting SelectedItem raises ItemSelected but never ItemTapped, and choosing
                    // the row already selected raises nothing. A device tap raises ItemTapped
                    // every time.
                    if (elemento is ListView lista) lista.SelectedItem = fila;
                    else ((SelectableItemsView)elemento).SelectedItem = fila;
                    break;
                case "time": ((TimePicker)elemento).Time = TimeSpan.Parse(resto, CultureInfo.InvariantCulture); break;
                case "date": ((DatePicker)elemento).Date = DateTime.ParseExact(resto, "yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                case "sign":
                    ((SignaturePadView)elemento).Trazos.Add(resto.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split(',')).Select(p => new Point(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture))).ToArray());
                    break;
                default: Imprimir("[orden desconocida] " + orden); break;
            }
        }

        /// <summary>Sends the view's tap gesture; false when it has none.</summary>
        static bool Tocar(View vista)
        {
            var toque = vista.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            toque?.SendTapped(vista);
            return toque != null;
        }

        static bool Activo(VisualElement elemento)
        {
            for (Element e = elemento; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled) return false;
            return true;
        }

        /// <summary>The page's named elements (the fields that its XAML made), in XAML order.</summary>
        IEnumerable<(string nombre, object elemento)> Nombrados(Page pagina) => pagina.GetType()
            .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Where(f => f.GetCustomAttribute<GeneratedCodeAttribute>() != null)
            .OrderBy(f => f.MetadataToken)
            .Select(f => (f.Name, f.GetValue(pagina)));

        /// <summary>A named element, or the photo view of an unnamed tab by its number.</summary>
        object Buscar(string nombre)
        {
            if (int.TryParse(nombre, out int n) && Pagina is TabbedPage pestanas && n >= 1 && n <= pestanas.Children.Count)
                return ((ContentPage)pestanas.Children[n - 1]).Content;
            return Nombrados(Pagina).FirstOrDefault(p => p.nombre == nombre).elemento;
        }

        static IEnumerable<object> Filas(object lista) =>
            ((lista as ItemsView<Cell>)?.ItemsSource ?? (lista as ItemsView)?.ItemsSource)?.Cast<object>() ?? Enumerable.Empty<object>();

        /// <summary>The row as the list's template makes it on a device, bound to the row.</summary>
        static Element Plantilla(object lista, object fila)
        {
            var contenido = (Element)((lista as ItemsView<Cell>)?.ItemTemplate ?? ((ItemsView)lista).ItemTemplate).CreateContent();
            contenido.BindingContext = fila;
            return contenido;
        }

        /// <summary>The element and all that it holds, in order.</summary>
        static IEnumerable<Element> Vistas(Element elemento) =>
            new[] { elemento }.Concat(((IElementController)elemento).LogicalChildren.SelectMany(Vistas));

        /// <summary>What a row shows: its template's texts.</summary>
        static string Fila(object lista, object fila) =>
            string.Join(" | ", Vistas(Plantilla(lista, fila)).OfType<Label>().Select(l => l.Text));

        // ---- printing ----

        public void Mostrar()
        {
            var pagina = Pagina;
            mostradaImpresa = pagina;
            Imprimir("== " + Titulo(pagina) + " (" + pagina.GetType().Name + ") ==");
            if (pagina is TabbedPage pestanas)
            {
                int i = 0;
                foreach (var hija in pestanas.Children)
                {
                    i++;
                    Imprimir("  pestaña " + i + ": " + Titulo(hija) + (hija == pestanas.CurrentPage ? " *" : "")
                        + (((ContentPage)hija).Content is Image foto ? " " + Describir(foto) : ""));
                }
            }
            foreach (var (nombre, elemento) in Nombrados(pagina))
                Imprimir("  " + nombre + ": " + Describir(elemento));
        }

        static string Titulo(Page pagina) => pagina.Title ?? "";

        static string Describir(object elemento)
        {
            string texto;
            switch (elemento)
            {
                case Label l: texto = l.Text; break;
                case InputView i: texto = i.Text + (i.IsReadOnly ? " (solo lectura)" : ""); break;
                case Button b: texto = b.Text ?? b.ImageSource?.ToString(); break;
                case Picker p: texto = p.SelectedItem + " de [" + string.Join(", ", ((IEnumerable)p.ItemsSource ?? p.Items).Cast<object>()) + "]"; break;
                case TimePicker t: texto = t.Time.ToString(@"hh\:mm"); break;
                case DatePicker d: texto = d.Date.ToString("yyyy-MM-dd"); break;
                case Image im: texto = im.Source is StreamImageSource ? "imagen" : im.Source?.ToString(); break;
                case SignaturePadView f: texto = f.Trazos.Count + " trazos"; break;
                case Page pg: texto = "pestaña " + Titulo(pg); break;
                case ItemsView<Cell> _:
                case ItemsView _:
                    var filas = Filas(elemento).ToList();
                    texto = "lista de " + filas.Count + string.Concat(filas.Select((f, n) => "\n    " + (n + 1) + ". " + Fila(elemento, f)));
                    break;
                default: texto = elemento?.GetType().Name; break;
            }
            if (elemento is VisualElement v)
                texto += (v.IsVisible ? "" : " (oculto)") + (v.IsEnabled ? "" : " (desactivado)");
            return texto;
        }
    }
}

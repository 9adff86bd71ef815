// The phone stand-in: hosts the app's App class on a main thread with Xamarin.Forms' platform services, shows the
// page on top as text once the app has settled, and takes the finger's commands (tap, type, hold, pull, move,
// scan, push, back, sleep, resume). It plays the push service and the camera, and closes the app when asked to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Plugin.PushNotification;
using SellerApp;
using SellerApp.Code.Classes;
using SellerApp.Code.Control;
using SellerApp.Code.Proxy;
using SellerApp.Code.Service;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Phone
{
    public class Phone : IDisposable, ICloseApplicationService
    {
        /// <summary>How long the main thread must stay idle before the app counts as settled.</summary>
        public static TimeSpan Quiet = TimeSpan.FromSeconds(1.5);

        readonly MainThread main = new MainThread();
        readonly List<string> notes = new List<string>();
        readonly List<object> dialogs = new List<object>();
        List<Element> numbered = new List<Element>();

        public App App { get; private set; }
        public PushNotificationManager Push { get; private set; }
        public bool IsClosed { get; private set; }
        public bool IsAsleep { get; private set; }
        /// <summary>Every link the app opened (tel:, WhatsApp).</summary>
        public List<string> Links { get; } = new List<string>();
        public List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>
        /// Points the app at the services address, starts it and hands it a push token.
        /// </summary>
        public string Start(string servicesAddress)
        {
            BaseServiceProxy.ServicesHost = servicesAddress.TrimEnd('/');
            main.Failed += ex => { Errors.Add(ex); Note("app error: " + ex); };
            main.Invoke(() =>
            {
                Device.PlatformServices = new PhonePlatform(main, this);
                Device.Info = new PhoneDeviceInfo();
                DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
                DependencyService.RegisterSingleton<ICloseApplicationService>(this);
                // Alerts and action sheets are queued here and printed in the screen text rather
                // than shown as native dialogs as on Android; the app's awaiting DisplayAlert or
                // DisplayActionSheet resumes only when a tap command answers the first queued one.
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => dialogs.Add(args));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => dialogs.Add(args));
                CrossPushNotification.Current = Push = new PushNotificationManager();
                App = new App();
                Application.Current = App;
                App.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) show(App.MainPage); };
                App.ModalPushed += (s, e) => show(e.Modal);
                App.ModalPopped += (s, e) => show(topPage());
                App.SendStart();
                return true;
            });
            main.Enqueue(() => Push.RefreshToken(Guid.NewGuid().ToString("N")));
            return Screen();
        }

        /// <summary>
        /// Runs one command line and returns the screen once the app has settled.
        /// </summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Screen();
            main.Invoke(() =>
            {
                try { run(words[0], words.Skip(1).ToArray(), line.Trim()); }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException)
                {
                    Note($"cannot {line.Trim()}: {ex.Message}");
                }
                return true;
            });
            return Screen();
        }

        void run(string command, string[] args, string line)
        {
            switch (command)
            {
                case "tap" when dialogs.Count > 0:
                    answer(int.Parse(args[0]));
                    break;
                case "tap":
                    var button = element<Button>(args[0]);
                    if (!button.IsEnabled)
                        Note($"button {args[0]} is disabled");
                    else
                        button.SendClicked();
                    break;
                case "type":
                    var entry = element<Entry>(args[0]);
                    entry.Text = args.Length > 1 ? args[1] : "";
                    entry.SendCompleted();
                    break;
                case "hold":
                    var held = element<Button>(args[0]);
                    held.SendPressed();
                    main.StartTimer(TimeSpan.FromSeconds(1.2), () => { held.SendReleased(); return false; });
                    break;
                case "pull":
                    var pulled = all(topPage()).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled && visible(l));
                    if (pulled == null) Note("nothing to pull here");
                    else pulled.BeginRefresh();
                    break;
                case "move":
                    var sortable = all(topPage()).OfType<ListView>().FirstOrDefault(l => visible(l) && l.Effects.OfType<ListViewSortableEffect>().Any());
                    var rows = (sortable?.ItemsSource as System.Collections.IList)?.Count ?? 0;
                    int from = int.Parse(args[0]), to = int.Parse(args[1]);
                    if (!(sortable?.ItemsSource is IOrderable orderable)) Note("no sortable list here");
                    else if (from < 1 || to < 1 || from > rows || to > rows) Note($"the list has {rows} rows");
                    else orderable.ChangeOrdinal(from - 1, to - 1);
                    break;
                case "scan":
                    var scanner = all(topPage()).OfType<ZXingScannerView>().FirstOrDefault();
                    if (scanner == null) Note("the camera is off");
                    else if (scanner.Show(line.Substring(5).Trim()) == null) Note("the camera read no code");
                    break;
                case "push":
                    var data = new Dictionary<string, object> { ["action"] = args[0] };
                    foreach (var pair in line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(2).Select(w => w.Split('=', 2)))
                        data[pair[0]] = pair.Length > 1 ? pair[1] : "";
                    Push.Receive(data);
                    break;
                case "back":
                    back();
                    break;
                case "sleep":
                    IsAsleep = true;
                    App.SendSleep();
                    break;
                case "resume":
                    IsAsleep = false;
                    App.SendResume();
                    break;
                default:
                    Note("commands: tap N, type N TEXT, hold N, pull, move A B, scan FILE, push ACTION [KEY=VALUE ...], back, sleep, resume, quit");
                    break;
            }
        }

        /// <summary>
        /// The system back key: closes the modal page on top; on the root page, where the app says going back
        /// leaves it, sends the app to the background; else the page handles it, or the app ends.
        /// </summary>
        void back()
        {
            // The top modal page is popped directly, whereas Xamarin.Forms on Android first calls
            // that page's SendBackButtonPressed, so an OnBackButtonPressed override on a modal
            // page is never asked here.
            if (App.MainPage.Navigation.ModalStack.Count > 0)
                App.MainPage.Navigation.PopModalAsync();
            else if (SellerAppContext.Current?.CheckQuitting() == true)
                run("sleep", new string[0], "sleep");
            else if (!App.MainPage.SendBackButtonPressed())
                Close();
        }

        public void CloseApplication() => Close();

        public void Close()
        {
            IsClosed = true;
            Note("the app was closed");
        }

        public void OpenLink(Uri uri)
        {
            Links.Add(uri.ToString());
            Note("link opened: " + uri);
        }

        public void Note(string note)
        {
            lock (notes)
                notes.Add(note);
        }

        /// <summary>
        /// The page on top once the app has settled, as text: visible elements in order, buttons and entries
        /// numbered, then a pending alert or action sheet with numbered choices.
        /// </summary>
        public string Screen()
        {
            main.WaitSettled(Quiet);
            return main.Invoke(() =>
            {
                var text = new StringBuilder();
                lock (notes)
                {
                    notes.ForEach(n => text.AppendLine("* " + n));
                    notes.Clear();
                }
                numbered = new List<Element>();
                if (IsClosed || IsAsleep)
                    return text.AppendLine(IsClosed ? "(app closed)" : "(app in the background)").ToString();
                var page = topPage();
                text.AppendLine($"== {page?.GetType().Name} ==");
                if (page != null)
                    print(page, text, "");
                if (dialogs.FirstOrDefault() is AlertArguments alert)
                    text.AppendLine($"ALERT {alert.Title}: {alert.Message}").AppendLine(choices(alert));
                else if (dialogs.FirstOrDefault() is ActionSheetArguments sheet)
                    text.AppendLine($"ACTION SHEET {sheet.Title}").AppendLine(choices(sheet));
                return text.ToString();
            });
        }

        static string choices(object dialog) =>
            string.Join("  ", options(dialog).Select((o, i) => $"[{i + 1}] {o}"));

        static List<string> options(object dialog)
        {
            if (dialog is AlertArguments alert)
                return new[] { alert.Accept, alert.Cancel }.Where(o => o != null).ToList();
            var sheet = (ActionSheetArguments)dialog;
            return (sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(o => o != null).ToList();
        }

        void answer(int choice)
        {
            var dialog = dialogs[0];
            var chosen = options(dialog)[choice - 1];
            dialogs.RemoveAt(0);
            if (dialog is AlertArguments alert)
                alert.SetResult(chosen == alert.Accept && alert.Accept != null);
            else
                ((ActionSheetArguments)dialog).SetResult(chosen);
        }

        void print(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visible(visual))
                return;
            switch (element)
            {
                case Label label:
                    var words = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrWhiteSpace(words))
                        text.AppendLine($"{indent}{words}");
                    return;
                case Entry entry:
                    numbered.Add(entry);
                    text.AppendLine($"{indent}[{numbered.Count}] entry \"{entry.Placeholder}\": {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}");
                    return;
                case Button button:
                    numbered.Add(button);
                    text.AppendLine($"{indent}[{numbered.Count}] button {button.Text}{(button.IsEnabled ? "" : " (disabled)")}");
                    return;
                case Image image:
                    var name = imageName(image.Source);
                    if (name != null)
                        text.AppendLine($"{indent}image {name}");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        text.AppendLine($"{indent}(working...)");
                    return;
                case WebView web:
                    text.AppendLine($"{indent}web page {(web.Source as UrlWebViewSource)?.Url}");
                    return;
                case SKCanvasView canvas:
                    text.AppendLine($"{indent}canvas {canvas.LastFramePath}");
                    return;
                case ListView list:
                    text.AppendLine($"{indent}list{(list.IsPullToRefreshEnabled ? " (pull to refresh)" : "")}{(list.Effects.OfType<ListViewSortableEffect>().Any() ? " (sortable)" : "")}:");
                    var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < rows.Count; i++)
                    {
                        text.AppendLine($"{indent}  row {i + 1}:");
                        if (rows[i] is ViewCell cell)
                            print(cell.View, text, indent + "    ");
                    }
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                print(child, text, indent);
        }

        static bool visible(VisualElement element) => element.IsVisible && element.Opacity > 0;

        /// <summary>
        /// The resource or file name behind an image source; a resource stream keeps its name in the closure that
        /// opens it.
        /// </summary>
        static string imageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case StreamImageSource stream: return closureName(stream.Stream, 0)?.Replace("SellerApp.Assets.Img.", "");
                default: return null;
            }
        }

        static string closureName(object value, int depth)
        {
            var target = (value as Delegate)?.Target;
            if (target == null || depth > 3)
                return null;
            foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var fieldValue = field.GetValue(target);
                if (fieldValue is string name && name.EndsWith(".png"))
                    return name;
                if (fieldValue is Delegate inner && closureName(inner, depth + 1) is string found)
                    return found;
            }
            return null;
        }

        T element<T>(string number) where T : Element =>
            numbered.ElementAtOrDefault(int.Parse(number) - 1) as T
            ?? throw new ArgumentException($"no {typeof(T).Name.ToLowerInvariant()} numbered {number}");

        static IEnumerable<Element> all(Element element) =>
            element == null ? Enumerable.Empty<Element>()
                : new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(all));

        Page topPage()
        {
            var page = App?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage;
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        /// <summary>
        /// A page the app shows: the platform enables it (so its alerts go out) and it appears.
        /// </summary>
        static void show(Page page)
        {
            // Pages are only platform-enabled and sent Appearing; nothing measures or lays them
            // out as the Android renderers would.
            if (page == null)
                return;
            foreach (var shown in new[] { page, (page as NavigationPage)?.CurrentPage }.Where(p => p != null))
                shown.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            main.Dispose();
        }
    }
}

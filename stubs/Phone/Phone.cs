// The phone stand-in: Android does not run here, so this plays the phone for the Android head. It
// launches the activity marked MainLauncher with its intent extras and drives its lifecycle, does a
// renderer's part for Xamarin.Forms (lays out the visible page at the screen size, enables it for
// the platform, sends Appearing/Disappearing, shows and answers alerts, tells a web view it has
// loaded), renders the visible page as text and takes typed commands (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Phone
    {
        public static Phone Current { get; private set; }

        public MainLoop Loop { get; }
        public Size ScreenSize { get; private set; } = new Size(360, 640);
        public bool HasQuit { get; private set; }

        readonly StringBuilder shown = new StringBuilder();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly ConditionalWeakTable<WebView, WebViewSource> loaded = new ConditionalWeakTable<WebView, WebViewSource>();
        readonly HashSet<NavigationPage> hooked = new HashSet<NavigationPage>();
        readonly Dictionary<object, string> names = new Dictionary<object, string>();
        readonly TextWriter consoleOut;
        List<Page> visible = new List<Page>();
        List<Target> targets = new List<Target>();
        Application app;
        Activity activity;

        class Target
        {
            public string Name;
            public string Text;
            public Action Tap;
            public Cell Cell;
        }

        public Phone()
        {
            Current?.Detach();
            Current = this;
            Loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(Loop);
            consoleOut = Console.Out;
            Console.SetOut(new ScreenWriter(this));
            CrossConnectivity.Current.NetworkSwitchOn = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
        }

        void Detach()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Console.SetOut(consoleOut);
        }

        /// <summary>The activity that Android would start from the launcher.</summary>
        public static Type LauncherActivity(Assembly assembly)
        {
            return assembly.GetTypes().First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        /// <summary>Creates the activity with an intent holding the extras (name=value), then OnCreate and OnResume.</summary>
        public string Start(Type activityType, IEnumerable<string> extras)
        {
            Loop.Run(() =>
            {
                activity = (Activity)Activator.CreateInstance(activityType);
                activity.Intent = PutExtras(new Intent("android.intent.action.MAIN"), extras);
                // Android would call OnStart between these two. This activity has only OnCreate
                // and OnResume, and savedInstanceState is always null, as on a fresh launch.
                activity.OnCreate(null);
                activity.OnResume();
            });
            return Screen();
        }

        /// <summary>Puts each name=value extra into the intent; anything else is left out.</summary>
        static Intent PutExtras(Intent intent, IEnumerable<string> extras)
        {
            foreach (var extra in extras.Where(e => e.Contains('=')))
            {
                intent.PutExtra(extra.Substring(0, extra.IndexOf('=')), extra.Substring(extra.IndexOf('=') + 1));
            }
            return intent;
        }

        public void LoadApplication(Application application)
        {
            app = application;
            // As on Android, a page that is closed disappears while it is still on its stack.
            app.ModalPopping += (sender, e) => Leave(Chain().SkipWhile(page => page != e.Modal));
        }

        void Leave(IEnumerable<Page> pages)
        {
            foreach (var page in pages.Reverse().ToList())
            {
                page.SendDisappearing();
                visible.Remove(page);
            }
        }

        public void Show(string text)
        {
            lock (shown)
            {
                shown.Append(text.EndsWith("\n") ? text : text + "\n");
            }
        }

        /// <summary>An intent started by the app: another app opens it when one handles it.</summary>
        public void OpenOtherApp(Intent intent)
        {
            // Only VIEW with an http or https address and SENDTO with a mailto address count as
            // handled. Any other intent throws ActivityNotFoundException as though no installed
            // app took it, where on a real phone that depends on the installed apps.
            var scheme = intent.Data?.Scheme;
            var handled = (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))
                || (intent.Action == Intent.ActionSendto && scheme == "mailto");
            if (!handled)
            {
                throw new ActivityNotFoundException("No app handles " + intent);
            }
            Show("[opens another app] " + intent);
        }

        /// <summary>Runs one command line and returns what the screen shows once the app is idle.</summary>
        public string Send(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0];
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            string answer = null;
            Loop.Run(() => answer = Execute(verb, rest));
            if (answer != null)
            {
                Show(answer);
            }
            return HasQuit ? TakeShown() : Screen();
        }

        string Execute(string verb, string rest)
        {
            Render();
            if (alerts.Count > 0 && verb != "answer" && verb != "quit" && verb != "")
                return "An alert is open: answer it first";
            switch (verb)
            {
                case "":
                    return null;
                case "tap":
                    var target = Find(rest);
                    if (target == null)
                        return "Nothing to tap: " + rest;
                    target.Tap();
                    return null;
                case "type":
                    var typeParts = rest.Split(new[] { ' ' }, 2);
                    if (!(ByName(typeParts[0]) is InputView input))
                        return "No field named " + typeParts[0];
                    // Focus is set on before the text changes and off after it, so Focused and
                    // Unfocused fire as with a keyboard. Completed is never raised by this
                    // command.
                    input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    input.Text = typeParts.Length > 1 ? typeParts[1] : "";
                    input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return null;
                case "pick":
                    var pickParts = rest.Split(' ');
                    if (!(ByName(pickParts[0]) is Picker picker) || pickParts.Length < 2 || !int.TryParse(pickParts[1], out var index) || index < 0 || index >= picker.Items.Count)
                        return "No picker item " + rest;
                    picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    picker.SelectedIndex = index;
                    picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return null;
                case "refresh":
                    var refreshable = Lists().FirstOrDefault(list => list.IsPullToRefreshEnabled);
                    if (refreshable == null)
                        return "Nothing to refresh";
                    refreshable.IsRefreshing = true;
                    ((IListViewController)refreshable).SendRefreshing();
                    return null;
                case "scroll":
                    var lists = Lists().ToList();
                    if (lists.Count == 0)
                        return "Nothing to scroll";
                    // Every cell of every list gets its appearing event at once, unlike a real
                    // list, which raises it only for rows scrolled into view.
                    foreach (var list in lists)
                    {
                        var cells = list.TemplatedItems.ToList();
                        foreach (var cell in cells)
                        {
                            list.SendCellAppearing(cell);
                        }
                    }
                    return null;
                case "action":
                    foreach (var row in targets.Where(t => t.Cell != null))
                    {
                        foreach (var item in row.Cell.ContextActions)
                        {
                            if (item.Text != null && rest.EndsWith(" " + item.Text, StringComparison.OrdinalIgnoreCase)
                                && row.Text.IndexOf(rest.Substring(0, rest.Length - item.Text.Length - 1).Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                ((IMenuItemController)item).Activate();
                                return null;
                            }
                        }
                    }
                    return "No such row action: " + rest;
                case "link":
                    var webView = Views<WebView>(LeafPage()).FirstOrDefault();
                    if (webView == null)
                        return "No web page shown";
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, rest);
                    ((IWebViewController)webView).SendNavigating(navigating);
                    if (!navigating.Cancel)
                        webView.Source = new UrlWebViewSource { Url = rest };
                    return null;
                case "menu":
                    if (!(app?.MainPage is MasterDetailPage menuPage) || app.NavigationProxy.ModalStack.Count > 0)
                        return "No menu here";
                    menuPage.IsPresented = !menuPage.IsPresented;
                    return null;
                case "back":
                    return Back();
                case "rotate":
                    // Width and height swap and CurrentOrientation follows. The activity is never
                    // recreated here, whereas Android recreates it on rotation unless its Activity
                    // attribute declares orientation and screen size changes.
                    ScreenSize = new Size(ScreenSize.Height, ScreenSize.Width);
                    Device.Info.CurrentOrientation = ScreenSize.Height > ScreenSize.Width ? Xamarin.Forms.Internals.DeviceOrientation.Portrait : Xamarin.Forms.Internals.DeviceOrientation.Landscape;
                    return null;
                case "swipe":
                    if (!(Chain().LastOrDefault(p => p is CarouselPage) is CarouselPage carousel))
                        return "Nothing to swipe";
                    var position = carousel.Children.IndexOf(carousel.CurrentPage) + (rest == "right" ? -1 : 1);
                    if (position < 0 || position >= carousel.Children.Count)
                        return "No more pages that way";
                    carousel.CurrentPage = carousel.Children[position];
                    return null;
                case "answer":
                    if (alerts.Count == 0)
                        return "No alert shown";
                    var alert = alerts[0];
                    if (string.Equals(rest, alert.Accept, StringComparison.OrdinalIgnoreCase))
                        alert.SetResult(true);
                    else if (string.Equals(rest, alert.Cancel, StringComparison.OrdinalIgnoreCase))
                        alert.SetResult(false);
                    else
                        return "The alert has no button " + rest;
                    alerts.RemoveAt(0);
                    return null;
                case "offline":
                case "online":
                    CrossConnectivity.Current.NetworkSwitchOn = verb == "online";
                    return "[network " + (verb == "online" ? "on" : "off") + "]";
                case "intent":
                    // Android always pauses a running activity before OnNewIntent. Here it goes
                    // straight to OnNewIntent, then OnResume, with an intent that has no action
                    // and holds only the one name=value extra.
                    activity.OnNewIntent(PutExtras(new Intent(), new[] { rest }));
                    activity.OnResume();
                    return null;
                case "quit":
                    // Only OnPause runs, not OnStop or OnDestroy as when Android closes an
                    // activity.
                    activity.OnPause();
                    HasQuit = true;
                    Detach();
                    return "[app closed]";
                default:
                    return "Unknown command: " + verb;
            }
        }

        /// <summary>
        /// Unlike Android's back key, this pops directly. Android first asks the pages through
        /// SendBackButtonPressed, so an OnBackButtonPressed override could cancel, and finishes the
        /// activity when nothing is left. Here, when nothing is left, the command only reports that
        /// there is nothing to go back to.
        /// </summary>
        string Back()
        {
            var modal = app.NavigationProxy.ModalStack;
            if (modal.Count > 0)
            {
                if (modal[modal.Count - 1] is NavigationPage modalNavigation && modalNavigation.Navigation.NavigationStack.Count > 1)
                    modalNavigation.PopAsync();
                else
                    app.MainPage.Navigation.PopModalAsync();
                return null;
            }
            if (app.MainPage is MasterDetailPage menuPage)
            {
                if (menuPage.IsPresented)
                {
                    menuPage.IsPresented = false;
                    return null;
                }
                if (menuPage.Detail is NavigationPage navigation && navigation.Navigation.NavigationStack.Count > 1)
                {
                    navigation.PopAsync();
                    return null;
                }
            }
            return "Nothing to go back to";
        }

        #region -- What is visible --

        /// <summary>The pages now on the screen, outermost first.</summary>
        List<Page> Chain()
        {
            var chain = new List<Page>();
            if (app?.MainPage == null)
                return chain;
            var modal = app.NavigationProxy.ModalStack;
            if (modal.Count > 0)
            {
                AddPage(chain, modal[modal.Count - 1]);
            }
            else if (app.MainPage is MasterDetailPage menuPage)
            {
                chain.Add(menuPage);
                if (menuPage.IsPresented)
                    chain.Add(menuPage.Master);
                AddPage(chain, menuPage.Detail);
            }
            else
            {
                AddPage(chain, app.MainPage);
            }
            return chain;
        }

        static void AddPage(List<Page> chain, Page page)
        {
            if (page == null)
                return;
            chain.Add(page);
            // A renderer shows the page pushed last, even one pushed while its parent was pushed.
            if (page is NavigationPage navigation)
                AddPage(chain, navigation.Navigation.NavigationStack.LastOrDefault());
            else if (page is CarouselPage carousel)
                AddPage(chain, carousel.CurrentPage);
        }

        Page LeafPage() => Chain().LastOrDefault();

        IEnumerable<ListView> Lists() => Views<ListView>(LeafPage());

        static IEnumerable<T> Views<T>(Element element) where T : Element
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
                yield break;
            if (element is T found)
                yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (child is Page)
                    continue;
                foreach (var view in Views<T>(child))
                    yield return view;
            }
        }

        static bool EnablePlatform(Element element)
        {
            var changed = element is VisualElement visual && !visual.IsPlatformEnabled;
            if (changed)
                ((VisualElement)element).IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                changed |= EnablePlatform(child);
            return changed;
        }

        /// <summary>Lets the app run until it is idle, then does the renderer's part until nothing changes.</summary>
        void Settle()
        {
            for (var round = 0; round < 20; round++)
            {
                Loop.RunUntilIdle(() => alerts.Count > 0, CreateRenderers, TimeSpan.FromSeconds(40));
                var changed = false;
                Loop.Run(() => changed = RendererPass());
                if (!changed)
                    return;
            }
        }

        /// <summary>
        /// While the app still works, the pages on screen get their renderers, so an alert asked for
        /// there is shown; they appear once the app is idle.
        /// </summary>
        bool CreateRenderers()
        {
            var changed = false;
            Loop.Run(() => changed = Chain().Aggregate(false, (any, page) => EnablePlatform(page) | any));
            return changed;
        }

        bool RendererPass()
        {
            var changed = false;
            var chain = Chain();
            foreach (var page in visible.Where(p => !chain.Contains(p)).Reverse().ToList())
            {
                page.SendDisappearing();
                changed = true;
            }
            var screen = new Rectangle(Point.Zero, ScreenSize);
            var roots = new List<Page>(app?.NavigationProxy.ModalStack ?? new List<Page>());
            if (app?.MainPage != null)
                roots.Insert(0, app.MainPage);
            foreach (var navigation in chain.OfType<NavigationPage>().Where(hooked.Add))
            {
                ((INavigationPageController)navigation).PopRequested += (sender, e) => Leave(Chain().SkipWhile(page => page != e.Page));
            }
            // A page appears before it is laid out, so what it does on appearing is there when it is sized.
            foreach (var page in chain.Where(p => !visible.Contains(p)).ToList())
            {
                page.SendAppearing();
                changed = true;
            }
            visible = chain;
            foreach (var page in roots.Concat(chain))
            {
                EnablePlatform(page);
                if (page is IFlyoutPageController flyout)
                {
                    flyout.FlyoutBounds = screen;
                    flyout.DetailBounds = screen;
                }
                if (page.Bounds != screen)
                {
                    page.Layout(screen);
                    changed = true;
                }
            }
            foreach (var webView in Views<WebView>(LeafPage()))
            {
                // No page is fetched. Each new Source gets a Navigated event with Success right
                // away, where a real web view reports once loading ends and may report a failure.
                if (webView.Source != null && (!loaded.TryGetValue(webView, out var source) || source != webView.Source))
                {
                    loaded.AddOrUpdate(webView, webView.Source);
                    var url = (webView.Source as UrlWebViewSource)?.Url ?? (webView.Source as HtmlWebViewSource)?.BaseUrl ?? "about:blank";
                    ((IWebViewController)webView).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, url, WebNavigationResult.Success));
                    changed = true;
                }
            }
            return changed;
        }

        #endregion

        #region -- The screen --

        string TakeShown()
        {
            lock (shown)
            {
                var text = shown.ToString();
                shown.Clear();
                return text;
            }
        }

        string Screen()
        {
            Settle();
            var lines = new List<string>();
            Loop.Run(() => lines = Render());
            return TakeShown() + string.Join("\n", lines) + "\n";
        }

        List<string> Render()
        {
            var lines = new List<string>();
            targets = new List<Target>();
            names.Clear();
            var chain = Chain();
            if (chain.Count == 0)
            {
                lines.Add("(no app shown)");
                return lines;
            }
            var menuPage = chain[0] as MasterDetailPage;
            if (menuPage != null && menuPage.IsPresented)
            {
                lines.Add("[menu]");
                Walk(menuPage.Master, lines, "  ", null, null);
                lines.Add("[/menu]");
            }
            var titled = chain.LastOrDefault(p => p.Parent is NavigationPage) ?? chain.Last();
            lines.Add("=== " + titled.Title + " ===");
            var toolbar = chain.SkipWhile(p => p != titled).SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                lines.Add("toolbar: " + string.Join(" ", toolbar.Select(item => "[" + ItemLook(item) + "]")));
                foreach (var item in toolbar)
                    targets.Add(new Target { Text = ItemText(item), Tap = () => ((IMenuItemController)item).Activate() });
            }
            foreach (var page in chain.SkipWhile(p => p != titled))
                RegisterNames(page);
            Walk(chain.Last(), lines, "  ", null, null);
            foreach (var alert in alerts.Take(1))
            {
                var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]");
                lines.Add("alert: " + alert.Title + ": " + alert.Message + " " + string.Join(" ", buttons));
            }
            return lines;
        }

        static string ItemText(MenuItem item) => item.Text ?? (item.IconImageSource as FileImageSource)?.File;

        static string ItemLook(MenuItem item) => item.Text == null || !(item.IconImageSource is FileImageSource icon) ? ItemText(item) : item.Text + ": " + icon.File;

        /// <summary>Finds x:Name fields the way the XAML loader sets them, so elements can be named on the screen.</summary>
        void RegisterNames(object owner)
        {
            var type = owner.GetType();
            while (type != null && type.Assembly != typeof(Element).Assembly)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) is object value && !names.ContainsKey(value))
                        names[value] = field.Name;
                }
                type = type.BaseType;
            }
        }

        /// <summary>An element on the screen that Execute has just rendered, by its x:Name.</summary>
        Element ByName(string name)
        {
            return names.FirstOrDefault(pair => pair.Value == name).Key as Element;
        }

        Target Find(string text)
        {
            return targets.FirstOrDefault(t => t.Name == text)
                ?? targets.FirstOrDefault(t => string.Equals(t.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? targets.FirstOrDefault(t => t.Text != null && t.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        void Walk(Element element, List<string> lines, string indent, View tappable, TapGestureRecognizer gesture)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element.GetType().Assembly != typeof(Element).Assembly)
                RegisterNames(element);
            names.TryGetValue(element, out var name);
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                tappable = view;
                gesture = tap;
            }
            var onTap = tappable == null ? (Action)null : () => gesture.SendTapped(tappable);
            var mark = tappable == null ? "" : " (tap)";
            switch (element)
            {
                case Label label:
                    var text = (label.Text ?? label.FormattedText?.ToString())?.Replace("\n", " ");
                    if (!string.IsNullOrEmpty(text))
                    {
                        lines.Add(indent + text + mark);
                        if (onTap != null)
                            targets.Add(new Target { Name = name, Text = text, Tap = onTap });
                    }
                    return;
                case Button button:
                    lines.Add(indent + "[button " + button.Text + (button.IsEnabled ? "" : " (disabled)") + "]");
                    // A tap on a disabled button only prints a note on the screen, where Android
                    // would ignore the tap.
                    targets.Add(new Target { Name = name, Text = button.Text, Tap = () => { if (button.IsEnabled) ((IButtonController)button).SendClicked(); else Show(button.Text + " is disabled"); } });
                    return;
                case Entry entry:
                    lines.Add(indent + "[entry " + name + ": " + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.Text) + "]");
                    return;
                case Picker picker:
                    lines.Add(indent + "[picker " + name + ": " + picker.SelectedItem + "]");
                    return;
                case Image image:
                    var source = (image.Source as FileImageSource)?.File ?? (image.Source as UriImageSource)?.Uri?.ToString();
                    if (source != null)
                    {
                        lines.Add(indent + "[image " + source + "]" + mark);
                        if (onTap != null)
                            targets.Add(new Target { Name = name, Text = source, Tap = onTap });
                    }
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        lines.Add(indent + "(loading...)");
                    return;
                case ListView list:
                    WalkList(list, lines, indent);
                    return;
                case WebView web:
                    WalkWeb(web, lines, indent);
                    return;
            }
            if (onTap != null && name != null)
                targets.Add(new Target { Name = name, Text = name, Tap = onTap });
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (!(child is Page))
                    Walk(child, lines, indent, tappable, gesture);
            }
        }

        void WalkList(ListView list, List<string> lines, string indent)
        {
            if (list.IsRefreshing)
                lines.Add(indent + "(refreshing...)");
            var cells = list.TemplatedItems.ToList();
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                var texts = CellTexts(cell);
                var actions = cell.ContextActions.Count == 0 ? "" : "   {actions: " + string.Join(", ", cell.ContextActions.Select(ItemText)) + "}";
                var selected = list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext) ? "> " : "- ";
                lines.Add(indent + selected + string.Join(" | ", texts) + actions);
                targets.Add(new Target { Text = string.Join(" | ", texts), Tap = () => list.NotifyRowTapped(index, cell), Cell = cell });
            }
            if (list.Footer != null)
                lines.Add(indent + "(more below)");
        }

        List<string> CellTexts(Cell cell)
        {
            if (cell is TextCell textCell)
                return new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
            var lines = new List<string>();
            if (cell is ViewCell viewCell && viewCell.View != null)
                Walk(viewCell.View, lines, "", null, null);
            return lines.Select(line => line.Replace(" (tap)", "")).ToList();
        }

        void WalkWeb(WebView web, List<string> lines, string indent)
        {
            if (web.Source is UrlWebViewSource url)
            {
                lines.Add(indent + "[web page " + url.Url + "]");
                return;
            }
            if (!(web.Source is HtmlWebViewSource html) || html.Html == null)
                return;
            var body = Regex.Replace(html.Html, "<(head|script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(body, "<[^>]+>", " "), "\\s+", " ")).Trim();
            lines.Add(indent + "[web] " + text);
            foreach (Match link in Regex.Matches(html.Html, "href=\"([^\"]+)\"", RegexOptions.IgnoreCase))
            {
                var address = link.Groups[1].Value;
                if (html.BaseUrl != null && Uri.TryCreate(new Uri(html.BaseUrl), address, out var absolute))
                    address = absolute.ToString();
                lines.Add(indent + "  link: " + WebUtility.HtmlDecode(address));
            }
        }

        #endregion

        class ScreenWriter : TextWriter
        {
            readonly Phone phone;

            public ScreenWriter(Phone phone) { this.phone = phone; }

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                lock (phone.shown)
                    phone.shown.Append(value);
            }

            public override void Write(string value)
            {
                lock (phone.shown)
                    phone.shown.Append(value);
            }
        }
    }
}

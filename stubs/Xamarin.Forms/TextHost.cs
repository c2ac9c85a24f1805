// Stand-in for a Xamarin.Forms platform head and renderer, with no pixels: TextHost.Run starts an Application on one UI
// thread (the calling thread) and, after each change, prints the page on screen as an indented text tree of what a person
// would see. It reads commands from standard input:
//   tap <x:Name or visible text>   press a button, fire tap gestures, or select the list item that holds the text
//   type <x:Name> <text>           enter text into an entry (by x:Name or placeholder; the only entry takes all), then Enter
//   pick <list x:Name> <index>     select a list item (the first list on screen when only an index is given)
//   scan <code>                    a barcode scanner attached to the machine reads the code (see Scanned)
//   back | show | quit
// DisplayAlert prints its message; the next input line answers it.
using System.Text;

namespace Xamarin.Forms
{
    /// <summary>
    /// Run makes the calling thread the UI thread: it sets a UiDispatcher as Device's dispatcher
    /// and as the synchronization context, posts the app's creation, then runs posted work one item
    /// at a time, writing any error to standard error. Whenever the queue stays empty for 100 ms,
    /// it may print the page's text tree if that tree changed. An input thread waits up to 3
    /// seconds for the UI to be idle, posts Handle for each line and waits for it to run. Handle
    /// gives each line to the oldest waiting alert first; otherwise it re-renders so that commands
    /// act on what is on screen. End of input answers every alert false, stops the loop, and then
    /// calls the app's SendSleep.
    /// </summary>
    public static class TextHost
    {
        static UiDispatcher _ui;
        static Application _app;
        static readonly Queue<(string Text, string Accept, TaskCompletionSource<bool> Answer)> Alerts = new Queue<(string, string, TaskCompletionSource<bool>)>();
        static string _lastPrinted;
        static Page _lastPage;
        static bool _commandSincePrint = true, _running, _lastWasBackground;
        static DateTime _lastPrint;
        static List<(Element Element, string[] Keys)> _targets = new List<(Element, string[])>();

        /// <summary>Raised on the UI thread with the code of each "scan &lt;code&gt;" command (the Windows stand-in's scanner listens).</summary>
        public static event Action<string> Scanned;

        public static void Run(Application app) => Run(() => app);

        public static void Run(Func<Application> createApp)
        {
            _ui = new UiDispatcher();
            Device.Dispatcher = _ui;
            SynchronizationContext.SetSynchronizationContext(_ui);
            Page.AlertPresenter = ShowAlert;
            _running = true;
            _ui.Post(() => { _app = createApp(); _app.SendStart(); });
            var input = new Thread(ReadInput) { IsBackground = true, Name = "TextHost input" };
            input.Start();
            while (_running)
            {
                if (_ui.TryTake(out var work, 100))
                {
                    _ui.Busy = true;
                    try { work(); }
                    catch (Exception ex) { Console.Error.WriteLine("error: " + ex); }
                    _ui.Busy = false;
                    _ui.LastWork = DateTime.UtcNow;
                }
                else PrintIfChanged();
            }
            try { _app?.SendSleep(); } catch (Exception ex) { Console.Error.WriteLine("error: " + ex); }
            Device.Dispatcher = null;
        }

        static void ReadInput()
        {
            while (true)
            {
                for (int waited = 0; !_ui.IsIdle && waited < 3000; waited += 50) Thread.Sleep(50);
                var line = Console.ReadLine();
                using var done = new ManualResetEventSlim();
                _ui.Post(() => { try { Handle(line); } finally { done.Set(); } });
                done.Wait();
                if (line == null) return;
            }
        }

        /// <summary>Alerts wait in turn; the one shown is answered by the next input line. On the UI thread an alert shows at
        /// once (its caller may go on without waiting for the answer).</summary>
        static Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            var answer = new TaskCompletionSource<bool>();
            void Show()
            {
                Alerts.Enqueue((Page.AlertText(title, message, accept, cancel), accept, answer));
                if (Alerts.Count == 1) Console.WriteLine(Alerts.Peek().Text);
            }
            if (Device.IsInvokeRequired) Device.BeginInvokeOnMainThread(Show); else Show();
            return answer.Task;
        }

        static void Handle(string line)
        {
            PrintIfChanged(); // the screen the command answers is shown first, even when the UI thread had no quiet moment to print it
            _commandSincePrint = true;
            if (line == null) { foreach (var a in Alerts) a.Answer.TrySetResult(false); Alerts.Clear(); _running = false; return; }
            if (Alerts.Count > 0)
            {
                var alert = Alerts.Dequeue();
                if (Alerts.Count > 0) Console.WriteLine(Alerts.Peek().Text);
                alert.Answer.SetResult(Page.IsAccept(line, alert.Accept));
                return;
            }
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            var arg = words.Length > 1 ? words[1].Trim() : "";
            Render(out _targets);
            switch (words[0].ToLowerInvariant())
            {
                case "tap": Tap(arg); break;
                case "type": Type(arg); break;
                case "pick": Pick(arg); break;
                case "back": Back(); break;
                case "show": _lastPrinted = null; break;
                case "scan": Scanned?.Invoke(arg); break;
                case "quit": _running = false; break;
                default: Console.WriteLine("commands: tap <name|text>, type <name> <text>, pick <list> <index>, scan <code>, back, show, quit"); break;
            }
        }

        static void Tap(string what)
        {
            var target = Find(what);
            if (target == null) { Console.WriteLine($"nothing to tap: {what}"); return; }
            if (target is Button b) { if (!b.SendClicked()) Console.WriteLine($"disabled: {what}"); return; }
            if (target is ImageButton ib) { if (!ib.SendClicked()) Console.WriteLine($"disabled: {what}"); return; }
            for (var e = target; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    foreach (var tap in taps) tap.SendTapped(v);
                    return;
                }
                if (e is View item && item.OwnerList != null)
                {
                    if (item.OwnerList.IsEnabled) item.OwnerList.SelectItem(item.ItemIndex); else Console.WriteLine($"disabled: {what}");
                    return;
                }
            }
            Console.WriteLine($"nothing happens on tapping: {what}");
        }

        static void Type(string arg)
        {
            var entries = _targets.Select(t => t.Element).OfType<Entry>().ToList();
            var parts = arg.Split(' ', 2);
            var entry = entries.FirstOrDefault(e => Is(e.XName, parts[0]) || Is(e.Placeholder, parts[0]));
            var text = parts.Length > 1 ? parts[1] : "";
            if (entry == null && entries.Count == 1) { entry = entries[0]; text = arg; }
            if (entry == null) { Console.WriteLine($"no entry: {parts[0]}"); return; }
            entry.Text = text;
            entry.SendCompleted();
        }

        static void Pick(string arg)
        {
            var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var lists = _targets.Select(t => t.Element).OfType<ItemsView>().ToList();
            var list = parts.Length > 1 ? lists.FirstOrDefault(l => Is(l.XName, parts[0])) : lists.FirstOrDefault();
            if (list == null || !int.TryParse(parts.LastOrDefault(), out var index) || index < 0 || index >= list.Items.Count)
            {
                Console.WriteLine($"cannot pick: {arg}");
                return;
            }
            if (list.IsEnabled) list.SelectItem(index); else Console.WriteLine($"disabled: {arg}");
        }

        static void Back()
        {
            var page = _app?.VisiblePage;
            if (page == null || page.SendBackButtonPressed()) return;
            if (page.Parent is NavigationPage nav && nav.Stack.Count > 1) nav.Pop();
            else if (_app.Modals.Count > 0) _app.PopModal();
            else Console.WriteLine("nothing to go back to");
        }

        static Element Find(string what)
        {
            return _targets.FirstOrDefault(t => t.Keys.Any(k => Is(k, what))).Element
                   ?? _targets.FirstOrDefault(t => t.Keys.Any(k => k != null && k.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0)).Element;
        }

        static bool Is(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        static void PrintIfChanged()
        {
            if (_app == null || Alerts.Count > 0) return;
            var page = _app.VisiblePage;
            var text = Render(out _targets);
            if (text == _lastPrinted) return;
            // a change that no command caused (a timer, data arriving) prints at once when lines come or go,
            // else at most every 5 seconds, so that a ticking clock does not flood the output
            bool due = _commandSincePrint || !ReferenceEquals(page, _lastPage) || _lastPrinted == null || !_lastWasBackground
                       || text.Count(c => c == '\n') != _lastPrinted.Count(c => c == '\n') || (DateTime.UtcNow - _lastPrint).TotalSeconds >= 5;
            if (!due) return;
            Console.Write(text);
            Console.Out.Flush();
            _lastPrinted = text;
            _lastPage = page;
            _lastPrint = DateTime.UtcNow;
            _lastWasBackground = !_commandSincePrint;
            _commandSincePrint = false;
        }

        // ---- the text tree ----

        static string Render(out List<(Element, string[])> targets)
        {
            targets = new List<(Element, string[])>();
            var page = _app?.VisiblePage;
            var sb = new StringBuilder();
            if (page == null) return "=== (no page) ===\n";
            sb.Append("=== ").Append(page.GetType().Name).Append(string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title).Append(" ===\n");
            var lines = new List<string>();
            if (page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetTitleView(page) is View bar)
            {
                lines.AddRange(Lines(bar, targets));
                lines.Add("---");
            }
            if (page is ContentPage cp) lines.AddRange(Lines(cp.Content, targets));
            foreach (var l in lines) sb.Append("  ").Append(l).Append('\n');
            return sb.ToString();
        }

        static List<string> Lines(Element e, List<(Element, string[])> targets)
        {
            var lines = new List<string>();
            if (e == null || (e is VisualElement ve && !ve.IsVisible)) return lines;
            void Target(params string[] keys) => targets.Add((e, keys.Append(e.XName).Where(k => !string.IsNullOrEmpty(k)).ToArray()));
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text)) { lines.Add(OneLine(text)); Target(OneLine(text), text); }
                    else if (e.XName != null) Target();
                    break;
                case Button button:
                    var caption = !string.IsNullOrEmpty(button.Text) ? button.Text : button.XName ?? "button";
                    bool enabled = button.IsEnabled && button.Command?.CanExecute(button.CommandParameter) != false;
                    lines.Add($"[{OneLine(caption)}]" + (enabled ? "" : " (disabled)"));
                    Target(button.Text, button.AutomationId);
                    break;
                case ImageButton ib:
                    var name = ImageName(ib.Source);
                    lines.Add($"[{name ?? ib.XName ?? "image button"}]");
                    Target(name, Path.GetFileNameWithoutExtension(name ?? ""));
                    break;
                case Entry entry:
                    var value = entry.Text;
                    lines.Add($"[entry {entry.XName ?? entry.Placeholder ?? ""}: {value}" + (string.IsNullOrEmpty(value) && entry.Placeholder != null ? $"({entry.Placeholder})" : "") + "]");
                    Target(entry.Placeholder);
                    break;
                case Image image:
                    if (ImageName(image.Source) is string img) lines.Add($"({img})");
                    break;
                case ActivityIndicator ai:
                    if (ai.IsRunning) lines.Add("(busy...)");
                    break;
                case ItemsView list:
                    Target();
                    for (int i = 0; i < list.Items.Count; i++)
                    {
                        var item = Lines(list.ItemView(i), targets);
                        var mark = Equals(list.Selected, list.Items[i]) && list.Selected != null ? "*" : " ";
                        lines.Add($"{mark}#{i}" + (item.Count == 1 ? " " + item[0].TrimStart() : ""));
                        if (item.Count > 1) lines.AddRange(item.Select(l => "    " + l));
                    }
                    break;
                case Grid grid:
                    foreach (var row in grid.Children.GroupBy(Grid.GetRow).OrderBy(g => g.Key))
                        Row(row.OrderBy(Grid.GetColumn), lines, targets);
                    break;
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    Row(stack.Children, lines, targets);
                    break;
                case Layout<View> layout:
                    foreach (var child in layout.Children) lines.AddRange(Lines(child, targets));
                    break;
                case ContentView cv: lines.AddRange(Lines(cv.Content, targets)); break;
                case ScrollView sv: lines.AddRange(Lines(sv.Content, targets)); break;
            }
            if (e is View v && v.GestureRecognizers.Count > 0 && !(e is Button || e is ImageButton)) Target();
            return lines;
        }

        /// <summary>Children side by side: on one line when each shows one line at most.</summary>
        static void Row(IEnumerable<View> children, List<string> lines, List<(Element, string[])> targets)
        {
            var parts = children.Select(c => Lines(c, targets)).Where(p => p.Count > 0).ToList();
            if (parts.All(p => p.Count == 1)) { if (parts.Count > 0) lines.Add(string.Join("  ", parts.Select(p => p[0]))); }
            else foreach (var p in parts) lines.AddRange(p);
        }

        static string OneLine(string text) => text.Replace("\r", "").Replace("\n", " / ").Trim();

        static string ImageName(ImageSource source)
        {
            var name = source?.ToString();
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.Split('.');
            return parts.Length > 2 ? parts[parts.Length - 2] + "." + parts[parts.Length - 1] : name;
        }
    }
}

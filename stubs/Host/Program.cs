// The host stand-in that does the phone's part for ZenroRix on this machine.
// Boots MAUI without a platform (dispatcher, Essentials, the app's own MauiProgram.CreateMauiApp(),
// Application -> Window -> stand-in handlers), then shows the page on top as text and takes typed
// commands on standard input until `quit` or the end of input:
//   dotnet run --project stubs/Host -- [--data DIR] [--pref key=value]... < commands.txt
using System.Diagnostics;
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;

namespace ZenroRixHost;

public static class Program
{
    const string Help =
@"commands (N = number on the screen, or the control's text, placeholder or name):
  show                 print the screen again
  tap N                tap a button, toolbar item, tab, list row, check box, switch or tappable view
  type N value         type into an entry/editor/search bar, or set a date, time, stepper, picker, check box
  enter N              press return in an entry/editor (Completed) or search in a search bar
  pick N item          choose a picker item (by text or number; <none> clears it)
  date N dd/mm/yyyy    set a date picker       check N   toggle a check box or switch
  draw N [x,y x,y ...] draw a stroke on a drawing (signature) pad
  select N             select a list row (ItemSelected/ItemTapped, SelectionChanged)
  answer text          answer the open dialog (button text or number; a prompt's text; <cancel>)
  back                 the phone's back button (closes a popup that lets itself be dismissed)
  wait [seconds]       let the app work (default 2 s; ends early when a dialog opens)
  quit                 end (so does the end of input)
for type/pick/date/draw, a control named by several words goes in quotes: type ""Informe Senha"" 123
lines starting with # or // are comments";

    static HostLoop _loop;
    static HostDialogs _dialogs;
    static HostScreen _screen;
    static Window _window;
    static IMauiContext _ctx;

    public static int Main(string[] args)
    {
        var data = "hostdata";
        var prefs = new List<(string, string)>();
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--pref" && i + 1 < args.Length)
            {
                var kv = args[++i];
                var eq = kv.IndexOf('=');
                if (eq <= 0) { Console.Error.WriteLine("--pref takes key=value"); return 2; }
                prefs.Add((kv[..eq], kv[(eq + 1)..]));
            }
            else if (args[i] == "--offline") HostConnectivity.Offline = true;
            else { Console.Error.WriteLine("usage: Host [--data DIR] [--pref key=value]... [--offline] < commands\n\n" + Help); return 2; }
        }

        // The culture is fixed to pt-BR whatever the machine's settings are, while a device
        // follows its own language settings. Parsing with CurrentCulture in HostScreen.Type and
        // date formatting in Render depend on it.
        var culture = new CultureInfo("pt-BR");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
        HttpWatch.Start();

        // 1. the UI thread and its dispatcher, before any BindableObject
        _loop = new HostLoop();
        _loop.Watch(TimeSpan.FromSeconds(90));
        SynchronizationContext.SetSynchronizationContext(_loop);
        DispatcherProvider.SetCurrent(new HostDispatcherProvider(_loop));
        // 2. Essentials, before the App is built (its ctor reads AppInfo and Preferences)
        HostEssentials.Install(data, _loop);
        foreach (var (k, v) in prefs) Preferences.Default.Set(k, v);
        // 3. the app's own start
        var mauiApp = ZenroRix.MauiProgram.CreateMauiApp();
        // 4. Application -> Window -> handlers -> Created/Activated
        _dialogs = new HostDialogs();
        _ctx = new MauiContext(new HostServiceProvider(mauiApp.Services, _dialogs));
        var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        HostPlatform.Attach(app, _ctx);
        _window = (Window)((IApplication)app).CreateWindow(new ActivationState(_ctx));
        _window.ModalPushing += (s, e) => HostPlatform.AttachTree(e.Modal, _ctx);
        HostPlatform.Attach(_window, _ctx);
        ((IWindow)_window).Created();
        ((IWindow)_window).Activated();
        if (_window.Page == null) { Console.WriteLine("[host] the app gave the window no page"); return 1; }
        HostPlatform.Attach(_window.Page, _ctx);
        _screen = new HostScreen(_window, _dialogs);

        Settle();
        Console.Write(_screen.Render());

        var echo = Console.IsInputRedirected;
        if (!echo) Console.WriteLine("[host] type a command (help lists them)");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            if (line.StartsWith('#') || line.StartsWith("//")) { if (echo) Console.WriteLine(line); continue; }
            if (echo) Console.WriteLine("> " + line);
            var sp = line.IndexOf(' ');
            var verb = (sp < 0 ? line : line[..sp]).ToLowerInvariant();
            var rest = sp < 0 ? "" : line[(sp + 1)..].Trim();
            if (verb is "quit" or "exit") break;
            string error;
            try { error = verb == "wait" ? Run(verb, rest) : _loop.Timed(() => Run(verb, rest)); }
            catch (Exception e) { error = "the app threw: " + e; }
            if (error != null) { Console.WriteLine("[host] " + error); continue; }
            Settle();
            Console.Write(_screen.Render());
        }
        return 0;
    }

    /// <summary>Does one command; returns an error text, or null.</summary>
    static string Run(string verb, string rest)
    {
        switch (verb)
        {
            case "show": return null;
            case "help": Console.WriteLine(Help); return null;
            case "wait":
                var secs = double.TryParse(rest.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 2;
                var sw = Stopwatch.StartNew();
                while (sw.Elapsed.TotalSeconds < secs && _dialogs.Current == null) _loop.RunOne(10);
                return null;
            case "answer":
                if (_dialogs.Current == null) return "no dialog is open";
                return _dialogs.Current.Answer(rest);
            case "back":
                return Back();
        }

        Target t;
        string error;
        switch (verb)
        {
            case "tap":
            case "select":
            case "check":
            case "enter":
                t = _screen.Find(rest, out error);
                if (t == null) return error;
                if (Blocked(t) is string b1) return b1;
                return verb switch
                {
                    "tap" => _screen.Tap(t),
                    "select" => _screen.Select(t),
                    "check" => t.Kind is "check" or "switch" ? _screen.Tap(t) : $"#{t.N} is not a check box or switch",
                    _ => _screen.Enter(t),
                };
            case "type":
            case "pick":
            case "date":
            case "draw":
                var (r, value) = Split(rest);
                if (r == "") return $"{verb} takes a control and a value";
                t = _screen.Find(r, out error);
                if (t == null) return error;
                if (Blocked(t) is string b2) return b2;
                return verb switch
                {
                    "pick" => _screen.Pick(t, value),
                    "draw" => _screen.Draw(t, value),
                    _ => _screen.Type(t, value),
                };
        }
        return $"unknown command \"{verb}\" (help lists them)";
    }

    /// <summary>An open dialog covers the page; an open popup covers the page but not itself.</summary>
    static string Blocked(Target t)
    {
        if (_dialogs.Current != null) return "a dialog is open: answer it first";
        var pops = _screen.Popups();
        if (pops.Count > 0 && t.El != null && !IsIn(t.El, pops.Last())) return "a popup covers the page";
        return null;
    }

    static bool IsIn(Element e, Element parent)
    {
        for (var p = e; p != null; p = p.Parent) if (p == parent) return true;
        return false;
    }

    /// <summary>The first word (or a "quoted phrase") and the rest.</summary>
    static (string, string) Split(string s)
    {
        if (s.StartsWith('"'))
        {
            var end = s.IndexOf('"', 1);
            if (end > 0) return (s[1..end], s[(end + 1)..].Trim());
        }
        var sp = s.IndexOf(' ');
        return sp < 0 ? (s, "") : (s[..sp], s[(sp + 1)..].Trim());
    }

    static string Back()
    {
        if (_dialogs.Current != null) return "a dialog is open: answer it";
        var popup = _screen.Popups().LastOrDefault();
        if (popup != null)
        {
            if (!popup.CanBeDismissedByTappingOutsideOfPopup) return "the popup can't be dismissed: the app closes it";
            popup.Close();
            return null;
        }
        var modal = _window.Navigation.ModalStack.LastOrDefault();
        if (modal != null)
        {
            if (!modal.SendBackButtonPressed()) _ = _window.Navigation.PopModalAsync();
            return null;
        }
        var depth = (_window.Page as NavigationPage)?.Navigation.NavigationStack.Count ?? 1;
        // On a device, an unhandled back on the root page closes the app. Here the app keeps
        // running and only a note is printed.
        if (!_window.Page.SendBackButtonPressed() && depth <= 1)
            Console.WriteLine("[host] back on the first page: the phone would leave the app");
        return null;
    }

    /// <summary>
    /// Lets the app's async work run on the UI thread until it is quiet: nothing queued for 200 ms,
    /// no HTTP request in flight, no popup spinning (at most 3 s for that), or a dialog waiting; 60 s at most.
    /// </summary>
    static void Settle()
    {
        var sw = Stopwatch.StartNew();
        long last = 0;
        while (sw.ElapsedMilliseconds < 60000)
        {
            if (_loop.RunOne(10)) { last = sw.ElapsedMilliseconds; continue; }
            if (sw.ElapsedMilliseconds - last < 200) continue;
            if (_dialogs.Current != null) break;
            if (HttpWatch.Pending > 0) continue;
            if (_screen.Busy() && sw.ElapsedMilliseconds < 3000) continue;
            // new pages and views get their handlers (Loaded, IsPlatformEnabled), which may queue more work
            HostPlatform.AttachTree(_window.Page, _ctx);
            foreach (var m in _window.Navigation.ModalStack) HostPlatform.AttachTree(m, _ctx);
            foreach (var p in _screen.Popups()) HostPlatform.AttachTree(p, _ctx);
            if (_loop.RunOne(0)) { last = sw.ElapsedMilliseconds; continue; }
            break;
        }
    }
}

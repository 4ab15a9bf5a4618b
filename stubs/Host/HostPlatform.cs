// The host stand-in that does the phone's part for ZenroRix on this machine:
// the UI thread (a queue), the dispatcher, the stand-in handlers and the answers to
// DisplayAlert / DisplayActionSheet / DisplayPromptAsync.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace ZenroRixHost;

/// <summary>The UI thread: a SynchronizationContext whose work runs when the host drains it.</summary>
public sealed class HostLoop : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback Work, object State)> _queue = new();
    public Thread UiThread { get; } = Thread.CurrentThread;
    public bool OnUiThread => Thread.CurrentThread == UiThread;

    /// <summary>
    /// In this stub, posted work runs only when the host calls RunOne, unlike a device's UI thread,
    /// whose loop drains its queue by itself.
    /// </summary>
    public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (OnUiThread) { d(state); return; }
        using var done = new ManualResetEventSlim();
        Post(_ => { try { d(state); } finally { done.Set(); } }, null);
        done.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;

    public void Post(Action a) => Post(_ => a(), null);

    long _started;   // when the work item now running started (Environment.TickCount64), 0 when idle

    /// <summary>Runs one queued work item, waiting up to timeoutMs for one. False when none came.</summary>
    public bool RunOne(int timeoutMs)
    {
        if (!_queue.TryTake(out var w, timeoutMs)) return false;
        try { Timed(() => { w.Work(w.State); return 0; }); }
        catch (Exception e) { Console.WriteLine("[host] unhandled exception in the app (a phone would close the app): " + e); }
        return true;
    }

    /// <summary>Runs app code on the UI thread under the watch below.</summary>
    public T Timed<T>(Func<T> f)
    {
        Volatile.Write(ref _started, Environment.TickCount64);
        try { return f(); }
        finally { Volatile.Write(ref _started, 0); }
    }

    /// <summary>
    /// Ends the host when the UI thread stays blocked (e.g. the app waits on .Result for work that needs
    /// the UI thread): on a phone the app would hang the same way.
    /// </summary>
    public void Watch(TimeSpan limit) => new Thread(() =>
    {
        while (true)
        {
            Thread.Sleep(1000);
            var s = Volatile.Read(ref _started);
            if (s != 0 && Environment.TickCount64 - s > limit.TotalMilliseconds)
            {
                Console.WriteLine($"[host] the app has blocked its UI thread for over {limit.TotalSeconds:0} s (a phone would show 'not responding'); ending");
                Console.Out.Flush();
                Environment.Exit(3);
            }
        }
    }) { IsBackground = true }.Start();
}

public sealed class HostDispatcher : IDispatcher
{
    readonly HostLoop _loop;
    public HostDispatcher(HostLoop loop) { _loop = loop; }
    public bool IsDispatchRequired => !_loop.OnUiThread;
    public bool Dispatch(Action action) { _loop.Post(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Timer t = null;
        t = new Timer(_ => { t.Dispose(); _loop.Post(action); }, null, delay, Timeout.InfiniteTimeSpan);
        return true;
    }
    public IDispatcherTimer CreateTimer() => new HostTimer(_loop);
}

public sealed class HostDispatcherProvider : IDispatcherProvider
{
    readonly HostDispatcher _dispatcher;
    readonly HostLoop _loop;
    public HostDispatcherProvider(HostLoop loop) { _loop = loop; _dispatcher = new HostDispatcher(loop); }
    public IDispatcher GetForCurrentThread() => _loop.OnUiThread ? _dispatcher : null;
}

public sealed class HostTimer : IDispatcherTimer
{
    readonly HostLoop _loop;
    Timer _timer;
    public HostTimer(HostLoop loop) { _loop = loop; }
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;
    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        var period = IsRepeating ? Interval : Timeout.InfiniteTimeSpan;
        _timer = new Timer(_ => _loop.Post(() =>
        {
            if (_timer == null) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, period);
    }

    public void Stop() { _timer?.Dispose(); _timer = null; }
}

/// <summary>Counts HTTP requests in flight, so the host waits for the app's server calls.</summary>
public sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    static int _pending;
    public static int Pending => Volatile.Read(ref _pending);
    public static void Start() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

    public void OnNext(DiagnosticListener l)
    {
        if (l.Name == "HttpHandlerDiagnosticListener")
            l.Subscribe(this, (name, _, _) => name.StartsWith("System.Net.Http.HttpRequestOut"));
    }

    public void OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref _pending);
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref _pending);
    }

    public void OnError(Exception error) { }
    public void OnCompleted() { }
}

/// <summary>An open DisplayAlert / DisplayActionSheet / DisplayPromptAsync, waiting for `answer`.</summary>
public sealed class HostDialog
{
    public string Kind;          // alert, sheet, prompt
    public string Title, Message, Initial, Placeholder;
    public List<string> Buttons = new();
    public Func<string, string> Answer;   // returns an error text, or null when answered
}

public sealed class HostDialogs
{
    readonly List<HostDialog> _open = new();
    public HostDialog Current => _open.FirstOrDefault();

    HostDialog Open(HostDialog d) { _open.Add(d); return d; }
    void Done(HostDialog d) => _open.Remove(d);

    static bool Same(string a, string b) =>
        a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.CurrentCultureIgnoreCase);

    /// <summary>The button named by its text or by its number in the list (1-based).</summary>
    static string Button(HostDialog d, string answer)
    {
        var b = d.Buttons.FirstOrDefault(x => Same(x, answer));
        if (b == null && int.TryParse(answer.TrimStart('#'), out var n) && n >= 1 && n <= d.Buttons.Count) b = d.Buttons[n - 1];
        return b;
    }

    /// <summary>
    /// In this stub an alert is answered with text through HostDialog.Answer, not a tap. The answer
    /// may be a button's text, its 1-based number, or yes or ok for the accept button. With one
    /// button, any other answer also closes the alert with false.
    /// </summary>
    public Task<bool> Alert(Page page, AlertArguments a)
    {
        var tcs = new TaskCompletionSource<bool>();
        var d = new HostDialog { Kind = "alert", Title = a.Title, Message = a.Message };
        if (a.Accept != null) d.Buttons.Add(a.Accept);
        if (a.Cancel != null) d.Buttons.Add(a.Cancel);
        d.Answer = ans =>
        {
            var b = Button(d, ans);
            if (b == null && a.Accept != null && (Same(ans, "yes") || Same(ans, "ok"))) b = a.Accept;
            if (b == null && d.Buttons.Count > 1) return "answer one of: " + string.Join(" | ", d.Buttons);
            Done(d);
            var r = a.Accept != null && b == a.Accept;
            a.SetResult(r);
            tcs.TrySetResult(r);
            return null;
        };
        Open(d);
        return tcs.Task;
    }

    public Task<string> ActionSheet(Page page, ActionSheetArguments a)
    {
        var tcs = new TaskCompletionSource<string>();
        var d = new HostDialog { Kind = "sheet", Title = a.Title };
        if (a.Destruction != null) d.Buttons.Add(a.Destruction);
        d.Buttons.AddRange(a.Buttons ?? Enumerable.Empty<string>());
        if (a.Cancel != null) d.Buttons.Add(a.Cancel);
        d.Answer = ans =>
        {
            var b = Button(d, ans);
            if (b == null) return "answer one of: " + string.Join(" | ", d.Buttons);
            Done(d);
            a.SetResult(b);
            tcs.TrySetResult(b);
            return null;
        };
        Open(d);
        return tcs.Task;
    }

    public Task<string> Prompt(Page page, PromptArguments a)
    {
        var tcs = new TaskCompletionSource<string>();
        var d = new HostDialog { Kind = "prompt", Title = a.Title, Message = a.Message, Initial = a.InitialValue, Placeholder = a.Placeholder };
        // In this stub the prompt result is whatever text is answered, with the literal text
        // <cancel> giving null as a tap on the cancel button would; the Accept and Cancel labels
        // listed here are not checked against the answer.
        d.Buttons.Add(a.Accept ?? "OK");
        d.Buttons.Add(a.Cancel ?? "Cancel");
        d.Answer = ans =>
        {
            Done(d);
            var r = ans == "<cancel>" ? null : ans;
            a.SetResult(r);
            tcs.TrySetResult(r);
            return null;
        };
        Open(d);
        return tcs.Task;
    }
}

/// <summary>The app's services plus the three keyed dialog delegates that MAUI's AlertManager looks for.</summary>
public sealed class HostServiceProvider : IServiceProvider, IKeyedServiceProvider
{
    readonly IServiceProvider _inner;
    readonly Dictionary<(Type, string), object> _keyed = new();

    public HostServiceProvider(IServiceProvider inner, HostDialogs dialogs)
    {
        _inner = inner;
        _keyed[(typeof(Func<Page, AlertArguments, Task<bool>>), "Microsoft.Maui.Controls.DisplayAlert")] =
            (Func<Page, AlertArguments, Task<bool>>)dialogs.Alert;
        _keyed[(typeof(Func<Page, ActionSheetArguments, Task<string>>), "Microsoft.Maui.Controls.DisplayActionSheet")] =
            (Func<Page, ActionSheetArguments, Task<string>>)dialogs.ActionSheet;
        _keyed[(typeof(Func<Page, PromptArguments, Task<string>>), "Microsoft.Maui.Controls.DisplayPrompt")] =
            (Func<Page, PromptArguments, Task<string>>)dialogs.Prompt;
    }

    public object GetService(Type t) => _inner.GetService(t);

    public object GetKeyedService(Type t, object key) =>
        key is string s && _keyed.TryGetValue((t, s), out var v) ? v : (_inner as IKeyedServiceProvider)?.GetKeyedService(t, key);

    public object GetRequiredKeyedService(Type t, object key) =>
        GetKeyedService(t, key) ?? throw new InvalidOperationException($"No keyed service {t} '{key}'");
}

// Stand-in handlers: no platform view, empty property mappers.
public sealed class HostViewHandler : ViewHandler<IView, object>
{
    // A focus request (Entry.Focus()) is granted, as a device does.
    static readonly CommandMapper<IView, HostViewHandler> Cmds = new(ViewCommandMapper)
    {
        [nameof(IView.Focus)] = (h, v, arg) => (arg as FocusRequest)?.TrySetResult(true),
    };
    /// <summary>
    /// The property mapper is empty in this stub, so no property change reaches any platform view,
    /// unlike MAUI's own handlers, which map each property to a native control.
    /// </summary>
    public HostViewHandler() : base(new PropertyMapper<IView, HostViewHandler>(), Cmds) { }
    // A text input gets no platform view: MAUI's HideSoftInputAsync / IsSoftInputShowing then answer
    // false, as a phone with no keyboard shown does (on plain net10.0 a platform view makes them throw).
    protected override object CreatePlatformView() => VirtualView is ITextInput ? null : new object();
}

public sealed class HostElementHandler : ElementHandler<IElement, object>
{
    public HostElementHandler() : base(new PropertyMapper<IElement, HostElementHandler>()) { }
    protected override object CreatePlatformElement() => new object();
}

public sealed class HostWindowHandler : ElementHandler<IWindow, object>
{
    /// <summary>
    /// A display density request is answered with a fixed 1 in this stub, while a MAUI device
    /// reports the density of its own screen.
    /// </summary>
    static readonly CommandMapper<IWindow, HostWindowHandler> Cmds = new()
    {
        ["RequestDisplayDensity"] = (h, w, arg) => (arg as DisplayDensityRequest)?.TrySetResult(1f),
    };
    public HostWindowHandler() : base(new PropertyMapper<IWindow, HostWindowHandler>(), Cmds) { }
    protected override object CreatePlatformElement() => new object();
}

public sealed class HostNavigationHandler : ViewHandler<IStackNavigationView, object>
{
    static readonly CommandMapper<IStackNavigationView, HostNavigationHandler> Cmds = new()
    {
        ["RequestNavigation"] = (h, view, arg) =>
        {
            var req = (NavigationRequest)arg;
            foreach (var p in req.NavigationStack) HostPlatform.Attach(p as Element, h.MauiContext);
            // Navigation finishes at once in this stub, with no native page change or animation,
            // unlike a MAUI device, where NavigationFinished comes after the platform transition
            // ends.
            view.NavigationFinished(req.NavigationStack);
        },
    };
    public HostNavigationHandler() : base(new PropertyMapper<IStackNavigationView, HostNavigationHandler>(), Cmds) { }
    protected override object CreatePlatformView() => new object();
}

public static class HostPlatform
{
    public static void Attach(Element e, IMauiContext ctx)
    {
        if (e is not IElement ie || ie.Handler != null) return;
        IElementHandler h = e switch
        {
            IWindow => new HostWindowHandler(),
            IStackNavigationView => new HostNavigationHandler(),
            IView => new HostViewHandler(),
            Application => new HostElementHandler(),
            _ => null,
        };
        if (h == null) return;
        h.SetMauiContext(ctx);
        ie.Handler = h;
    }

    /// <summary>A handler for the element and every logical descendant, as a device gives them.</summary>
    public static void AttachTree(Element e, IMauiContext ctx)
    {
        if (e == null) return;
        Attach(e, ctx);
        foreach (var c in ((IElementController)e).LogicalChildren.ToList()) AttachTree(c, ctx);
    }
}

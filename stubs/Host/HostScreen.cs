// The host stand-in that does the phone's part for ZenroRix on this machine: the screen.
// Shows the page on top as text (one line a control, interactive ones numbered #n), with any open
// popup and dialog, and does what a finger does to the control a command names.
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Internals;

namespace ZenroRixHost;

public sealed class Target
{
    public int N;
    public string Kind;          // button, toolbar, menu, tab, tap, row, entry, picker, date, time, check, switch, number, draw
    public Element El;
    public List<string> Keys = new();   // what `tap text` matches: the visible text, placeholder, field name…
    // list rows
    public ListView List;
    public ItemsView Items;      // CollectionView, CarouselView
    public object Item;
    public int Index;
    public Cell Cell;
    public View RowTap;          // the view in the row that has a TapGestureRecognizer, if any
}

public sealed class HostScreen
{
    readonly Window _window;
    readonly HostDialogs _dialogs;
    readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _realised = new();
    public readonly List<Target> Targets = new();
    const int MaxRows = 100;   // rows shown per list; a longer list is cut (filter it in the app)
    StringBuilder _sb;
    Dictionary<Element, string> _names;
    int _snackbars;

    public HostScreen(Window window, HostDialogs dialogs) { _window = window; _dialogs = dialogs; }

    /// <summary>From the window's page down to the page shown: NavigationPage, TabbedPage, FlyoutPage, Shell.</summary>
    public List<Page> Chain()
    {
        var chain = new List<Page>();
        Page p = _window.Navigation.ModalStack.LastOrDefault() ?? _window.Page;
        while (p != null && !chain.Contains(p))
        {
            chain.Add(p);
            p = p switch
            {
                NavigationPage n => n.CurrentPage,
                TabbedPage t => t.CurrentPage,
                FlyoutPage f => f.Detail,
                Shell s => s.CurrentPage,
                _ => null,
            };
        }
        return chain;
    }

    /// <summary>Open CommunityToolkit popups (the stand-in's list), oldest first. Like the toolkit's
    /// dialogs they cover the whole window until closed.</summary>
    public List<Popup> Popups() => Popup.Open.ToList();

    /// <summary>Still working: an open popup shows a running ActivityIndicator.</summary>
    public bool Busy() => Popups().Any(p => Descendants(p).OfType<ActivityIndicator>().Any(a => a.IsRunning && a.IsVisible));

    static IEnumerable<Element> Descendants(Element e)
    {
        foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
        {
            yield return c;
            foreach (var d in Descendants(c)) yield return d;
        }
    }

    // ---------- rendering ----------

    public string Render()
    {
        Targets.Clear();
        _sb = new StringBuilder();
        var chain = Chain();
        var top = chain.LastOrDefault();
        if (top == null) return "=== (no page) ===\n";
        _names = Names(chain);

        var depth = (top.Navigation?.NavigationStack.Count ?? 0);
        var title = string.Join(" > ", chain.Where(p => p is not NavigationPage && !string.IsNullOrEmpty(p.Title)).Select(p => p.Title));
        Line(0, $"=== {title} ({top.GetType().Name}) stack {depth}, modals {_window.Navigation.ModalStack.Count}, theme {Application.Current?.UserAppTheme}{(top.IsBusy ? ", busy" : "")} ===");
        foreach (var tp in chain.OfType<TabbedPage>())
            Line(0, "tabs: " + string.Join("  ", tp.Children.Select(c => Add("tab", c, c.Title) + (c == tp.CurrentPage ? $" [{c.Title}]*" : $" [{c.Title}]"))));
        var items = chain.Where(p => p is not NavigationPage).SelectMany(p => p.ToolbarItems).ToList();
        if (items.Count > 0)
            Line(0, "toolbar: " + string.Join("  ", items.Select(t => Add("toolbar", t, MenuText(t)) + $" [{MenuText(t)}]{Off(t.IsEnabled)}")));

        Walk(top is ContentPage cp ? cp.Content : top, 1, null);

        foreach (var pop in Popups())
        {
            Line(0, "--- popup" + (pop.CanBeDismissedByTappingOutsideOfPopup ? " (back dismisses it)" : "") + " ---");
            Walk(pop, 1, null);
        }

        foreach (var msg in SnackbarExtensions.Shown.Skip(_snackbars)) Line(0, "--- snackbar: " + msg);
        _snackbars = SnackbarExtensions.Shown.Count;

        var d = _dialogs.Current;
        if (d != null)
        {
            Line(0, $"--- {d.Kind}: {d.Title} ---");
            if (!string.IsNullOrEmpty(d.Message)) Line(1, d.Message.Replace("\n", "\n  "));
            if (d.Kind == "prompt") Line(1, $"answer: the text ({d.Buttons[0]}; initial {Q(d.Initial)}, placeholder {Q(d.Placeholder)}) or <cancel> ({d.Buttons[1]})");
            else Line(1, "answer: " + string.Join(" | ", d.Buttons.Select((b, i) => $"{i + 1}:{b}")));
        }
        return _sb.ToString();
    }

    /// <summary>x:Name and code-behind field names of the elements, to show and to match.</summary>
    static Dictionary<Element, string> Names(IEnumerable<Page> pages)
    {
        var names = new Dictionary<Element, string>();
        foreach (var p in pages)
            for (var t = p.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(p) is Element e && !names.ContainsKey(e))
                        names[e] = f.Name;
        return names;
    }

    void Line(int indent, string text) => _sb.Append(new string(' ', indent * 2)).Append(text).Append('\n');

    string Add(string kind, Element el, string text, Action<Target> more = null, params string[] keys)
    {
        var t = new Target { N = Targets.Count + 1, Kind = kind, El = el };
        t.Keys.Add(text ?? "");
        t.Keys.AddRange(keys.Where(k => !string.IsNullOrEmpty(k)));
        if (el != null && _names.TryGetValue(el, out var name)) t.Keys.Add(name);
        more?.Invoke(t);
        Targets.Add(t);
        return "#" + t.N;
    }

    string Name(Element e) => e != null && _names.TryGetValue(e, out var n) ? $" ({n})" : "";
    static string Off(bool enabled) => enabled ? "" : " (disabled)";
    static string Q(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

    static string MenuText(MenuItem m) => !string.IsNullOrEmpty(m.Text) ? m.Text : Source(m.IconImageSource);

    static string Source(ImageSource s) => s switch
    {
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.ToString(),
        FontImageSource f => f.Glyph,
        null => "",
        _ => "(image)",
    };

    static string LabelText(Label l) =>
        l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

    static bool HasTap(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    /// <summary>One line a control. In a list row (row != null) labels are already in the row's text.</summary>
    void Walk(Element e, int ind, Target row)
    {
        if (e == null) return;
        if (e is VisualElement ve && !ve.IsVisible) return;
        var tap = e is View tv && HasTap(tv) && (row == null || row.RowTap != tv);
        var off = e is VisualElement v2 ? Off(v2.IsEnabled) : "";
        switch (e)
        {
            case Label l:
                if (tap) Line(ind, $"{Add("tap", l, LabelText(l))} {Q(LabelText(l))} (tap){Name(l)}{off}");
                else if (row == null && !string.IsNullOrEmpty(LabelText(l))) Line(ind, Q(LabelText(l)) + Name(l));
                return;
            case Button b:
                Line(ind, $"{Add("button", b, b.Text, null, Source(b.ImageSource))} [{(string.IsNullOrEmpty(b.Text) ? Source(b.ImageSource) : b.Text)}]{Name(b)}{off}");
                return;
            case ImageButton ib:
                Line(ind, $"{Add("button", ib, Source(ib.Source))} [{Source(ib.Source)}]{Name(ib)}{off}");
                return;
            case Entry en:
                Line(ind, $"{Add("entry", en, en.Placeholder, null, en.Text)} entry {Q(en.IsPassword ? new string('•', en.Text?.Length ?? 0) : en.Text)} ({en.Placeholder}){Name(en)}{off}{(en.IsReadOnly ? " (read-only)" : "")}");
                return;
            case Editor ed:
                Line(ind, $"{Add("entry", ed, ed.Placeholder, null, ed.Text)} editor {Q(ed.Text)} ({ed.Placeholder}){Name(ed)}{off}{(ed.IsReadOnly ? " (read-only)" : "")}");
                return;
            case SearchBar sb:
                Line(ind, $"{Add("entry", sb, sb.Placeholder, null, sb.Text)} search {Q(sb.Text)} ({sb.Placeholder}){Name(sb)}{off}");
                return;
            case Picker p:
            {
                var list = (IItemDelegate<string>)p;
                var opts = Enumerable.Range(0, list.GetCount()).Select(i => $"{i + 1}:{list.GetItem(i)}");
                var sel = p.SelectedIndex >= 0 && p.SelectedIndex < list.GetCount() ? list.GetItem(p.SelectedIndex) : "";
                Line(ind, $"{Add("picker", p, p.Title, null, sel)} picker {p.Title} = {Q(sel)}{Name(p)}{off}  {{{string.Join(" | ", opts)}}}");
                return;
            }
            case DatePicker dp:
                Line(ind, $"{Add("date", dp, dp.Date?.ToString(string.IsNullOrEmpty(dp.Format) ? "d" : dp.Format))} date {dp.Date?.ToString(string.IsNullOrEmpty(dp.Format) ? "d" : dp.Format)}{Name(dp)}{off}");
                return;
            case TimePicker tp:
                Line(ind, $"{Add("time", tp, tp.Time?.ToString())} time {tp.Time}{Name(tp)}{off}");
                return;
            case CheckBox cb:
                Line(ind, $"{Add("check", cb, null)} [{(cb.IsChecked ? "x" : " ")}]{Name(cb)}{off}");
                return;
            case Switch sw:
                Line(ind, $"{Add("switch", sw, null)} switch {(sw.IsToggled ? "on" : "off")}{Name(sw)}{off}");
                return;
            case Stepper st:
                Line(ind, $"{Add("number", st, null)} stepper {st.Value}{Name(st)}{off}");
                return;
            case Slider sl:
                Line(ind, $"{Add("number", sl, null)} slider {sl.Value}{Name(sl)}{off}");
                return;
            case ActivityIndicator ai:
                if (ai.IsRunning) Line(ind, "(loading…)");
                return;
            case ProgressBar pb:
                Line(ind, $"progress {pb.Progress:P0}");
                return;
            case Image im:
                if (tap) Line(ind, $"{Add("tap", im, Source(im.Source))} [image {Source(im.Source)}] (tap){Name(im)}");
                else if (row == null) Line(ind, $"[image {Source(im.Source)}]{Name(im)}");
                return;
            case AvatarView av:
                if (row == null) Line(ind, $"[avatar {av.Text}]{Name(av)}");
                return;
            case WebView wv:
                Line(ind, $"[web {(wv.Source as UrlWebViewSource)?.Url ?? (wv.Source as HtmlWebViewSource)?.Html}]");
                return;
            case ListView lv:
                ListRows(lv, ind);
                return;
            case ItemsView iv:
                ItemRows(iv, ind);
                return;
        }
        if (e is DrawingView dv)
        {
            Line(ind, $"{Add("draw", dv, "drawing")} drawing ({dv.Lines.Count} lines){Name(dv)}");
            return;
        }
        if (tap)
        {
            var summary = string.Join(" | ", Descendants(e).OfType<Label>().Where(l => l.IsVisible).Select(LabelText).Where(s => !string.IsNullOrEmpty(s)).Take(4));
            Line(ind, $"{Add("tap", e, summary)} (tap) {summary}{Name(e)}");
            ind++;
        }
        foreach (var c in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
            Walk(c, ind, row);
    }

    /// <summary>The texts of a row, in order.</summary>
    static string Flatten(Element e)
    {
        if (e == null) return "";
        var parts = new[] { e }.Concat(Descendants(e))
            .Where(x => x is not VisualElement v || (v.IsVisible && !Hidden(v)))
            .Select(x => x switch
            {
                Label l => LabelText(l),
                Entry en => en.Text,
                AvatarView av => $"[avatar {av.Text} {Source((av.Content as Image)?.Source)}]",
                _ => null,
            })
            .Where(s => !string.IsNullOrWhiteSpace(s));
        return string.Join(" | ", parts);
    }

    static bool Hidden(VisualElement v)
    {
        for (var p = v.Parent as VisualElement; p != null; p = p.Parent as VisualElement)
            if (!p.IsVisible) return true;
        return false;
    }

    static View FirstTap(View v) =>
        v == null ? null : HasTap(v) ? v : Descendants(v).OfType<View>().FirstOrDefault(x => x.IsVisible && HasTap(x));

    void ListRows(ListView lv, int ind)
    {
        var items = lv.ItemsSource?.Cast<object>().ToList() ?? new();
        Line(ind, $"list{Name(lv)}: {items.Count} rows{Off(lv.IsEnabled)}");
        var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
        for (var i = 0; i < items.Count; i++)
        {
            if (i == MaxRows) { Line(ind + 1, $"(… {items.Count - MaxRows} more rows not shown)"); break; }
            var cell = cells[i];
            var view = (cell as ViewCell)?.View;
            var text = cell switch
            {
                TextCell tc => tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " | " + tc.Detail),
                SwitchCell sc => sc.Text + (sc.On ? " (on)" : " (off)"),
                EntryCell ec => ec.Label + " " + ec.Text,
                ViewCell => Flatten(view),
                _ => items[i]?.ToString(),
            };
            var item = items[i];
            var index = i;
            Target row = null;
            var mark = Equals(lv.SelectedItem, item) ? "*" : "·";
            Line(ind + 1, $"{Add("row", cell, text, t => { t.List = lv; t.Item = item; t.Index = index; t.Cell = cell; t.RowTap = FirstTap(view); row = t; })} {mark} {text}");
            if (view != null) Walk(view, ind + 2, row);
            foreach (var m in cell.ContextActions)
                Line(ind + 2, $"{Add("menu", m, m.Text)} … {m.Text}{Off(m.IsEnabled)}");
        }
    }

    void ItemRows(ItemsView iv, int ind)
    {
        var items = iv.ItemsSource?.Cast<object>().ToList() ?? new();
        Line(ind, $"{iv.GetType().Name.Replace("View", "").ToLowerInvariant()}{Name(iv)}: {items.Count} items{Off(iv.IsEnabled)}");
        // Each item keeps one view, built from its template (through the selector if there is one)
        // the first time the item appears. The view is kept for as long as the item stays in
        // ItemsSource, and its state carries over between renders. A device CollectionView instead
        // builds views only for items in sight and reuses them while scrolling.
        var cache = _realised.GetValue(iv, _ => new Dictionary<object, View>());
        var now = items.Where(x => x != null).ToHashSet();
        foreach (var gone in cache.Keys.Where(k => !now.Contains(k)).ToList()) cache.Remove(gone);
        var sel = iv as SelectableItemsView;
        for (var i = 0; i < items.Count; i++)
        {
            if (i == MaxRows) { Line(ind + 1, $"(… {items.Count - MaxRows} more items not shown)"); break; }
            var item = items[i];
            if (item != null && !cache.TryGetValue(item, out var view))
            {
                var tpl = iv.ItemTemplate;
                tpl = (tpl as DataTemplateSelector)?.SelectTemplate(item, iv) ?? tpl;
                view = tpl?.CreateContent() as View;
                if (view != null) view.BindingContext = item;
                cache[item] = view;
            }
            view = item == null ? null : cache[item];
            var text = view != null ? Flatten(view) : item?.ToString();
            var index = i;
            Target row = null;
            var mark = sel != null && (Equals(sel.SelectedItem, item) || (sel.SelectedItems?.Contains(item) ?? false)) ? "*" : "·";
            Line(ind + 1, $"{Add("row", view, text, t => { t.Items = iv; t.Item = item; t.Index = index; t.RowTap = FirstTap(view); row = t; })} {mark} {text}");
            if (view != null) Walk(view, ind + 2, row);
        }
    }

    // ---------- finding what a command names ----------

    /// <summary>By number (#3 or 3) or by text: exact first, then the beginning, then anywhere (case ignored).</summary>
    public Target Find(string r, out string error)
    {
        error = null;
        r = r.Trim();
        if (r.Length > 1 && r.StartsWith('"') && r.EndsWith('"')) r = r[1..^1];
        if (int.TryParse(r.TrimStart('#'), out var n))
        {
            if (n >= 1 && n <= Targets.Count) return Targets[n - 1];
            error = $"no #{n} on the screen";
            return null;
        }
        var cmp = StringComparison.CurrentCultureIgnoreCase;
        foreach (var test in new Func<string, bool>[] { k => k.Equals(r, cmp), k => k.StartsWith(r, cmp), k => k.Contains(r, cmp) })
        {
            var found = Targets.Where(t => t.Keys.Any(k => k != null && test(k.Trim()))).ToList();
            if (found.Count > 1) Console.WriteLine($"[host] \"{r}\" matches {string.Join(", ", found.Select(t => "#" + t.N))}; using #{found[0].N}");
            if (found.Count > 0) return found[0];
        }
        error = $"nothing on the screen called \"{r}\"";
        return null;
    }

    // ---------- what a finger does ----------

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);

    static void Tapped(View v)
    {
        foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            SendTapped.Invoke(g, new object[] { v, null });
    }

    /// <summary>Returns an error text, or null when done.</summary>
    public string Tap(Target t)
    {
        if (t.El is VisualElement ve && !ve.IsEnabled) return $"#{t.N} is disabled";
        switch (t.Kind)
        {
            case "button":
                // SendClicked raises Clicked and runs Command directly. The Pressed and Released
                // events that a real finger also causes do not fire here.
                if (t.El is Button b) b.SendClicked(); else ((ImageButton)t.El).SendClicked();
                return null;
            case "toolbar":
            case "menu":
                if (!((MenuItem)t.El).IsEnabled) return $"#{t.N} is disabled";
                ((IMenuItemController)t.El).Activate();
                return null;
            case "tab":
                var page = (Page)t.El;
                ((TabbedPage)page.Parent).CurrentPage = page;
                return null;
            case "tap":
                Tapped((View)t.El);
                return null;
            case "check":
                ((CheckBox)t.El).IsChecked = !((CheckBox)t.El).IsChecked;
                return null;
            case "switch":
                ((Switch)t.El).IsToggled = !((Switch)t.El).IsToggled;
                return null;
            case "row":
                if (t.RowTap != null) { Tapped(t.RowTap); return null; }
                return Select(t);
            default:
                return $"#{t.N} is a {t.Kind}: use " + (t.Kind == "draw" ? "draw" : t.Kind == "picker" ? "pick" : "type");
        }
    }

    public string Select(Target t)
    {
        if (t.Kind != "row") return $"#{t.N} is not a list row";
        if (t.List is ListView lv)
        {
            if (!lv.IsEnabled) return "the list is disabled";
            lv.NotifyRowTapped(t.Index, t.Cell);
        }
        else if (t.Items is SelectableItemsView cv)
        {
            // In Multiple mode a device tap on an item that is already selected deselects it. Here
            // the item is only added to SelectedItems.
            if (cv.SelectionMode == SelectionMode.Multiple) cv.SelectedItems.Add(t.Item);
            else if (cv.SelectionMode == SelectionMode.Single) cv.SelectedItem = t.Item;
            else return "the list does not select (SelectionMode None)";
        }
        else return "this list does not select";
        return null;
    }

    public string Type(Target t, string value)
    {
        if (t.El is VisualElement ve && !ve.IsEnabled) return $"#{t.N} is disabled";
        switch (t.El)
        {
            case InputView iv:
                if (iv.IsReadOnly) return $"#{t.N} is read-only";
                if (iv.MaxLength >= 0 && value.Length > iv.MaxLength) value = value[..iv.MaxLength];
                // The whole value is set in one assignment. TextChanged fires once with the final
                // text, instead of once per keystroke as with a device keyboard.
                iv.Text = value;
                return null;
            case DatePicker dp:
                if (!DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var d)) return "not a date: " + value;
                if (d < dp.MinimumDate || d > dp.MaximumDate) return "date out of the picker's range";
                dp.Date = d;
                return null;
            case TimePicker tp:
                if (!TimeSpan.TryParse(value, out var ts)) return "not a time: " + value;
                tp.Time = ts;
                return null;
            case Stepper or Slider:
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out var x)
                    && !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out x)) return "not a number: " + value;
                // Any number is accepted here, not only steps of the stepper's Increment. The
                // control's own Minimum and Maximum still coerce the value.
                if (t.El is Stepper st) st.Value = x; else ((Slider)t.El).Value = x;
                return null;
            case Picker:
                return Pick(t, value);
            case CheckBox or Switch:
                var on = value.Trim().ToLowerInvariant() is "1" or "true" or "on" or "sim" or "s" or "yes" or "x";
                if (t.El is CheckBox cb) cb.IsChecked = on; else ((Switch)t.El).IsToggled = on;
                return null;
        }
        return $"#{t.N} ({t.Kind}) takes no typing";
    }

    public string Pick(Target t, string value)
    {
        if (t.El is not Picker p) return $"#{t.N} is not a picker";
        if (!p.IsEnabled) return $"#{t.N} is disabled";
        var list = (IItemDelegate<string>)p;
        var opts = Enumerable.Range(0, list.GetCount()).Select(list.GetItem).ToList();
        value = value.Trim();
        if (value == "<none>") { p.SelectedIndex = -1; return null; }
        var cmp = StringComparison.CurrentCultureIgnoreCase;
        var i = opts.FindIndex(o => string.Equals(o?.Trim(), value, cmp));
        if (i < 0 && int.TryParse(value, out var n) && n >= 1 && n <= opts.Count) i = n - 1;
        if (i < 0) i = opts.FindIndex(o => o != null && o.StartsWith(value, cmp));
        if (i < 0) i = opts.FindIndex(o => o != null && o.Contains(value, cmp));
        if (i < 0) return $"no item \"{value}\" in {string.Join(" | ", opts)}";
        p.SelectedIndex = i;
        return null;
    }

    /// <summary>A finger stroke on a DrawingView: through the points "x,y x,y ...", or a zigzag.</summary>
    public string Draw(Target t, string points)
    {
        if (t.El is not DrawingView dv) return $"#{t.N} is not a drawing";
        var pts = points.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(','))
            .Where(p => p.Length == 2 && float.TryParse(p[0], CultureInfo.InvariantCulture, out _) && float.TryParse(p[1], CultureInfo.InvariantCulture, out _))
            .Select(p => new PointF(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture))).ToArray();
        if (pts.Length == 0) pts = new PointF[] { new(10, 60), new(40, 20), new(70, 80), new(100, 30), new(130, 70), new(160, 40) };
        dv.AddLine(pts);
        return null;
    }

    public string Enter(Target t)
    {
        switch (t.El)
        {
            case Entry en: en.SendCompleted(); return null;
            case Editor ed: ed.SendCompleted(); return null;
            case SearchBar sb: ((ISearchBarController)sb).OnSearchButtonPressed(); return null;
        }
        return $"#{t.N} is not an entry";
    }
}

// Stand-in for the phone's platform: draws the current page as text, numbering every element a person
// can use, with the open dialogs at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SpaManagerMobile.Host
{
    public partial class PhoneHost
    {
        private class ListItem { public ListView List; public int Group, Index; public Cell Cell; }
        private class CollectionItem { public SelectableItemsView View; public object Item; }

        private string Render()
        {
            _targets.Clear();
            var sb = new StringBuilder();
            var chain = Chain();
            if (chain.Count == 0) return "(kein Bild)" + Environment.NewLine;
            var leaf = chain[chain.Count - 1];
            var back = chain.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1) ? "← " : "";
            sb.AppendLine($"=== {back}{(string.IsNullOrEmpty(leaf.Title) ? "(" + leaf.GetType().Name + ")" : leaf.Title)} ===");
            var tools = chain.SelectMany(p => p.ToolbarItems).ToList();
            var primary = tools.Where(t => t.Order != ToolbarItemOrder.Secondary).Select(t => Number(t, ToolText(t))).ToList();
            var menu = tools.Where(t => t.Order == ToolbarItemOrder.Secondary).OrderBy(t => t.Priority).Select(t => Number(t, ToolText(t))).ToList();
            if (primary.Count > 0) sb.AppendLine("Leiste: " + string.Join("  ", primary));
            if (menu.Count > 0) sb.AppendLine("Menü: " + string.Join("  ", menu));
            sb.AppendLine(new string('-', 40));
            var content = leaf is ContentPage cp ? new Element[] { cp.Content } : leaf.LogicalChildren.ToArray();
            foreach (var line in content.Where(e => e != null).SelectMany(Walk)) sb.AppendLine(line);
            foreach (var dialog in _dialogs) sb.Append(DialogText(dialog));
            return sb.ToString();
        }

        /// <summary>A glyph of an icon font is shown as „Symbol …“ (with the code of a private-use character).</summary>
        private static string Symbol(string text, string fontFamily) =>
            string.IsNullOrEmpty(fontFamily) || string.IsNullOrEmpty(text) || text.Length > 2 ? text
                : "(Symbol " + string.Concat(text.Select(c => c < 128 ? c.ToString() : ((int)c).ToString("x4"))) + ")";

        private static string ToolText(ToolbarItem t)
        {
            var text = !string.IsNullOrEmpty(t.Text) ? t.Text
                : t.IconImageSource is FontImageSource f ? Symbol(f.Glyph, "icon")
                : t.IconImageSource is FileImageSource file ? "Symbol " + file.File : "(ohne Text)";
            return text + (t.IsEnabled ? "" : " (inaktiv)");
        }

        private string Number(object target, string text)
        {
            _targets.Add((target, text));
            return $"[{_targets.Count}] {text}";
        }

        private static string Named(string kind, string name) => string.IsNullOrEmpty(name) ? kind : $"{kind} „{name}“";

        /// <summary>
        /// A password field shows three stars whatever the length of its text, unlike a real
        /// password entry, which masks each character it holds.
        /// </summary>
        private static string Password(string text) => string.IsNullOrEmpty(text) ? "" : new string('*', 3);

        private List<string> Walk(Element e)
        {
            var lines = new List<string>();
            if (e is VisualElement ve && !ve.IsVisible) return lines;
            var off = e is VisualElement v2 && !v2.IsEnabled ? " (inaktiv)" : "";
            var tappable = e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            var index = _targets.Count;
            if (tappable) _targets.Add((e, ""));
            switch (e)
            {
                case Label l: lines.Add(l.FormattedText?.ToString() ?? Symbol(l.Text, l.FontFamily)); break;
                case Entry x: lines.Add(Number(x, $"{Named("Feld", x.Placeholder)}: {(x.IsPassword ? Password(x.Text) : x.Text)}{off}")); break;
                case Editor x: lines.Add(Number(x, $"{Named("Textfeld", x.Placeholder)}: {x.Text}{off}")); break;
                case SearchBar x: lines.Add(Number(x, $"{Named("Suche", x.Placeholder)}: {x.Text}{off}")); break;
                case Button x: lines.Add(Number(x, $"<{x.Text}>{off}")); break;
                case Picker x: lines.Add(Number(x, $"{Named("Auswahl", x.Title)}: {(x.SelectedIndex >= 0 && x.SelectedIndex < x.Items.Count ? x.Items[x.SelectedIndex] : "")}{off}")); break;
                // The picker's Format property is ignored and the date is always written as day,
                // month and year, whereas Xamarin.Forms renderers show the date in the picker's
                // Format.
                case DatePicker x: lines.Add(Number(x, $"Datum: {x.Date:dd.MM.yyyy}{off}")); break;
                // The picker's Format property is ignored here too and the time is always written
                // as 24-hour hours and minutes, whereas Xamarin.Forms renderers show it in the
                // picker's Format.
                case TimePicker x: lines.Add(Number(x, $"Uhrzeit: {DateTime.Today.Add(x.Time):HH:mm}{off}")); break;
                case Switch x: lines.Add(Number(x, $"Schalter: {(x.IsToggled ? "an" : "aus")}{off}")); break;
                case ActivityIndicator x: if (x.IsRunning) lines.Add("(lädt …)"); break;
                case Image x: lines.Add("Bild: " + ImageText(x.Source)); break;
                case ListView x:
                    if (x.Header is Element header) lines.AddRange(Walk(header));
                    foreach (var (group, i, cell) in Cells(x))
                    {
                        var text = CellLines(cell);
                        if (i < 0) { lines.AddRange(text.Select(t => "## " + t)); continue; }
                        var item = Number(new ListItem { List = x, Group = group, Index = i, Cell = cell }, string.Join(" ", text));
                        lines.Add("• " + item);
                    }
                    break;
                case CarouselView x:
                    var pages = ItemViews(x);
                    if (pages.Count == 0) break;
                    var pos = Math.Max(0, Math.Min(x.Position, pages.Count - 1));
                    lines.Add($"<< Seite {pos + 1}/{pages.Count} (swipe left/right) >>");
                    if (pages[pos] != null) lines.AddRange(Walk(pages[pos]));
                    break;
                case ItemsView x:
                    var items = x.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    var itemViews = ItemViews(x);
                    for (var i = 0; i < itemViews.Count; i++)
                    {
                        if (itemViews[i] == null) continue;
                        var text = Walk(itemViews[i]);
                        if (x is SelectableItemsView s && s.SelectionMode != SelectionMode.None)
                            lines.Add("• " + Number(new CollectionItem { View = s, Item = items[i] }, string.Join(" / ", text)));
                        else lines.AddRange(text.Select(t => "• " + t));
                    }
                    break;
                case Grid g:
                    foreach (var row in g.Children.Where(c => c.IsVisible).GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                    {
                        var parts = row.OrderBy(Grid.GetColumn).Select(Walk).Where(p => p.Count > 0).ToList();
                        if (parts.Count > 1 && parts.All(p => p.Count <= 3)) lines.Add(string.Join(" | ", parts.Select(p => string.Join(" / ", p))));
                        else lines.AddRange(parts.SelectMany(p => p));
                    }
                    break;
                case StackLayout s when s.Orientation == StackOrientation.Horizontal:
                    var cols = s.Children.Select(Walk).Where(p => p.Count > 0).Select(p => string.Join(" / ", p)).ToList();
                    if (cols.Count > 0) lines.Add(string.Join(" | ", cols));
                    break;
                default:
                    foreach (var child in e.LogicalChildren) lines.AddRange(Walk(child));
                    break;
            }
            lines.RemoveAll(string.IsNullOrWhiteSpace);
            if (tappable)
            {
                var text = string.Join(" / ", lines);
                _targets[index] = (e, text);
                if (lines.Count == 0) lines.Add("(Fläche)");
                lines[0] = $"[{index + 1}] " + lines[0];
            }
            return lines;
        }

        private List<string> CellLines(Cell cell)
        {
            switch (cell)
            {
                case ViewCell vc: return vc.View == null ? new List<string>() : Walk(vc.View);
                case TextCell tc: return new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
                case SwitchCell sc: return new List<string> { $"{sc.Text}: {(sc.On ? "an" : "aus")}" };
                case EntryCell ec: return new List<string> { $"{ec.Label}: {ec.Text}" };
                default: return new List<string> { cell?.BindingContext?.ToString() ?? "" };
            }
        }

        private static string ImageText(ImageSource source)
        {
            switch (source)
            {
                case null: return "(leer)";
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.ToString();
                case FontImageSource f: return Symbol(f.Glyph, "icon");
                case StreamImageSource _: return "(Bilddaten)";
                default: return source.ToString();
            }
        }

        private static string DialogText(object dialog)
        {
            var sb = new StringBuilder(new string('=', 40) + Environment.NewLine);
            switch (dialog)
            {
                case AlertArguments a:
                    sb.AppendLine($"MELDUNG: {a.Title}").AppendLine(a.Message);
                    sb.AppendLine("Antworten (answer …): " + string.Join("  ", new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => $"<{b}>")));
                    break;
                case ActionSheetArguments s:
                    sb.AppendLine($"AUSWAHL: {s.Title}");
                    foreach (var b in new[] { s.Destruction }.Concat(s.Buttons ?? new string[0]).Concat(new[] { s.Cancel }).Where(b => b != null))
                        sb.AppendLine($"  <{b}>");
                    sb.AppendLine("(answer <Option>)");
                    break;
                case PromptArguments p:
                    sb.AppendLine($"EINGABE: {p.Title}").AppendLine(p.Message);
                    sb.AppendLine($"Feld „{p.Placeholder}“: {p.InitialValue}");
                    sb.AppendLine($"(prompt <Text> = <{p.Accept}>, prompt = <{p.Cancel}>)");
                    break;
            }
            return sb.ToString();
        }
    }
}

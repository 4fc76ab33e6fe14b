// Stand-in for the phone's platform: carries out what a person does on the phone, given as text commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SpaManagerMobile.Host
{
    /// <summary>A command that cannot be carried out (shown without a stack frame).</summary>
    public class HostError : Exception { public HostError(string message) : base(message) { } }

    public partial class PhoneHost
    {
        public const string Help =
            "Befehle: show | type <ziel> <text> | tap <ziel> | pick <ziel> <eintrag> | date <ziel> TT.MM.JJJJ | time <ziel> HH:MM\n" +
            "  | toggle <ziel> | swipe left|right | answer <knopf> | prompt [<text>] | back | photo [<datei>] | quit\n" +
            "  <ziel> = Nummer [n] oder ein Text des Elements (erster Treffer).";

        private void Execute(string command)
        {
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            if (_dialogs.Count > 0 && !new[] { "show", "answer", "prompt", "back", "photo", "help", "" }.Contains(verb))
                throw new HostError("Ein Dialog ist offen: erst answer/prompt/back.");
            switch (verb)
            {
                case "":
                case "show":
                    return;
                case "help":
                    Note(Help);
                    return;
                case "type":
                    {
                        // Setting Text directly raises only property-change events such as
                        // TextChanged; unlike typing on a phone, this stub fires no Focused,
                        // Unfocused or Completed event.
                        var (target, text) = Split(rest);
                        ((InputView)Find(target, t => t is InputView)).Text = text;
                        return;
                    }
                case "tap":
                    Tap(Find(rest, t => t is Button || t is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                        || t is ListItem || t is CollectionItem || t is ToolbarItem));
                    return;
                case "pick":
                    {
                        var (target, text) = Split(rest);
                        var picker = (Picker)Find(target, t => t is Picker);
                        text = text.Trim('"');
                        var items = picker.Items.ToList();
                        var i = items.FindIndex(s => string.Equals(s, text, StringComparison.OrdinalIgnoreCase));
                        if (i < 0) i = items.FindIndex(s => s != null && s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                        if (i < 0) throw new HostError($"Kein Eintrag „{text}“. Einträge: {string.Join(", ", items)}");
                        picker.SelectedIndex = i;
                        return;
                    }
                case "date":
                    {
                        var (target, text) = Split(rest);
                        ((DatePicker)Find(target, t => t is DatePicker)).Date = DateTime.ParseExact(text, "d.M.yyyy", CultureInfo.InvariantCulture);
                        return;
                    }
                case "time":
                    {
                        var (target, text) = Split(rest);
                        ((TimePicker)Find(target, t => t is TimePicker)).Time = DateTime.ParseExact(text, "H:mm", CultureInfo.InvariantCulture).TimeOfDay;
                        return;
                    }
                case "toggle":
                    var toggle = (Switch)Find(rest, t => t is Switch);
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case "swipe":
                    Swipe(rest.ToLowerInvariant());
                    return;
                case "answer":
                    Answer(rest);
                    return;
                case "prompt":
                    if (!(_dialogs.LastOrDefault() is PromptArguments prompt)) throw new HostError("Keine Eingabe offen.");
                    _dialogs.Remove(prompt);
                    // An empty prompt command answers null, as a cancel would; on the phone,
                    // accepting an empty entry gives an empty string instead.
                    prompt.SetResult(rest.Length > 0 ? rest : null);
                    return;
                case "back":
                    Back();
                    return;
                case "photo":
                    Environment.SetEnvironmentVariable("SPA_PHOTO_FILE", rest.Length > 0 ? Path.GetFullPath(rest) : null);
                    Note(rest.Length > 0 ? $"Kamera/Galerie liefert {Path.GetFullPath(rest)}" + (File.Exists(rest) ? "" : " (Datei fehlt)") : "Kamera/Galerie liefert nichts.");
                    return;
                case "quit":
                    return;
                default:
                    throw new HostError("Unbekannter Befehl. " + Help);
            }
        }

        private static (string Target, string Text) Split(string rest)
        {
            if (rest.StartsWith("\""))
            {
                var end = rest.IndexOf('"', 1);
                if (end > 0) return (rest.Substring(1, end - 1), rest.Substring(end + 1).Trim());
            }
            var space = rest.IndexOf(' ');
            return space < 0 ? (rest, "") : (rest.Substring(0, space), rest.Substring(space + 1).Trim());
        }

        /// <summary>The element with the number, or the first fitting one whose text contains the given text.</summary>
        private object Find(string target, Func<object, bool> fits)
        {
            target = target?.Trim('"');
            if (string.IsNullOrEmpty(target)) throw new HostError("Ziel fehlt (Nummer oder Text).");
            if (int.TryParse(target.Trim('[', ']'), out var n))
            {
                if (n < 1 || n > _targets.Count) throw new HostError($"Kein Element [{n}].");
                if (!fits(_targets[n - 1].Target)) throw new HostError($"[{n}] passt nicht zu diesem Befehl.");
                return _targets[n - 1].Target;
            }
            var found = _targets.FirstOrDefault(t => fits(t.Target) && t.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
            return found.Target ?? throw new HostError($"Kein passendes Element mit „{target}“.");
        }

        private void Tap(object target)
        {
            switch (target)
            {
                case VisualElement v when !v.IsEnabled:
                    throw new HostError("Das Element ist inaktiv.");
                case Button b:
                    b.SendClicked();
                    break;
                case View v:
                    // Every tap recognizer on the view fires once, whatever its
                    // NumberOfTapsRequired; on a phone, a recognizer that needs two taps fires
                    // only on a double tap.
                    foreach (var tap in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) tap.SendTapped(v);
                    break;
                case ListItem i:
                    if (i.Group < 0) i.List.NotifyRowTapped(i.Index, i.Cell);
                    else i.List.NotifyRowTapped(i.Group, i.Index, i.Cell);
                    break;
                case CollectionItem c:
                    c.View.SelectedItem = c.Item;
                    break;
                case ToolbarItem t:
                    if (!t.IsEnabled) throw new HostError("Der Eintrag ist inaktiv.");
                    ((IMenuItemController)t).Activate();
                    break;
            }
        }

        private void Swipe(string direction)
        {
            var carousel = FindCarousel(Chain().Last());
            if (carousel == null) throw new HostError("Kein Karussell zu sehen.");
            var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
            var pos = carousel.Position + (direction == "left" ? 1 : direction == "right" ? -1 : throw new HostError("swipe left|right"));
            if (pos < 0 || pos >= count) throw new HostError("Das Karussell ist am Ende.");
            var controller = (IElementController)carousel;
            controller.SetValueFromRenderer(CarouselView.PositionProperty, pos);
            controller.SetValueFromRenderer(CarouselView.CurrentItemProperty, carousel.ItemsSource.Cast<object>().ElementAt(pos));
        }

        private static CarouselView FindCarousel(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) return null;
            if (e is CarouselView c) return c;
            return e.LogicalChildren.Select(FindCarousel).FirstOrDefault(x => x != null);
        }

        private void Answer(string text)
        {
            var dialog = _dialogs.LastOrDefault() ?? throw new HostError("Kein Dialog offen.");
            bool Is(string button) => button != null && string.Equals(button, text, StringComparison.OrdinalIgnoreCase);
            bool Has(string button) => button != null && text.Length > 0 && button.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            switch (dialog)
            {
                case AlertArguments a:
                    var accept = Is(a.Accept) || !Is(a.Cancel) && Has(a.Accept);
                    if (!accept && !(Is(a.Cancel) || Has(a.Cancel) || text.Length == 0 && a.Accept == null))
                        throw new HostError($"Antworten: {a.Accept} {a.Cancel}");
                    _dialogs.Remove(a);
                    a.SetResult(accept);
                    break;
                case ActionSheetArguments s:
                    var options = new[] { s.Destruction }.Concat(s.Buttons ?? new string[0]).Concat(new[] { s.Cancel }).Where(b => b != null).ToList();
                    var choice = options.FirstOrDefault(Is) ?? options.FirstOrDefault(Has) ?? throw new HostError("Optionen: " + string.Join(", ", options));
                    _dialogs.Remove(s);
                    s.SetResult(choice);
                    break;
                case PromptArguments p:
                    var ok = Is(p.Accept) || Has(p.Accept);
                    if (!ok && !(Is(p.Cancel) || Has(p.Cancel))) throw new HostError("prompt <Text> oder answer " + p.Cancel);
                    _dialogs.Remove(p);
                    // Accepting through answer always yields an empty string; on the phone,
                    // accepting returns the entry's text, which starts as any initial value the
                    // prompt was given.
                    p.SetResult(ok ? "" : null);
                    break;
            }
        }

        /// <summary>The phone's back key: closes an open dialog (as dismissed), else goes to the page.</summary>
        private void Back()
        {
            var dialog = _dialogs.LastOrDefault();
            if (dialog != null)
            {
                _dialogs.Remove(dialog);
                switch (dialog)
                {
                    case AlertArguments a: a.SetResult(false); break;
                    // Android's action sheet, dismissed without a choice, answers null.
                    case ActionSheetArguments s: s.SetResult(null); break;
                    case PromptArguments p: p.SetResult(null); break;
                }
                return;
            }
            if (!Roots().Last().SendBackButtonPressed())
                Note("Zurück: die App würde geschlossen (nichts geschehen).");
        }
    }
}

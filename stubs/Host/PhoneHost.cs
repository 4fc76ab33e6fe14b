// Stand-in for the phone's platform: creates the app, shows its pages as text and carries out what a
// person does on the phone (typing, tapping, picking, swiping, answering dialogs, the back key).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SpaManagerMobile.Host
{
    /// <summary>
    /// The phone. Only one host can run at a time in a process (Xamarin.Forms keeps its platform in
    /// statics); a later one may be created after the earlier one was disposed.
    /// </summary>
    public partial class PhoneHost : IDisposable
    {
        public static readonly string DefaultPropertiesPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".spamanager", "properties.json");

        private readonly Func<Application> _createApp;
        private readonly List<string> _messages = new List<string>();
        private readonly List<object> _dialogs = new List<object>();
        private readonly List<(object Target, string Text)> _targets = new List<(object, string)>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private Page _shownRoot, _shownLeaf;
        private bool _newlyEnabled;

        public MainLoop Loop { get; }
        public Application App { get; private set; }
        /// <summary>How long the app must be quiet to count as settled, and the longest wait for it.</summary>
        public TimeSpan Quiet = TimeSpan.FromMilliseconds(300), Timeout = TimeSpan.FromSeconds(30);

        public PhoneHost(string propertiesPath = null, bool fresh = false, Func<Application> createApp = null)
        {
            _createApp = createApp ?? CreateApp;
            PropertiesFile.Path = propertiesPath ?? DefaultPropertiesPath;
            if (fresh && File.Exists(PropertiesFile.Path)) File.Delete(PropertiesFile.Path);
            // The phone is set to German.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("de-DE");
            Loop = new MainLoop { Error = e => Note("Fehler: " + Describe(e)) };
            Loop.Frame = Frame;
            Loop.WaitsForUser = () => _dialogs.Count > 0;
            Loop.Invoke(() =>
            {
                Device.PlatformServices = new PlatformServices(Loop) { Log = Note };
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlags(new List<string>());
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
                DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile());
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => _dialogs.Add(a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => _dialogs.Add(a));
                MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => _dialogs.Add(a));
                return 0;
            });
        }

        /// <summary>The page on top: the current page of the navigation (or of the top modal page).</summary>
        public Page CurrentPage => Loop.Invoke(() => Chain().LastOrDefault());
        public IReadOnlyList<object> Dialogs => Loop.Invoke(() => _dialogs.ToList());
        public T Invoke<T>(Func<T> func) => Loop.Invoke(func);

        /// <summary>Creates the app and starts it, as the phone does when the app is opened; returns the screen.</summary>
        public string Start()
        {
            Loop.Invoke(() =>
            {
                ResetSingletons();
                App = _createApp();
                Frame();
                App.SendStart();
                return 0;
            });
            // The app shows its welcome screen for two seconds.
            Loop.Settle(TimeSpan.FromMilliseconds(2500), Timeout);
            return TakeMessages() + Screen();
        }

        /// <summary>Sends the app to sleep (this saves its properties) and stops the main thread.</summary>
        public void Dispose()
        {
            if (App != null) { Loop.Invoke(() => { App.SendSleep(); return 0; }); Loop.Settle(Quiet, Timeout); }
            Loop.Invoke(() => { MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName); MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName); MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName); return 0; });
            Loop.Stop();
        }

        public string Screen() => Loop.Invoke(() => { Frame(); return Render(); });

        /// <summary>Runs one command, lets the app settle and returns the messages and the screen.</summary>
        public string Do(string command)
        {
            try { Loop.Invoke(() => { Frame(); Render(); Execute(command.Trim()); return 0; }); }
            catch (Exception e) { Note("Fehler: " + Describe(e)); }
            if (!Loop.Settle(Quiet, Timeout)) Note($"(Die App ist nach {Timeout.TotalSeconds:0} s noch beschäftigt.)");
            return TakeMessages() + Screen();
        }

        /// <summary>Lets the app run until the screen contains the text.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            do
            {
                if (Screen().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return true;
                Thread.Sleep(50);
            } while (DateTime.UtcNow < end);
            return false;
        }

        public string TakeMessages()
        {
            lock (_messages)
            {
                var text = string.Concat(_messages.Select(m => m + Environment.NewLine));
                _messages.Clear();
                return text;
            }
        }

        private void Note(string message) { lock (_messages) _messages.Add(message); }

        private static string Describe(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
            if (e is HostError) return e.Message;
            var frame = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            return $"{e.GetType().Name}: {e.Message}" + (frame != null ? $" ({frame})" : "");
        }

        // App-wide singletons (static Lazy<T> of their own type) of the app's assemblies get fresh
        // fields, so that a second host in one process starts like a newly opened app.
        private static void ResetSingletons()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("SpaManagerMobile")))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types.Where(t => !t.IsGenericTypeDefinition))
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                                 .Where(f => f.FieldType == typeof(Lazy<>).MakeGenericType(type)))
                    {
                        dynamic lazy = field.GetValue(null);
                        if (lazy == null || !lazy.IsValueCreated) continue;
                        object value = lazy.Value, fresh = Activator.CreateInstance(type, true);
                        foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                            f.SetValue(value, f.GetValue(fresh));
                    }
            }
        }

        // ---- the platform's part: pages shown, appearing, layout ----

        private IEnumerable<Page> Roots() =>
            App?.MainPage == null ? Enumerable.Empty<Page>() : new[] { App.MainPage }.Concat(App.MainPage.Navigation.ModalStack);

        private List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var page = Roots().LastOrDefault(); page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        /// <summary>What a renderer does between two pieces of work: enable new elements, send Appearing, lay out.</summary>
        private void Frame()
        {
            try { FrameCore(); }
            catch (Exception e) { Note("Fehler: " + Describe(e)); }
        }

        private void FrameCore()
        {
            var chain = Chain();
            if (chain.Count == 0) return;
            _newlyEnabled = false;
            foreach (var root in Roots().ToList()) Enable(root);
            Page root0 = chain[0], leaf = chain[chain.Count - 1];
            if (root0 != _shownRoot)
            {
                _shownRoot?.SendDisappearing();
                _shownRoot = root0; _shownLeaf = leaf;
                root0.SendAppearing();
            }
            else if (leaf != _shownLeaf)
            {
                _shownLeaf?.SendDisappearing();
                _shownLeaf = leaf;
                leaf.SendAppearing();
            }
            var bounds = new Rectangle(0, 0, 360, 640);
            if (root0.Bounds != bounds) root0.Layout(bounds);
            else if (_newlyEnabled) root0.ForceLayout();
        }

        private void Enable(Element element)
        {
            if (element is VisualElement ve && !ve.IsPlatformEnabled) { ve.IsPlatformEnabled = true; _newlyEnabled = true; }
            switch (element)
            {
                case ListView list:
                    if (list.Header is Element header) Enable(header);
                    foreach (var cell in Cells(list)) if (cell.Cell is ViewCell vc && vc.View != null) Enable(vc.View);
                    return;
                case ItemsView items:
                    ItemViews(items);
                    break;
            }
            foreach (var child in element.LogicalChildren.ToList()) Enable(child);
        }

        private IEnumerable<(int Group, int Index, Cell Cell)> Cells(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (var i = 0; i < items.Count; i++) yield return (-1, i, items[i]);
                yield break;
            }
            for (var g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                yield return (g, -1, group.HeaderContent);
                for (var i = 0; i < group.Count; i++) yield return (g, i, group[i]);
            }
        }

        /// <summary>The views of a CollectionView/CarouselView's items, made from its ItemTemplate and kept per item.</summary>
        private List<View> ItemViews(ItemsView view)
        {
            var views = _itemViews.GetOrCreateValue(view);
            var items = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            foreach (var gone in views.Keys.Where(k => !items.Contains(k)).ToList()) { view.RemoveLogicalChild(views[gone]); views.Remove(gone); }
            return items.Select(item =>
            {
                if (item == null) return null;
                if (!views.TryGetValue(item, out var v))
                {
                    var template = view.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, view) : view.ItemTemplate;
                    v = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    v.BindingContext = item;
                    view.AddLogicalChild(v);
                    views[item] = v;
                }
                return v;
            }).ToList();
        }
    }
}

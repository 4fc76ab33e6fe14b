// Stand-in for the phone's platform (Android): the Xamarin.Forms platform services, the device info,
// the system resources, the store of Application.Properties and the single main thread with its queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SpaManagerMobile.Host
{
    /// <summary>The main thread: one thread that runs posted work, host timers and the host's frames.</summary>
    public class MainLoop : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        private readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> _timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        private readonly object _lock = new object();
        private readonly Thread _thread;
        private int _asyncOperations, _busy;
        private DateTime _lastActivity = DateTime.UtcNow;
        private volatile bool _stopped;

        /// <summary>Called on the main thread after work was done and the queue ran empty.</summary>
        public Action Frame;
        /// <summary>Called on the main thread with every exception the app throws there.</summary>
        public Action<Exception> Error;
        /// <summary>True while the app waits for the person (an open dialog): its async methods then don't count as work.</summary>
        public Func<bool> WaitsForUser = () => false;
        /// <summary>Requests of HttpClient under way (counted from the System.Net.Http activities).</summary>
        public static int HttpRequests;

        static MainLoop()
        {
            var listener = new System.Diagnostics.ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref System.Diagnostics.ActivityCreationOptions<System.Diagnostics.ActivityContext> o) => System.Diagnostics.ActivitySamplingResult.PropagationData,
                ActivityStarted = a => Interlocked.Increment(ref HttpRequests),
                ActivityStopped = a => Interlocked.Decrement(ref HttpRequests)
            };
            System.Diagnostics.ActivitySource.AddActivityListener(listener);
        }

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock) { _queue.Enqueue((d, state)); _lastActivity = DateTime.UtcNow; Monitor.Pulse(_lock); }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread) d(state); else Invoke(() => { d(state); return 0; });
        }

        public override SynchronizationContext CreateCopy() => this;

        // async void methods of the app count as work under way until they end.
        public override void OperationStarted() => Interlocked.Increment(ref _asyncOperations);
        public override void OperationCompleted() { Interlocked.Decrement(ref _asyncOperations); Touch(); }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_lock) { _timers.Add((DateTime.UtcNow + interval, interval, callback)); Monitor.Pulse(_lock); }
        }

        /// <summary>Runs the function on the main thread and returns its result (exceptions are passed on).</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } }, null);
            try { return done.Task.GetAwaiter().GetResult(); }
            finally { Touch(); }
        }

        private void Touch() { lock (_lock) _lastActivity = DateTime.UtcNow; }

        /// <summary>
        /// Waits (on another thread) until the app is quiet: no queued work, no timer due soon and no HTTP
        /// request under way, nothing done for the quiet time (at least 5 s while an async void method of the
        /// app is under way, e.g. awaiting Task.Delay, unless it waits for the person). False after the timeout.
        /// </summary>
        public bool Settle(TimeSpan quiet, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                lock (_lock)
                {
                    var now = DateTime.UtcNow;
                    var idle = _queue.Count == 0 && _busy == 0 && HttpRequests <= 0 && !_timers.Any(t => t.Due < now + TimeSpan.FromSeconds(3));
                    var waiting = _asyncOperations > 0 && !WaitsForUser();
                    if (!idle) _lastActivity = now;
                    else if (now - _lastActivity >= (waiting && quiet.TotalSeconds < 5 ? TimeSpan.FromSeconds(5) : quiet)) return true;
                }
                Thread.Sleep(20);
            }
            return false;
        }

        public void Stop() { _stopped = true; lock (_lock) Monitor.Pulse(_lock); }

        private void Run()
        {
            SetSynchronizationContext(this);
            var worked = false;
            while (!_stopped)
            {
                (SendOrPostCallback Callback, object State) item = default;
                Func<bool> timer = null;
                lock (_lock)
                {
                    var now = DateTime.UtcNow;
                    var t = _timers.FindIndex(x => x.Due <= now);
                    if (_queue.Count > 0) item = _queue.Dequeue();
                    else if (t >= 0)
                    {
                        var x = _timers[t];
                        _timers.RemoveAt(t);
                        timer = () => { if (x.Callback()) StartTimer(x.Interval, x.Callback); return true; };
                    }
                    else if (!worked)
                    {
                        var wait = _timers.Count == 0 ? 1000 : Math.Max(1, (int)(_timers.Min(x => x.Due) - now).TotalMilliseconds);
                        Monitor.Wait(_lock, Math.Min(wait, 1000));
                        continue;
                    }
                    _busy = 1;
                }
                try
                {
                    if (item.Callback != null) item.Callback(item.State);
                    else if (timer != null) timer();
                    else { worked = false; Frame?.Invoke(); }
                    if (item.Callback != null || timer != null) worked = true;
                }
                catch (Exception e) { Error?.Invoke(e); }
                finally { lock (_lock) { _busy = 0; _lastActivity = DateTime.UtcNow; } }
            }
        }
    }

    /// <summary>Xamarin.Forms' services of the platform, as Android would give them.</summary>
    public class PlatformServices : IPlatformServices
    {
        private readonly MainLoop _loop;
        public Action<string> Log = _ => { };
        public PlatformServices(MainLoop loop) { _loop = loop; }

        public bool IsInvokeRequired => !_loop.IsMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is always Light here, whereas Android reports the light or dark setting of the
        /// device.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => _loop.StartTimer(interval, callback);
        public Ticker CreateTicker() => new LoopTicker(_loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }
        public Color GetNamedColor(string name) => Color.Default;
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken);
                return response.IsSuccessStatusCode ? new MemoryStream(await response.Content.ReadAsByteArrayAsync()) : null;
            }
        }
        /// <summary>
        /// There is no isolated storage in this stub, so the call throws; on Android it returns the
        /// app's own store.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Kein Isolated Storage im Host.");
        /// <summary>
        /// Opening a URI is only written to the log. Android starts an app that handles the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => Log("Öffne " + uri);
        /// <summary>
        /// Quitting is only logged and the loop keeps running, whereas Android finishes the app's
        /// activity.
        /// </summary>
        public void QuitApplication() => Log("Die App beendet sich.");

        // Android's sizes (sp) of the named font sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
            }
        }

        /// <summary>A rough measure: text length × font size (wrapped to the width), fixed sizes for the rest.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Sizes are estimated from text length and font size rather than measured by native
            // views. For example, a Button "OK" at font 14 with an unbounded width gets 2 × 14 ×
            // 0.6 + 20 = 36.8 wide, one line, and a height of max(48, 14 × 1.3 = 18.2) = 48.
            string text = null;
            double font = 14, minHeight = 0;
            switch (view)
            {
                case Label l: text = l.FormattedText?.ToString() ?? l.Text; font = l.FontSize; break;
                case Button b: text = b.Text; font = b.FontSize; minHeight = 48; break;
                case Entry e: text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text; font = e.FontSize; minHeight = 45; break;
                case Editor e: text = e.Text; font = e.FontSize; minHeight = 80; break;
                case SearchBar s: text = s.Text ?? s.Placeholder; font = s.FontSize; minHeight = 45; break;
                case Picker p: text = p.Title; font = p.FontSize; minHeight = 45; break;
                case DatePicker d: text = d.Date.ToString(d.Format); font = d.FontSize; minHeight = 45; break;
                case TimePicker t: text = "00:00"; font = t.FontSize; minHeight = 45; break;
                case Switch _: return new SizeRequest(new Size(50, 30));
                case ActivityIndicator _: return new SizeRequest(new Size(40, 40));
                case Image _: return new SizeRequest(new Size(40, 40));
                default: return new SizeRequest(new Size(40, 40));
            }
            if (font <= 0) font = 14;
            var width = (text ?? "").Length * font * 0.6 + (minHeight > 0 ? 20 : 0);
            var max = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 360 : widthConstraint;
            var lines = Math.Max(1, Math.Ceiling(width / max));
            var size = new Size(Math.Min(width, max), Math.Max(minHeight, lines * font * 1.3));
            return new SizeRequest(size, new Size(Math.Min(size.Width, 40), size.Height));
        }

        private class LoopTicker : Ticker
        {
            private readonly MainLoop _loop;
            private bool _enabled;
            public LoopTicker(MainLoop loop) { _loop = loop; }
            protected override void EnableTimer()
            {
                _enabled = true;
                _loop.StartTimer(TimeSpan.FromMilliseconds(16), () => { if (_enabled) SendSignals(); return _enabled; });
            }
            protected override void DisableTimer() => _enabled = false;
        }
    }

    /// <summary>A phone with a screen of 360x640 (scaled), 720x1280 pixels.</summary>
    public class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(720, 1280);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 2;
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// The system resources are empty in this stub, so the Device.Styles keys find no values,
        /// unlike Android, which fills them with its text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in a JSON file, as the phone keeps them in the app's storage.</summary>
    public class PropertiesFile : IDeserializer
    {
        public static string Path;

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(Path))
            {
                foreach (var p in JsonDocument.Parse(File.ReadAllText(Path)).RootElement.EnumerateObject())
                    result[p.Name] = ToValue(p.Value);
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllText(Path, JsonSerializer.Serialize(properties, new JsonSerializerOptions { WriteIndented = true }));
            return Task.CompletedTask;
        }

        private static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Null: return null;
                // Read-back types differ from what the app stored: every JSON number returns as
                // long or double, so an int comes back as a long, and arrays or objects come back
                // as their raw JSON text. Xamarin.Forms on Android restores the stored types
                // through DataContractSerializer.
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                default: return e.GetRawText();
            }
        }
    }
}

// Stand-in for a phone: it does the part a phone's platform does for the app (UI thread,
// preferences store, GPS, window, alerts) and shows the current page as text that takes typed taps.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace PhoneHost
{
    /// <summary>
    /// Starts the app in a window and drives it as a user would: Screen() shows the current page,
    /// Do() takes one command (type, tap, pick, slide, enter, ok, cancel, back).
    /// </summary>
    public class Phone
    {
        readonly UiThread _ui = new UiThread();
        readonly Window _window;
        readonly IMauiContext _context;
        readonly List<(AlertArguments Alert, TaskCompletionSource<bool> Answer)> _alerts = new();
        List<object> _inputs = new();

        public Phone(string apiUrl, string location = null)
        {
            SynchronizationContext.SetSynchronizationContext(_ui);
            DispatcherProvider.SetCurrent(new HostDispatcherProvider(_ui));
            var preferences = new MemoryPreferences();
            preferences.Set("ApiUrl", apiUrl);
            // Preferences here are kept in an in-memory dictionary, so they are lost when the
            // process ends and every sharedName reads the same store. MAUI's Preferences keeps
            // values on the device and keeps each shared name apart.
            SetDefault(typeof(Preferences), preferences);
            SetDefault(typeof(Geolocation), new FixedGeolocation(location));
            DependencyService.Register<IFontNamedSizeService, FontSizes>();

            var app = MauiApp1.MauiProgram.CreateMauiApp();
            _context = new MauiContext(new HostServices(app.Services, ShowAlert));
            _window = (Window)app.Services.GetRequiredService<IApplication>().CreateWindow(null);
            Attach(_window, new WindowHandler());
            Attach(_window.Page, new PageHandler(this));
            Run();
        }

        static void SetDefault(Type type, object implementation) =>
            type.GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { implementation });

        void Attach(IElement element, IElementHandler handler)
        {
            handler.SetMauiContext(_context);
            element.Handler = handler;
        }

        /// <summary>
        /// The page on top: a navigation page shows the last page of its stack.
        /// </summary>
        Page CurrentPage
        {
            get
            {
                Page page = _window.Page;
                while (page is IPageContainer<Page> container) page = container.CurrentPage;
                return page;
            }
        }

        Task<bool> ShowAlert(Page page, AlertArguments alert)
        {
            var answer = new TaskCompletionSource<bool>();
            _alerts.Add((alert, answer));
            return answer.Task;
        }

        /// <summary>
        /// Runs the posted work until no handler is still running, or one waits on an alert.
        /// </summary>
        void Run() => _ui.Run(() => _alerts.Count > 0);

        public string Screen()
        {
            var text = new StringBuilder($"== {CurrentPage.GetType().Name}\n");
            _inputs = new List<object>();
            Show(CurrentPage, text);
            foreach (var (alert, _) in _alerts.Take(1))
            {
                text.Append($"!! {alert.Title}: {alert.Message}\n");
                text.Append(alert.Accept == null ? $"   [ok] {alert.Cancel}\n" : $"   [ok] {alert.Accept}  [cancel] {alert.Cancel}\n");
            }
            return text.ToString();
        }

        string Number(object input)
        {
            _inputs.Add(input);
            return $"[{_inputs.Count}] ";
        }

        void Show(Element element, StringBuilder text)
        {
            if (element is VisualElement { IsVisible: false }) return;
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    text.Append(label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? Number(label) : "");
                    text.Append($"{label.Text}\n");
                    return;
                case Entry entry:
                    text.Append(entry.IsEnabled ? Number(entry) : "");
                    text.Append($"({entry.Placeholder}) {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}\n");
                    return;
                case Editor editor:
                    text.Append($"{Number(editor)}(editor) {editor.Text}\n");
                    return;
                case Button button:
                    text.Append($"{Number(button)}<{button.Text}>\n");
                    return;
                case Picker picker:
                    var items = string.Join(", ", picker.Items.Select((item, i) => $"{i}: {item}"));
                    text.Append($"{Number(picker)}(picker {picker.Title}) {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")} {{{items}}}\n");
                    return;
                case Slider slider:
                    text.Append($"{Number(slider)}(slider {slider.Minimum}-{slider.Maximum}) {slider.Value}\n");
                    return;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        var row = new StringBuilder();
                        Show(cells[i] is ViewCell cell ? cell.View : cells[i], row);
                        text.Append($"{Number((list, i))}{row.ToString().Trim().Replace("\n", " | ")}\n");
                    }
                    return;
            }
            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            {
                Show(child, text);
            }
        }

        /// <summary>
        /// One command, as typed: N is a number shown on the screen, an x:Name, or a button's or
        /// label's text.
        /// </summary>
        public void Do(string command)
        {
            SynchronizationContext.SetSynchronizationContext(_ui);
            var words = command.Trim().Split(' ', 3);
            string rest = words.Length > 2 ? words[2] : "";
            switch (words[0])
            {
                case "ok":
                case "cancel":
                    var (_, answer) = _alerts.Count > 0 ? _alerts[0] : throw new InvalidOperationException("No alert is showing.");
                    _alerts.RemoveAt(0);
                    answer.SetResult(words[0] == "ok");
                    break;
                case "back":
                    _ = _window.Page.Navigation.PopAsync();
                    break;
                case "type":
                    ((InputView)Find(words[1])).Text = rest;
                    break;
                case "enter":
                    ((IEntryController)Find(words[1])).SendCompleted();
                    break;
                case "pick":
                    ((Picker)Find(words[1])).SelectedIndex = int.Parse(rest);
                    break;
                case "slide":
                    ((Slider)Find(words[1])).Value = double.Parse(rest);
                    break;
                case "tap":
                    Tap(Find(words.Length > 2 ? $"{words[1]} {rest}" : words[1]));
                    break;
                default:
                    throw new ArgumentException($"Unknown command: {command}");
            }
            Run();
        }

        static void Tap(object input)
        {
            switch (input)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case Label label:
                    var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().First();
                    typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(tap, new object[] { label, null });
                    break;
                case ValueTuple<ListView, int> row:
                    row.Item1.NotifyRowTapped(row.Item2, ((ITemplatedItemsView<Cell>)row.Item1).TemplatedItems[row.Item2]);
                    break;
                default:
                    throw new ArgumentException("That cannot be tapped.");
            }
        }

        object Find(string key)
        {
            if (_alerts.Count > 0) throw new InvalidOperationException("An alert is showing: answer it with ok or cancel.");
            Screen();
            if (int.TryParse(key, out int n) && n >= 1 && n <= _inputs.Count) return _inputs[n - 1];
            var named = CurrentPage.FindByName(key);
            return _inputs.FirstOrDefault(input => input == named
                    || (input as Button)?.Text == key || (input as Label)?.Text == key)
                ?? throw new ArgumentException($"Nothing on the screen is {key}.");
        }

        /// <summary>
        /// The UI thread: posted work waits in a queue until Run takes it, as a phone's main loop would.
        /// </summary>
        sealed class UiThread : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback Work, object State)> _queue = new();
            int _running;

            /// <summary>
            /// Post only queues the work, which runs when Run drains the queue. The base
            /// SynchronizationContext hands posted work straight to the thread pool instead.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override void OperationStarted() => Interlocked.Increment(ref _running);

            public override void OperationCompleted() => Interlocked.Decrement(ref _running);

            public override SynchronizationContext CreateCopy() => this;

            public void Run(Func<bool> waiting)
            {
                // A handler still waiting on the network gets its answer posted here; a stuck one is
                // given up on after half a minute.
                var end = DateTime.UtcNow.AddSeconds(30);
                while (DateTime.UtcNow < end)
                {
                    if (_queue.TryTake(out var item, 20)) item.Work(item.State);
                    else if (_running == 0 || waiting()) return;
                }
            }
        }

        sealed class HostDispatcherProvider(UiThread ui) : IDispatcherProvider
        {
            readonly IDispatcher _dispatcher = new HostDispatcher(ui);

            public IDispatcher GetForCurrentThread() => _dispatcher;
        }

        sealed class HostDispatcher(UiThread ui) : IDispatcher
        {
            public bool IsDispatchRequired => SynchronizationContext.Current != ui;

            public bool Dispatch(Action action)
            {
                ui.Post(_ => action(), null);
                return true;
            }

            public bool DispatchDelayed(TimeSpan delay, Action action)
            {
                Task.Delay(delay).ContinueWith(_ => Dispatch(action));
                return true;
            }

            /// <summary>
            /// Any code that asks for a dispatcher timer fails here, while MAUI's dispatcher
            /// returns a working timer.
            /// </summary>
            public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The phone stand-in has no timers.");
        }

        /// <summary>
        /// The platform's sizes for named font sizes such as FontSize="Medium".
        /// </summary>
        sealed class FontSizes : IFontNamedSizeService
        {
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small or NamedSize.Caption => 12,
                NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16,
                NamedSize.Large => 20,
                NamedSize.Title => 24,
                _ => 14,
            };
        }

        sealed class MemoryPreferences : IPreferences
        {
            readonly ConcurrentDictionary<string, object> _values = new();

            public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey(key);

            public void Remove(string key, string sharedName = null) => _values.TryRemove(key, out _);

            public void Clear(string sharedName = null) => _values.Clear();

            public void Set<T>(string key, T value, string sharedName = null) => _values[key] = value;

            public T Get<T>(string key, T defaultValue, string sharedName = null) =>
                _values.TryGetValue(key, out var value) ? (T)value : defaultValue;
        }

        /// <summary>
        /// The GPS: its last known location is the one given at start, or none.
        /// </summary>
        sealed class FixedGeolocation : IGeolocation
        {
            readonly Location _location;

            public FixedGeolocation(string location)
            {
                var parts = location?.Split(',');
                if (parts != null) _location = new Location(double.Parse(parts[0]), double.Parse(parts[1]));
            }

            public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(_location);

            /// <summary>
            /// Ignores the request's accuracy and timeout and the cancel token, and returns the
            /// given location, or null, at once. MAUI asks the device for a fresh fix.
            /// </summary>
            public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(_location);

            public bool IsListeningForeground => false;

            public bool IsEnabled => _location != null;

            /// <summary>
            /// Handlers added to these events are dropped, so neither event ever fires.
            /// </summary>
            public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }

            public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }

            /// <summary>
            /// Starts nothing and reports false, while MAUI starts listening for location changes
            /// in the foreground.
            /// </summary>
            public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);

            public void StopListeningForeground() { }
        }

        /// <summary>
        /// The app's services, plus the alert dialog that the window's alert manager looks up by key.
        /// </summary>
        sealed class HostServices(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> alert) : IServiceProvider, IKeyedServiceProvider
        {
            public object GetService(Type serviceType) => services.GetService(serviceType);

            public object GetKeyedService(Type serviceType, object serviceKey) =>
                serviceKey as string == "Microsoft.Maui.Controls.DisplayAlert" && serviceType == alert.GetType()
                    ? alert
                    : (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

            public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
                GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for {serviceKey}.");
        }

        sealed class WindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, WindowHandler>())
        {
            /// <summary>
            /// The platform element is a bare object and the property mapper is empty, so no window
            /// is created and no property change goes anywhere. MAUI's window handler wraps a
            /// native window.
            /// </summary>
            protected override object CreatePlatformElement() => new object();
        }

        /// <summary>
        /// A page's handler; a navigation page's one also finishes each push and pop, giving every
        /// page in the new stack a handler of its own.
        /// </summary>
        sealed class PageHandler : ViewHandler<IView, object>
        {
            public PageHandler(Phone phone) : base(new PropertyMapper<IView, PageHandler>(), new CommandMapper<IView, PageHandler>
            {
                ["RequestNavigation"] = (handler, view, request) =>
                {
                    var stack = ((NavigationRequest)request).NavigationStack;
                    foreach (var page in stack.Where(page => page.Handler == null))
                    {
                        phone.Attach(page, new PageHandler(phone));
                    }
                    phone._ui.Post(_ => ((IStackNavigation)view).NavigationFinished(stack), null);
                },
            })
            {
            }

            /// <summary>
            /// A bare object again: the page is never drawn, while MAUI's page handlers create
            /// native views.
            /// </summary>
            protected override object CreatePlatformView() => new object();
        }
    }
}

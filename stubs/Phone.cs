// Stand-in for the Android device and the Xamarin.Forms renderer (a host program, so a plain stand-in):
// one main thread that runs what is posted to it, Xamarin.Forms' platform services, the layout of the
// page at the display's size, and the renderer's few duties that the app waits for or listens to
// (scroll, alert, web view navigation, focus, image loading, appearing pages). Its camera, gallery,
// GPS, QR scanner and push are answered by the person at the console (PhoneConsole) or by the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs
{
    public partial class Phone : IPlatformServices
    {
        public const int DisplayWidth = 720;
        public const int DisplayHeight = 1280;
        public const double Dpi = 320;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _mainThread;
        private readonly List<Timer> _timers = new List<Timer>();
        private readonly Dictionary<string, TaskCompletionSource<string>> _requests = new Dictionary<string, TaskCompletionSource<string>>();
        private readonly ConditionalWeakTable<Element, object> _attached = new ConditionalWeakTable<Element, object>();
        private readonly List<string> _news = new List<string>();
        private readonly Dictionary<int, string> _notifications = new Dictionary<int, string>();
        private TaskCompletionSource<double[]> _positionRequest;
        private double[] _position;
        private int _pending;
        private DateTime _lastActivity = DateTime.UtcNow;
        private Application _application;
        private Page _shownPage;
        private Page _shownFlyout;
        private VisualElement _focused;

        public Phone(string dataFolder)
        {
            Current = this;
            DataFolder = Path.GetFullPath(dataFolder);
            // As Android does for an app, the personal folder of the process is in the app's data folder.
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            _mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _mainThread.Start();
        }

        public static Phone Current { get; private set; }
        public static bool Verbose { get; set; }

        public string DataFolder { get; }
        public Application Application => _application;
        public AlertArguments Alert { get; private set; }
        public VisualElement OpenPicker { get; private set; }
        public List<string> Errors { get; } = new List<string>();
        private readonly List<string> _shown = new List<string>();
        public bool Closed { get; private set; }
        internal Action<string, string> PushReceiver { get; set; }

        public static void Log(string level, string tag, string message)
        {
            if (Verbose)
            {
                Console.Error.WriteLine(level + "/" + tag + ": " + message);
            }
        }

        /// <summary>
        /// Starts the app as Android starts it: the activity marked MainLauncher is created and its
        /// OnCreate runs on the main thread.
        /// </summary>
        public void Launch(Assembly app)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            Invoke(() => ((Android.App.Activity)Activator.CreateInstance(type)).Create(null));
        }

        internal void InitForms()
        {
            Device.PlatformServices = this;
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                Alert = args;
            });
        }

        internal void LoadApplication(Application application)
        {
            _application = application;
            Application.Current = application;
            application.SendStart();
        }

        public void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        public void Invoke(Action action)
        {
            Invoke(() =>
            {
                action();
                return true;
            });
        }

        public T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == _mainThread)
            {
                return func();
            }
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until the main thread has had nothing to do for quietMs, or maxMs have passed.
        /// </summary>
        public void WaitIdle(int quietMs = 300, int maxMs = 3000)
        {
            var start = DateTime.UtcNow;
            while ((DateTime.UtcNow - start).TotalMilliseconds < maxMs)
            {
                if (_pending == 0 && (DateTime.UtcNow - _lastActivity).TotalMilliseconds >= quietMs)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits until the condition, checked on the main thread, holds; false after the timeout.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var start = DateTime.UtcNow;
            while ((DateTime.UtcNow - start).TotalMilliseconds < timeoutMs)
            {
                if (Invoke(condition))
                {
                    WaitIdle(100, 2000);
                    return true;
                }
                Thread.Sleep(50);
            }
            return false;
        }

        public void Show(string text)
        {
            lock (_news)
            {
                _news.Add(text);
                _shown.Add(text);
            }
        }

        internal void ShowNotification(int id, string title, string text)
        {
            lock (_news)
            {
                _notifications[id] = title + ": " + text;
            }
            Show("уведомление: " + title + ": " + text);
        }

        /// <summary>
        /// Every toast, notification, SMS and message that the phone has shown.
        /// </summary>
        public IReadOnlyList<string> Shown
        {
            get
            {
                lock (_news)
                {
                    return _shown.ToList();
                }
            }
        }

        public IReadOnlyCollection<string> Notifications
        {
            get
            {
                lock (_news)
                {
                    return _notifications.Values.ToList();
                }
            }
        }

        internal List<string> TakeNews()
        {
            lock (_news)
            {
                var news = _news.ToList();
                _news.Clear();
                return news;
            }
        }

        /// <summary>
        /// A photo (camera, gallery) or a QR frame that the app waits for; the console or a test
        /// answers it with Answer(kind, path), null for a cancel.
        /// </summary>
        internal Task<string> RequestPhoto(string kind)
        {
            lock (_requests)
            {
                var request = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                _requests[kind] = request;
                Show("ждёт: " + kind + " ФАЙЛ");
                return request.Task;
            }
        }

        public bool IsWaitingFor(string kind)
        {
            lock (_requests)
            {
                return _requests.ContainsKey(kind);
            }
        }

        public bool Give(string kind, string path)
        {
            TaskCompletionSource<string> request;
            lock (_requests)
            {
                if (!_requests.TryGetValue(kind, out request))
                {
                    return false;
                }
                _requests.Remove(kind);
            }
            request.SetResult(path == null ? null : Path.GetFullPath(path));
            return true;
        }

        public void SetPosition(double latitude, double longitude)
        {
            _position = new[] { latitude, longitude };
            _positionRequest?.TrySetResult(_position);
        }

        internal async Task<double[]> GetPosition(int timeoutMs)
        {
            if (_position != null)
            {
                // A known fix comes, as on a phone, through a callback after the caller has returned.
                await Task.Yield();
                return _position;
            }
            _positionRequest = new TaskCompletionSource<double[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            Show("ждёт: gps ШИРОТА ДОЛГОТА");
            var done = await Task.WhenAny(_positionRequest.Task, Task.Delay(timeoutMs < 0 ? Timeout.Infinite : timeoutMs));
            if (done != _positionRequest.Task)
            {
                throw new TaskCanceledException("GPS timeout");
            }
            return _positionRequest.Task.Result;
        }

        public bool Push(string caption, string text)
        {
            var receiver = PushReceiver;
            if (receiver == null)
            {
                return false;
            }
            Task.Run(() => receiver(caption, text));
            return true;
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    // Refresh runs only once the queue is empty, so a burst of posted actions is
                    // laid out and checked for appearing pages once.
                    if (_queue.Count == 0)
                    {
                        Refresh();
                    }
                }
                catch (Exception e)
                {
                    Errors.Add(e.ToString());
                    Show("ошибка приложения: " + e.GetBaseException().Message);
                    Log("E", "main", e.ToString());
                }
                _lastActivity = DateTime.UtcNow;
                Interlocked.Decrement(ref _pending);
            }
        }

        private class MainContext : SynchronizationContext
        {
            private readonly Phone _phone;

            public MainContext(Phone phone)
            {
                _phone = phone;
            }

            public override void Post(SendOrPostCallback d, object state) => _phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => _phone.Invoke(() => d(state));
        }

        private class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(DisplayWidth, DisplayHeight);
            public override Size ScaledScreenSize => new Size(DisplayWidth, DisplayHeight);
            /// <summary>
            /// At 320 dpi Android would report a scaling factor of 2; here it is 1, so scaled and
            /// pixel sizes are both 720 by 1280.
            /// </summary>
            public override double ScalingFactor => 1;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// The app's own storage (Xamarin.Forms keeps its image cache there), in the data folder.
        /// </summary>
        private class Store : IIsolatedStorageFile
        {
            private readonly string _root;

            public Store(string root)
            {
                _root = root;
                Directory.CreateDirectory(root);
            }

            private string Full(string path) => Path.Combine(_root, path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private class NoTicker : Ticker
        {
            // Without a ticker the animations jump to their end values at once.
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        #region IPlatformServices
        public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light, whereas Android reports the system's dark or light setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Post(action);
        public Ticker CreateTicker() => new NoTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Storage is a plain folder under DataFolder/store, created if missing on each call.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new Store(Path.Combine(DataFolder, "store"));
        /// <summary>
        /// Only records a shown line; no browser or other activity is started as on Android.
        /// </summary>
        public void OpenUriAction(Uri uri) => Show("открыт адрес: " + uri);
        /// <summary>
        /// Only sets Closed; the app keeps running, unlike Android, where the activity is finished.
        /// </summary>
        public void QuitApplication() => Closed = true;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
            _timers.Add(timer);
        }

        /// <summary>
        /// Sizes as a renderer would measure them: text at about half its font size a character,
        /// wrapped to the width it is given.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Any view not matched below measures 48 by 48, where a renderer would measure its
            // real content.
            double width = 48;
            double height = 48;
            switch (view)
            {
                case Label label:
                    MeasureText(label.Text ?? label.FormattedText?.ToString() ?? "", label.FontSize, widthConstraint, out width, out height);
                    break;
                case Button button:
                    MeasureText(button.Text ?? "", button.FontSize, double.PositiveInfinity, out width, out height);
                    width += 32;
                    height = Math.Max(height + 16, 48);
                    break;
                // Entries, editors and pickers take a fixed 200 width and keep the 48 height.
                case InputView _:
                case Picker _:
                case DatePicker _:
                    width = 200;
                    break;
                case WebView _:
                case Xamarin.Forms.Maps.Map _:
                    // Web views and maps take all the room they are given; an unbounded height
                    // falls back to DisplayWidth, 720.
                    width = double.IsInfinity(widthConstraint) ? DisplayWidth : widthConstraint;
                    height = double.IsInfinity(heightConstraint) ? DisplayWidth : heightConstraint;
                    break;
            }
            // Both sizes are clamped to the constraints, so a button never comes out wider than
            // its given width.
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), Math.Min(height, heightConstraint)));
        }

        /// <summary>
        /// For font size 20, a 10-character line is 110 wide (20 × 0.55 a character); with a 50
        /// constraint it wraps to ceil(110 / 50) = 3 lines, giving width 50 and height 3 × 26 = 78.
        /// A zero or negative font size counts as 14.
        /// </summary>
        private static void MeasureText(string text, double fontSize, double widthConstraint, out double width, out double height)
        {
            var charWidth = (fontSize > 0 ? fontSize : 14) * 0.55;
            var lineHeight = (fontSize > 0 ? fontSize : 14) * 1.3;
            width = 0;
            var lines = 0;
            foreach (var line in text.Split('\n'))
            {
                var lineWidth = line.Length * charWidth;
                var wraps = double.IsInfinity(widthConstraint) || widthConstraint <= 0 ? 1 : Math.Max(1, (int)Math.Ceiling(lineWidth / widthConstraint));
                lines += wraps;
                width = Math.Max(width, wraps > 1 ? widthConstraint : lineWidth);
            }
            height = lines * lineHeight;
        }
        #endregion

        #region Renderer duties
        /// <summary>
        /// Run after each turn of the main thread: every element of the app's page tree gets its
        /// renderer duties, the page is laid out at the display size, and the page that comes on top
        /// appears.
        /// </summary>
        private void Refresh()
        {
            var root = _application?.MainPage;
            if (root == null)
            {
                return;
            }
            // Appearing handlers can change the page tree, so attaching, layout and appearing
            // repeat until nothing changes, for at most five passes.
            for (var pass = 0; pass < 5; pass++)
            {
                Attach(root);
                var full = new Rectangle(0, 0, DisplayWidth, DisplayHeight);
                var flyoutPage = root as FlyoutPage;
                if (flyoutPage != null)
                {
                    var controller = (IFlyoutPageController)flyoutPage;
                    controller.CanChangeIsPresented = true;
                    controller.FlyoutBounds = full;
                    controller.DetailBounds = full;
                }
                root.Layout(full);
                LayoutAll(root);
                var detail = DetailPage(root);
                var flyout = flyoutPage != null && flyoutPage.IsPresented ? flyoutPage.Flyout : null;
                if (detail == _shownPage && flyout == _shownFlyout)
                {
                    return;
                }
                if (detail != _shownPage)
                {
                    _shownPage?.SendDisappearing();
                    _shownPage = detail;
                    detail?.SendAppearing();
                }
                if (flyout != _shownFlyout)
                {
                    _shownFlyout?.SendDisappearing();
                    _shownFlyout = flyout;
                    flyout?.SendAppearing();
                }
            }
        }

        private static Page DetailPage(Page page)
        {
            if (page is FlyoutPage flyoutPage)
            {
                return DetailPage(flyoutPage.Detail);
            }
            if (page is NavigationPage navigationPage)
            {
                return navigationPage.CurrentPage == null ? null : DetailPage(navigationPage.CurrentPage);
            }
            return page;
        }

        /// <summary>
        /// The page on top of the screen: the side menu while it is open, else the current page.
        /// </summary>
        public Page TopPage
        {
            get
            {
                var root = _application?.MainPage;
                return root is FlyoutPage flyoutPage && flyoutPage.IsPresented ? flyoutPage.Flyout : DetailPage(root);
            }
        }

        private static void LayoutAll(Element element)
        {
            if (element is Page page)
            {
                page.ForceLayout();
            }
            else if (element is Layout layout)
            {
                layout.ForceLayout();
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                LayoutAll(child);
            }
        }

        private void Attach(Element element)
        {
            var view = element as VisualElement;
            if (view != null && !_attached.TryGetValue(element, out _))
            {
                _attached.Add(element, null);
                view.FocusChangeRequested += OnFocusChangeRequested;
                // A requested scroll jumps straight to its position and reports finished at once,
                // with no animation even when one is asked for.
                if (view is ScrollView scrollView)
                {
                    ((IScrollViewController)scrollView).ScrollToRequested += (sender, e) =>
                    {
                        ((IScrollViewController)scrollView).SetScrolledPosition(e.ScrollX, e.ScrollY);
                        ((IScrollViewController)scrollView).SendScrollFinished();
                    };
                }
                if (view is Image image)
                {
                    image.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == Image.SourceProperty.PropertyName)
                        {
                            Post(() => LoadImage(image));
                        }
                    };
                    Post(() => LoadImage(image));
                }
                if (view is WebView webView)
                {
                    webView.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == WebView.SourceProperty.PropertyName)
                        {
                            Post(() => Navigate(webView, (webView.Source as UrlWebViewSource)?.Url, false));
                        }
                    };
                    Post(() => Navigate(webView, (webView.Source as UrlWebViewSource)?.Url, false));
                }
                view.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Attach(child);
            }
        }

        /// <summary>
        /// Marks the image loading and then loaded at once, without fetching or decoding its source
        /// as the Android renderer would.
        /// </summary>
        private static void LoadImage(Image image)
        {
            ((IImageController)image).SetIsLoading(true);
            ((IImageController)image).SetIsLoading(false);
        }

        /// <summary>
        /// Reports a successful NewPage navigation without loading anything; a source that is not a
        /// URL, such as HTML, raises no Navigated here.
        /// </summary>
        internal static void Navigate(WebView webView, string url, bool canGoBack)
        {
            if (url == null)
            {
                return;
            }
            ((IWebViewController)webView).CanGoBack = canGoBack;
            ((IWebViewController)webView).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
        }

        /// <summary>
        /// Every focus request is granted; a picker or date picker that gains focus is recorded as
        /// OpenPicker instead of opening a native dialog.
        /// </summary>
        private void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var view = (VisualElement)sender;
            if (e.Focus)
            {
                if (_focused != null && _focused != view)
                {
                    _focused.SetValue(VisualElement.IsFocusedPropertyKey, false);
                }
                _focused = view;
                if (view is Picker || view is DatePicker)
                {
                    OpenPicker = view;
                }
            }
            else if (_focused == view)
            {
                _focused = null;
            }
            view.SetValue(VisualElement.IsFocusedPropertyKey, e.Focus);
            e.Result = true;
        }

        internal void ClosePicker()
        {
            OpenPicker?.Unfocus();
            OpenPicker = null;
        }
        #endregion
    }
}

// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Forms.Init and FormsAppCompatActivity),
// which needs Android. Init gives Xamarin.Forms its platform services on the phone stand-in: the
// runtime platform "Android", one main-thread loop, a 360x640 phone screen, and the browser that
// OpenUri opens. LoadApplication hands the app to the phone, which does the renderer's part.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Both arguments are ignored, and the services come from Phone.Current. A Phone must
        /// therefore exist before the activity calls Init, unlike Android, where Init builds its
        /// services from the activity it is given.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            var phone = global::Phone.Phone.Current;
            Device.PlatformServices = new global::Phone.PhoneServices(phone);
            Device.Info = new global::Phone.PhoneDeviceInfo(phone);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, global::Phone.PhoneResources>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            global::Phone.Phone.Current.LoadApplication(application);
        }
    }
}

namespace Phone
{
    /// <summary>
    /// The phone's main thread: app code, continuations and BeginInvokeOnMainThread all run here.
    /// Async void operations are counted, so the phone knows when the app is idle.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        int operations;

        public Thread Thread { get; } = Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>
        /// Returns this same instance, where the base SynchronizationContext returns a new one.
        /// Copies taken by async code then post to the same queue and update the same operation
        /// count.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs posted work until the loop is empty and no async operation runs, or waiting() holds.
        /// Whenever the loop is quiet, render() does the renderer's part (which may let work go on).
        /// </summary>
        public void RunUntilIdle(Func<bool> waiting, Func<bool> render, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (true)
            {
                while (queue.TryTake(out var item))
                {
                    Run(item);
                }
                if (Volatile.Read(ref operations) <= 0)
                {
                    return;
                }
                // While an alert waits for the user, work still under way gets a moment to finish.
                if (queue.TryTake(out var next, waiting() ? 300 : 50))
                {
                    Run(next);
                }
                else if (!render() && (waiting() || DateTime.UtcNow > deadline))
                {
                    return;
                }
            }
        }

        public void Run(Action action) => Run((_ => action(), null));

        void Run((SendOrPostCallback callback, object state) item)
        {
            try
            {
                item.callback(item.state);
            }
            catch (Exception e)
            {
                Console.WriteLine("[app crashed] " + e);
            }
        }
    }

    public class PhoneServices : IPlatformServices
    {
        readonly Phone phone;

        public PhoneServices(Phone phone) { this.phone = phone; }

        public bool IsInvokeRequired => Thread.CurrentThread != phone.Loop.Thread;
        /// <summary>
        /// Fixed at Light whatever the machine's setting, unlike Android, which follows the
        /// system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => phone.Loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default, whereas the Android platform resolves named system
        /// colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var client = new HttpClient();
            var response = await client.GetAsync(uri, cancellationToken);
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();

        public void OpenUriAction(Uri uri) => phone.Show("[browser opens] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => phone.Loop.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        public void QuitApplication() { }

        /// <summary>A rough text size: about 7 units a character, 20 a line.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
            var width = Math.Min(Math.Max(40, text.Length * 7), double.IsInfinity(widthConstraint) ? 360 : widthConstraint);
            return new SizeRequest(new Size(width, 20));
        }

        class PhoneTicker : Ticker
        {
            /// <summary>
            /// Both bodies are empty, so the ticker never fires and animations don't advance frame
            /// by frame, unlike Android, where the ticker follows the display's frames.
            /// </summary>
            protected override void DisableTimer() { }
            protected override void EnableTimer() { }
        }
    }

    /// <summary>The app's own storage, where Xamarin.Forms caches downloaded images.</summary>
    public class PhoneStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "phone-storage");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    public class PhoneDeviceInfo : DeviceInfo
    {
        readonly Phone phone;

        public PhoneDeviceInfo(Phone phone) { this.phone = phone; }

        /// <summary>
        /// Pixel size and scaled size are equal and the scaling factor is 1. On a real phone, the
        /// pixel size is the scaled size times the screen density.
        /// </summary>
        public override Size PixelScreenSize => phone.ScreenSize;
        public override Size ScaledScreenSize => phone.ScreenSize;
        public override double ScalingFactor => 1;
    }

    public class PhoneResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}

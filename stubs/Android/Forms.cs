// Stand-in for Xamarin.Forms' Android platform (a renderer): Forms.Init gives the real Xamarin.Forms
// core its platform services, and dialogs that pages open wait for the phone's user to answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Like the renderers that Android gives every page of the app (each tab, each page of a
        /// navigation stack, the flyout's menu), every element in the app's tree is on the platform.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            application.DescendantAdded += (sender, e) => EnablePlatform(e.Element);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    EnablePlatform(application);
                }
            };
            EnablePlatform(application);
            application.SendStart();
        }

        internal static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                EnablePlatform(child);
            }
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool initialized;

        public static void Init(Context activity, Bundle bundle)
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs.Owner, Page.AlertSignalName, (page, args) =>
                Dialogs.Open(args.Title, args.Message, new[] { args.Accept, args.Cancel }.Where(b => b != null), false,
                    answer => args.SetResult(answer != null && answer == args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs.Owner, Page.ActionSheetSignalName, (page, args) =>
                Dialogs.Open(args.Title, null, args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null), false,
                    args.SetResult));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs.Owner, Page.PromptSignalName, (page, args) =>
                Dialogs.Open(args.Title, args.Message, new[] { args.Accept, args.Cancel }, true,
                    answer => args.SetResult(answer)));
        }
    }

    /// <summary>The dialogs that are open, the newest last; the phone's user answers the newest.</summary>
    internal static class Dialogs
    {
        internal static readonly object Owner = new object();

        public static List<Dialog> Shown { get; } = new List<Dialog>();

        public static void Open(string title, string message, IEnumerable<string> buttons, bool isPrompt, Action<string> answer)
        {
            Shown.Add(new Dialog { Title = title, Message = message, Buttons = buttons.ToList(), IsPrompt = isPrompt, Answer = answer });
        }

        /// <summary>
        /// Answers the newest dialog: with a button's text (a prompt takes any text), or with
        /// nothing to cancel it.
        /// </summary>
        public static bool Answer(string text)
        {
            Dialog dialog = Shown.Last();
            if (text != null && !dialog.IsPrompt && !dialog.Buttons.Contains(text))
            {
                return false;
            }
            Shown.Remove(dialog);
            dialog.Answer(text);
            return true;
        }

        internal class Dialog
        {
            public string Title;
            public string Message;
            public List<string> Buttons;
            public bool IsPrompt;
            public Action<string> Answer;
        }
    }

    internal class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1080×1920 with a scale of 3, whereas Xamarin.Forms on Android
        /// reads these from the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }
    }

    internal class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainLooper.IsMainThread;

        /// <summary>
        /// Always Light here, whereas Xamarin.Forms on Android follows the system's night mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            MainLooper.Post(action);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            MainLooper.StartTimer(interval, callback);
        }

        public Ticker CreateTicker()
        {
            return new MainLooperTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// Throws in this stub, whereas Xamarin.Forms on Android downloads the stream over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            throw new NotSupportedException("the stand-in phone has no network");
        }

        /// <summary>
        /// Throws here, whereas Xamarin.Forms on Android gives the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            throw new NotSupportedException("the app keeps its data in its database");
        }

        /// <summary>
        /// Only prints the address, whereas Xamarin.Forms on Android starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("open: " + uri);
        }

        public void QuitApplication()
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// A view's natural size: text takes 0.55 of its font size a character and 1.2 a line,
        /// wrapped to the width it is given; other views take the sizes of their Android widgets.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double scale = global::Android.App.Application.Context.Resources.Configuration.FontScale;
            switch (view)
            {
                case Label label:
                    return TextSize(label.Text, label.FontSize * scale, widthConstraint, label.LineBreakMode == LineBreakMode.WordWrap);
                case Button button:
                    SizeRequest text = TextSize(button.Text, button.FontSize * scale, widthConstraint - 32, false);
                    return new SizeRequest(new Size(text.Request.Width + 32, Math.Max(48, text.Request.Height + 16)));
                case Slider _:
                    return new SizeRequest(new Size(Math.Min(widthConstraint, 200), 40));
                case ItemsView _:
                case ListView _:
                    return new SizeRequest(new Size(Math.Min(widthConstraint, 360), Math.Min(heightConstraint, 640)));
                default:
                    return new SizeRequest(new Size(48, 48));
            }
        }

        private static SizeRequest TextSize(string text, double fontSize, double widthConstraint, bool wrap)
        {
            string[] lines = (text ?? "").Split('\n');
            double width = lines.Max(line => line.Length) * fontSize * 0.55;
            double lineCount = lines.Length;
            if (wrap && width > widthConstraint && widthConstraint > 0)
            {
                lineCount = lines.Sum(line => Math.Max(1, Math.Ceiling(line.Length * fontSize * 0.55 / widthConstraint)));
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, text == null ? 0 : lineCount * fontSize * 1.2));
        }
    }

    /// <summary>Animations step on the main thread's clock, every 16 ms.</summary>
    internal class MainLooperTicker : Ticker
    {
        private bool enabled;

        protected override void EnableTimer()
        {
            enabled = true;
            MainLooper.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (enabled)
                {
                    SendSignals();
                }
                return enabled;
            });
        }

        protected override void DisableTimer()
        {
            enabled = false;
        }
    }
}

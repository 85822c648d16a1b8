// The stand-in phone's screen: the chain of shown pages, their elements as text lines, and the
// user's touches on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Activity = Android.App.Activity;
using ActivityManager = Android.App.ActivityManager;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Screen
    {
        /// <summary>
        /// Every page is laid out on a fixed 360 by 640 area, where a device lays pages out on its
        /// own display size.
        /// </summary>
        private const double Width = 360;
        private const double Height = 640;
        private List<Page> shown = new List<Page>();
        private readonly List<(string Name, Element Element, Action Tap)> printed = new List<(string, Element, Action)>();
        private readonly Dictionary<object, View> carouselItems = new Dictionary<object, View>();

        public bool WaitsForUser()
        {
            return Dialogs.Shown.Count > 0;
        }

        /// <summary>
        /// Runs the app until it is idle, then shows what it shows: pages that came into the chain
        /// appear, pages that left it disappear, and the shown pages are laid out.
        /// </summary>
        public void Settle()
        {
            for (int round = 0; round < 10; round++)
            {
                MainLooper.RunUntilIdle(WaitsForUser);
                List<Page> chain = Chain();
                foreach (Page page in Enumerable.Reverse(shown).Where(p => !chain.Contains(p)))
                {
                    page.SendDisappearing();
                }
                var appearing = chain.Where(p => !shown.Contains(p)).ToList();
                shown = chain;
                foreach (Page page in appearing)
                {
                    page.SendAppearing();
                }
                foreach (Page page in chain)
                {
                    FormsAppCompatActivity.EnablePlatform(page);
                    page.Layout(new Rectangle(0, 0, Width, Height));
                    ForceLayout(page);
                }
                MainLooper.RunUntilIdle(WaitsForUser);
                if (appearing.Count == 0 && Chain().SequenceEqual(shown))
                {
                    return;
                }
            }
        }

        /// <summary>App.MainPage, the top of each navigation, the flyout's detail (and its menu when open), the tab, then the popups.</summary>
        private static List<Page> Chain()
        {
            var chain = new List<Page>();
            if (ActivityManager.Activities.Any(a => a is FormsAppCompatActivity))
            {
                AddShown(Application.Current.MainPage, chain);
                chain.AddRange(PopupNavigation.PopupStack);
            }
            return chain;
        }

        private static void AddShown(Page page, List<Page> chain)
        {
            if (page == null)
            {
                return;
            }
            chain.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    AddShown(navigation.CurrentPage, chain);
                    break;
                case TabbedPage tabs:
                    AddShown(tabs.CurrentPage, chain);
                    break;
                case MasterDetailPage flyout:
                    AddShown(flyout.Detail, chain);
                    AddShown(flyout.IsPresented ? flyout.Master : null, chain);
                    break;
            }
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (Element descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>Lays out each layout again, top down, so that what changed inside it takes its place.</summary>
        private static void ForceLayout(Element element)
        {
            if (element is Layout layout)
            {
                layout.ForceLayout();
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.Where(c => !(c is Page)).ToList())
            {
                ForceLayout(child);
            }
        }

        public void Print()
        {
            printed.Clear();
            if (shown.Count == 0)
            {
                Activity activity = ActivityManager.Activities.LastOrDefault();
                Console.WriteLine("screen: " + (activity == null ? "(no activity)" : activity.GetType().Name + " (starting)"));
                return;
            }
            Console.WriteLine("screen: " + string.Join(" > ", shown.Select(p => p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\""))));
            TabbedPage tabs = shown.OfType<TabbedPage>().LastOrDefault();
            if (tabs != null)
            {
                Console.WriteLine("tabs: " + string.Join(" | ", tabs.Children.Select((p, i) => (i + 1) + " " + p.Title + (p == tabs.CurrentPage ? "*" : ""))));
            }
            Page top = shown.LastOrDefault(p => !(p is PopupPage) && !(p is IPageContainer<Page>) && !(p is MasterDetailPage));
            foreach (Page page in shown.Where(p => p == top || p is PopupPage))
            {
                if (page != top)
                {
                    Console.WriteLine("popup: " + page.GetType().Name);
                }
                PrintElements(page, FieldNames(page));
            }
            Dialogs.Dialog dialog = Dialogs.Shown.LastOrDefault();
            if (dialog != null)
            {
                Console.WriteLine((dialog.IsPrompt ? "prompt: " : "dialog: ") + Quote(dialog.Title) + " " + Quote(dialog.Message)
                    + string.Concat(dialog.Buttons.Select(b => " [" + b + "]")));
            }
        }

        /// <summary>The page's fields that hold elements: a field's name, or name[i] for a list's element.</summary>
        private static Dictionary<object, string> FieldNames(Page page)
        {
            var names = new Dictionary<object, string>();
            for (Type type = page.GetType(); type != typeof(ContentPage) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(page);
                    if (value is Element element)
                    {
                        names.TryAdd(element, field.Name);
                    }
                    else if (value is IList list && !(value is Array array && array.Rank > 1))
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] is Element item)
                            {
                                names.TryAdd(item, field.Name + "[" + i + "]");
                            }
                        }
                    }
                }
            }
            return names;
        }

        private void PrintElements(Element element, Dictionary<object, string> names)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible)
                {
                    continue;
                }
                names.TryGetValue(child, out string name);
                bool container = child is Layout && !(child is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                if (child is ListView list)
                {
                    PrintListItems(list, name ?? "list");
                }
                else if (child is CarouselView carousel)
                {
                    PrintCarouselItems(carousel, name ?? "carousel");
                }
                else if (container)
                {
                    PrintElements(child, names);
                }
                else if (child is View view)
                {
                    Add(view.GetType().Name, name, view, Describe(view), () => Tap(view));
                }
            }
        }

        private void PrintListItems(ListView list, string name)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                Cell cell = cells[i];
                int index = i;
                string text = cell is ViewCell viewCell ? string.Join(" ", Descendants(viewCell.View).OfType<View>().Select(Describe).Where(t => t.Length > 0)) : "";
                Add("item", name + "[" + i + "]", list, text, () => list.NotifyRowTapped(index, cell));
            }
        }

        private void PrintCarouselItems(CarouselView carousel, string name)
        {
            int i = 0;
            foreach (object item in carousel.ItemsSource ?? new object[0])
            {
                if (!carouselItems.TryGetValue(item, out View view))
                {
                    // The item views are built here from ItemTemplate and kept per item, so each
                    // item keeps the view and BindingContext it got first, whereas a CarouselView
                    // on Android makes and recycles its own views.
                    view = (View)carousel.ItemTemplate.CreateContent();
                    view.BindingContext = item;
                    carouselItems[item] = view;
                }
                string text = string.Join(" ", Descendants(view).OfType<View>().Select(Describe).Where(t => t.Length > 0));
                // A tap on a carousel item goes to its first Button or ImageButton, or else to the
                // item's whole view, rather than to the point that was touched, as on a device.
                View target = Descendants(view).OfType<View>().FirstOrDefault(v => v is Button || v is ImageButton) ?? view;
                Add("item", name + "[" + i++ + "]", carousel, text, () => Tap(target));
            }
        }

        private void Add(string type, string name, VisualElement element, string text, Action tap)
        {
            printed.Add((name, element, tap));
            string state = "";
            if (!IsEnabled(element))
            {
                state += " [disabled]";
            }
            if (element.GetType().GetProperty("IsChecked")?.GetValue(element) is bool isChecked && isChecked)
            {
                state += " [checked]";
            }
            Color color = element is Label label ? label.TextColor : element is Button button ? button.TextColor : Color.Default;
            if (color != Color.Default && color != Color.Black && color != Color.White)
            {
                state += " [" + ColorName(color) + "]";
            }
            Console.WriteLine("#" + printed.Count + " " + type + (name == null ? "" : " " + name) + (text.Length == 0 ? "" : " " + Quote(text)) + state);
        }

        private static string Describe(View view)
        {
            switch (view)
            {
                case Label label:
                    return label.Text ?? "";
                case Button button:
                    return button.Text ?? "";
                case Image image:
                    return Source(image.Source);
                case ImageButton imageButton:
                    return Source(imageButton.Source);
                case Slider slider:
                    return slider.Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "running" : "";
                default:
                    return view.GetType().GetProperty("Text")?.GetValue(view) as string ?? "";
            }
        }

        private static string Source(ImageSource source)
        {
            return source is FileImageSource file ? file.File : source == null ? "" : "picture";
        }

        private static string ColorName(Color color)
        {
            FieldInfo named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(Color) && (Color)f.GetValue(null) == color);
            return named?.Name.ToLowerInvariant() ?? color.ToHex();
        }

        private static string Quote(string text)
        {
            return text == null ? "\"\"" : "\"" + text.Replace("\n", "\\n") + "\"";
        }

        private static bool IsEnabled(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        private static void Tap(View view)
        {
            switch (view)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    break;
                case CheckBox checkBox:
                    checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                default:
                    // One tap fires every TapGestureRecognizer on the view, whatever its
                    // NumberOfTapsRequired, whereas Forms fires a recognizer only after that many
                    // taps.
                    foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                    break;
            }
        }

        private (string Name, Element Element, Action Tap)? Find(string target)
        {
            if (target.StartsWith("#") && int.TryParse(target.Substring(1), out int number) && number >= 1 && number <= printed.Count)
            {
                return printed[number - 1];
            }
            return printed.Where(p => p.Name == target).Select(p => ((string, Element, Action)?)p).FirstOrDefault();
        }

        public string Tap(string target)
        {
            var found = Find(target);
            if (found == null)
            {
                return "not on the screen: " + target;
            }
            if (!IsEnabled(found.Value.Element) && !(found.Value.Element is ItemsView) && !(found.Value.Element is ListView))
            {
                return "not enabled: " + target;
            }
            found.Value.Tap();
            return null;
        }

        public string Set(string target, double value)
        {
            var found = Find(target);
            if (!(found?.Element is Slider slider) || !IsEnabled(slider))
            {
                return "no enabled slider: " + target;
            }
            slider.Value = value;
            return null;
        }

        public string Drag(string target, double dx, double dy)
        {
            var found = Find(target);
            if (!(found?.Element is View view) || !IsEnabled(view))
            {
                return "nothing to drag: " + target;
            }
            foreach (PanGestureRecognizer pan in view.GestureRecognizers.OfType<PanGestureRecognizer>().ToList())
            {
                // A drag gives one Running update with the whole distance and then Completed, with
                // no Started update, where a device reports Started and then many small updates as
                // the finger moves.
                pan.SendPan(view, dx, dy, 1);
                pan.SendPanCompleted(view, 1);
            }
            return null;
        }

        public string Answer(string text)
        {
            if (Dialogs.Shown.Count == 0)
            {
                return "no dialog is open";
            }
            return Dialogs.Answer(text) ? null : "no such button: " + text;
        }

        public string OpenMenu()
        {
            MasterDetailPage flyout = shown.OfType<MasterDetailPage>().LastOrDefault();
            if (flyout == null)
            {
                return "no menu on this screen";
            }
            flyout.IsPresented = true;
            return null;
        }

        public string ShowTab(int number)
        {
            TabbedPage tabs = shown.OfType<TabbedPage>().LastOrDefault();
            if (tabs == null || number < 1 || number > tabs.Children.Count)
            {
                return "no such tab: " + number;
            }
            tabs.CurrentPage = tabs.Children[number - 1];
            return null;
        }

        /// <summary>
        /// The Back key: it closes an open dialog, then an open menu, then goes to the app; when the
        /// app does not take it, the activity ends.
        /// </summary>
        public string Back()
        {
            if (Dialogs.Shown.Count > 0)
            {
                Dialogs.Answer(null);
                return null;
            }
            MasterDetailPage flyout = shown.OfType<MasterDetailPage>().LastOrDefault();
            if (flyout != null && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return null;
            }
            if (shown.Count > 0 && Application.Current.MainPage.SendBackButtonPressed())
            {
                return null;
            }
            Console.WriteLine("app closed");
            // Here the whole process exits, whereas Back on Android only finishes the activity and
            // does not end the process at once.
            Environment.Exit(0);
            return null;
        }
    }
}

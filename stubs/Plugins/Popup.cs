// Stand-in for Rg.Plugins.Popup (not served by any registry): a stack of popup pages shown over the app.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        private static readonly List<PopupPage> stack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public static IReadOnlyList<PopupPage> PopupStack => stack;

        /// <summary>
        /// The animate argument is ignored here; the library animates the popup.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            stack.Add(page);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            foreach (PopupPage page in stack)
            {
                page.Parent = null;
            }
            stack.Clear();
            return Task.CompletedTask;
        }
    }
}

/*
 * Base page for the app's screens, which adds back-button, refresh and toolbar-visibility
 * properties that can be bound. A hardware back press runs the bound OnBackButton command when one
 * is available, and otherwise falls back to normal navigation. Each time the page is laid out, the
 * toolbar flags are recalculated from the device type and orientation. The two flags are set as
 * mirrors of each other. On Android, every appearance also schedules a delayed rebuild of the
 * toolbar items.
 */
using Net.Cysavo.SpaManager.Mobile.App.Services;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    public class SpaPage : ContentPage
    {
        /// <summary>
        /// Default is null, so pages that never bind a command keep the platform's standard back
        /// behaviour.
        /// </summary>
        public static readonly BindableProperty OnBackButtonProperty = BindableProperty.Create
        (
            "OnBackButton",
            typeof(ICommand),
            typeof(SpaPage),
            null,
            BindingMode.OneWay
        );

        public static readonly BindableProperty OnRefreshProperty = BindableProperty.Create
        (
            "OnRefresh",
            typeof(ICommand),
            typeof(SpaPage),
            null,
            BindingMode.OneWay
        );

        /// <summary>
        /// Starts as true while IsToolbarHidden starts as false, so the two flags agree from the
        /// beginning.
        /// </summary>
        public static readonly BindableProperty IsToolbarVisibleProperty = BindableProperty.Create
        (
            "IsToolbarVisible",
            typeof(bool),
            typeof(SpaPage),
            true,
            BindingMode.OneWay
        );

        public static readonly BindableProperty IsToolbarHiddenProperty = BindableProperty.Create
        (
            "IsToolbarHidden",
            typeof(bool),
            typeof(SpaPage),
            false
        );

        public SpaPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            FixToolbar();
        }

        protected override bool OnBackButtonPressed()
        {
            // With no command, or a command whose CanExecute returns false, the base class handles
            // the press as usual.
            if (OnBackButton == null || !OnBackButton.CanExecute(null)) return base.OnBackButtonPressed();
            OnBackButton.Execute(null);
            // Returning true marks the press as handled, so the page stays open.
            return true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // On a tablet the toolbar shows only in portrait, so a 1280x800 allocation hides it.
            // On other idioms the result is always true.
            IsToolbarVisible = Device.Idiom != TargetIdiom.Tablet || width < height;
            base.OnSizeAllocated(width, height);
        }

        public ICommand OnBackButton
        {
            get => (ICommand)GetValue(OnBackButtonProperty);
            set => SetValue(OnBackButtonProperty, value);
        }

        public ICommand OnRefresh
        {
            get => (ICommand)GetValue(OnRefreshProperty);
            set => SetValue(OnRefreshProperty, value);
        }

        public bool IsToolbarVisible
        {
            get => (bool)GetValue(IsToolbarVisibleProperty);
            set
            {
                // This guard ends the mutual update: setting false writes Hidden=true, whose
                // setter sets Visible=false, and that call returns here. Calling SetValue directly
                // on either property skips this sync.
                if (IsToolbarVisible == value) return;
                SetValue(IsToolbarVisibleProperty, value);
                IsToolbarHidden = !value;
            }
        }

        public bool IsToolbarHidden
        {
            get => (bool)GetValue(IsToolbarHiddenProperty);
            set
            {
                if (IsToolbarHidden == value) return;
                SetValue(IsToolbarHiddenProperty, value);
                IsToolbarVisible = !value;
            }
        }

        /// <summary>
        /// The rebuild runs about one second later on the main thread, after this method has
        /// already returned. Other platforms do nothing here.
        /// </summary>
        protected void FixToolbar()
        {
            if (Device.RuntimePlatform != Device.Android) return;
            Device.BeginInvokeOnMainThread(new System.Action(async () =>
            {
                await Task.Delay(1000);
                // Taking a copy first means Clear cannot empty the sequence that the loop re-adds
                // from.
                var items = ToolbarItems.ToList();
                ToolbarItems.Clear();
                foreach (var item in items)
                {
                    ToolbarItems.Add(item);
                }
            }));
        }
    }
}

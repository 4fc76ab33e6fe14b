/*
 * Shows a single photo whose data a view model loads by id, and lets the user pinch to zoom and
 * drag to move the image. Drag offsets persist in two fields, captured when a drag completes, so
 * each new drag continues from where the last ended.
 */
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SinglePhotoScreen : SpaPage
    {
        double x;
        double y;

        public SinglePhotoScreen(int photoId)
        {
            BindingContext = new SinglePhotoViewModel(photoId);
            InitializeComponent();
        }

        async void ScreenAppears(object sender, EventArgs e)
        {
            if (!(BindingContext is SinglePhotoViewModel model))
                return;

            await model.LoadData();
        }

        void ScaleImage(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (!(sender is Image image))
                return;

            if (e.Status != GestureStatus.Running)
                return;

            // The pinch scale is the change since the previous update, so it compounds: scale 2
            // times 1.1 gives 2.2.
            image.Scale *= e.Scale;
        }

        void MoveImage(object sender, PanUpdatedEventArgs e)
        {
            // Handle the pan
            if (!(sender is Image image))
                return;

            if (e.StatusType == GestureStatus.Completed)
            {
                x = image.TranslationX;
                y = image.TranslationY;
            }
            else if (e.StatusType == GestureStatus.Running)
            {
                // TotalX is measured from the drag's start, so it is added to the stored offset:
                // 30 plus 20 moves the image to 50.
                var newX = x + e.TotalX;
                var newY = y + e.TotalY;

                image.TranslateTo(newX, newY, 100);
            }
        }
    }
}

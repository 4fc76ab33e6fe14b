/*
 * Runs the photo documentation screen for one customer: it loads that customer's name into the
 * title and lists the customer's stored images newest first. New photos come from the gallery or
 * the camera, are read fully into a byte array, saved through the repository, and then the list is
 * reloaded. The IsRunning flag is shared by LoadData and AddImage so that a refresh is skipped
 * while a load or save is in progress. Tapping an image opens a single-photo screen by its id, and
 * Save and Back both just close the current page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.Resources;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Repository;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class PhotoDocumentationViewModel : ScreenViewModel
    {
        private string _title = "Fotodokumentation";
        /// <summary>
        /// Fixed at construction, used both for saving new images and for loading the customer and
        /// its image list.
        /// </summary>
        private readonly int _customerId;
        private bool _isRunning;

        public PhotoDocumentationViewModel(int customerId)
        {
            _customerId = customerId;
            SaveCommand = new Command(Save);
            // Routed through LoadData, so a refresh requested while IsRunning is true does
            // nothing.
            RefreshCommand = new Command(async () => { await LoadData(); });
            BackButtonCommand = new Command(OnBackButtonClicked);
            PickPhotoFromGalleryCommand = new Command(PickPhotoFromGallery);
            TakePhotoCommand = new Command(TakePhoto);
            OpenSinglePhotoScreenCommand = new Command<int>(OpenSinglePhotoScreen);
            Images = new ObservableCollection<CustomerImageViewModel>();
        }

        public ICommand BackButtonCommand { get; }

        public ObservableCollection<CustomerImageViewModel> Images { get; set; }

        public ICommand SaveCommand { get; }

        public ICommand RefreshCommand { get; }

        public ICommand PickPhotoFromGalleryCommand { get; }

        public ICommand TakePhotoCommand { get; }

        public ICommand OpenSinglePhotoScreenCommand { get; }

        /// <summary>
        /// Bound to a Command, hence async void, so every exception is caught here and shown as an
        /// alert instead of escaping the handler.
        /// </summary>
        private async void PickPhotoFromGallery()
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await ApplicationService.Alert("Zugriff nicht erlaubt", "Zugriff auf Galerie nicht möglich.");
                return;
            }

            try
            {
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium});

                // A null file means no photo was returned, so nothing is saved.
                if (file == null)
                    return;

                await AddImage(file);
            }
            catch (Exception e)
            {
                await ApplicationService.Alert(Messages.ErrorTitle, e.Message);
            }
        }

        [SuppressMessage("ReSharper", "ConvertConditionalTernaryToNullCoalescing")]
        private async void TakePhoto()
        {
            // Both checks must pass: capture support alone is not enough if no camera is
            // available.
            if (!CrossMedia.Current.IsTakePhotoSupported || !CrossMedia.Current.IsCameraAvailable)
            {
                await ApplicationService.Alert("Zugriff nicht erlaubt", "Zugriff auf Kamera nicht möglich.");
                return;
            }

            try
            {
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { PhotoSize = PhotoSize.Medium});

                if (file == null)
                    return;

                await AddImage(file);
            }
            catch (Exception e)
            {
                await ApplicationService.Alert(Messages.ErrorTitle, e.Message);
            }
        }

        /// <summary>
        /// Sets IsRunning without checking it, and clears it on every path: before the early return
        /// on a failed save result, and after the catch for thrown errors. The new record carries
        /// only the customer id and the current local time besides the bytes.
        /// </summary>
        private async Task AddImage(MediaFile photo)
        {
            IsRunning = true;

            try
            {
                var newImage = new CustomerImage()
                {
                    Customer = new Customer()
                    {
                        Id = _customerId
                    },
                    Date = DateTime.Now
                };

                // The whole photo is buffered in memory so the bytes can be assigned as one array;
                // both streams are disposed afterwards.
                using (var stream = photo.GetStream())
                using (var ms = new MemoryStream())
                {
                    await stream.CopyToAsync(ms);
                    newImage.ImageData = ms.ToArray();
                }

                var repository = ApplicationService.Repository;
                ServiceResult<CustomerImage> result = await repository.SaveCustomerImage(newImage);
                if (!result.Success)
                {
                    await ApplicationService.Alert(Messages.ErrorTitle, result.Message);
                    IsRunning = false;
                    return;
                }
                // Reloads the full list rather than inserting the saved item, so the new image
                // appears in date order.
                await Refresh();
            }
            catch (Exception ex)
            {
                await ApplicationService.Alert("ERROR", ex.Message);
            }
            IsRunning = false;
        }

        private void OpenSinglePhotoScreen(int photoId)
        {
            ApplicationService.AddPage(new SinglePhotoScreen(photoId));
        }

        /// <summary>
        /// If the customer lookup or the image reload throws, the error is shown and the title may
        /// keep its previous value.
        /// </summary>
        public async Task LoadData()
        {
            if (IsRunning)
                return;

            IsRunning = true;

            try
            {
                Customer customer = await ApplicationService.Repository.GetCustomer(_customerId);
                Title = $"Fotodokumentation {customer.Name}";
                await Refresh();
            }
            catch (Exception e)
            {
                await ApplicationService.Alert("ERROR", e.Message);
            }
            IsRunning = false;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                InvokePropertyChanged("Title");
            }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                _isRunning = value;
                InvokePropertyChanged("IsRunning");
            }
        }

        private static void Save()
        {
            ApplicationService.CloseCurrentPage();
        }

        public static void OnBackButtonClicked()
        {
            ApplicationService.CloseCurrentPage();
        }

        /// <summary>
        /// Has no IsRunning guard of its own. Images is cleared before the null check, so a null
        /// result leaves the list empty. Items are sorted by Date descending: images dated 1 March
        /// and 5 March appear as 5 March, then 1 March.
        /// </summary>
        public async Task Refresh()
        {
            var data = await ApplicationService.Repository.GetCustomerImages(_customerId);
            Images.Clear();
            if (data == null)
                return;

            foreach (var item in data.OrderByDescending(x => x.Date))
            {
                // Each item gets a reference back to this view model through ParentModel.
                Images.Add(new CustomerImageViewModel(item) { ParentModel = this });
            }
        }
    }
}

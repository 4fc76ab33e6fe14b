/*
 * Shows one customer photo and lets the user rename or delete it. LoadData fetches the image by
 * the id given to the constructor and announces Title and ImageSource, which are computed from
 * Photo. It must run before rename or delete, since both read Photo.Id. Renaming sends only the
 * description to the repository and updates the local photo after the service reports success.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.Resources;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Contacts;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class SinglePhotoViewModel : ScreenViewModel
    {
        #region Constructors


        /// <summary>
        /// Creates instance of class
        /// </summary>
        public SinglePhotoViewModel(int photoId)
        {
            _photoId = photoId;
            // Editing starts off and deleting on; nothing in this class changes them afterwards.
            CanEdit = false;
            CanDelete = true;
            DeletePhotoCommand = new Command(DeletePhoto);
            RenamePhotoCommand = new Command(async () => await Rename());
        }
        #endregion

        #region Commands

        /// <summary>
        /// Deletes the customer photo
        /// </summary>
        public ICommand DeletePhotoCommand { get; protected set; }

        public ICommand RenamePhotoCommand { get; protected set; }
        #endregion


        #region ViewModel interface

        private async Task Rename()
        {
            // The prompt is prefilled with the current description.
            string newDescription =
                await ApplicationService.Prompt("Foto umbenennen", "Bitte geben Sie eine Beschreibung für das Foto ein", Photo.Description);

            // Null means the prompt was dismissed, and unchanged text needs no save.
            if (newDescription == null || Equals(newDescription, Photo.Description))
            {
                return;
            }

            // An empty entry is stored as null, which clears the description so Title falls back
            // to the default.
            if(newDescription == string.Empty) {
                newDescription = null;
            }

            // Only Id and Description are sent; a null result shows the fallback message.
            var result = await ApplicationService.Repository.SaveImageInfo(new ImageInfo() {Id = Photo.Id, Description= newDescription});
            if(result == null || result.Success == false) {
                await ApplicationService.Alert(Messages.ErrorTitle, result?.Message??"Service connection failed.");
                return;
            }

            // Local state and Title change only after the service accepted the new description.
            Photo.Description = newDescription;
            InvokePropertyChanged("Title");
        }

        /// <summary>
        /// Gets the title for the photo: description or "Foto"
        /// </summary>
        public string Title
        {
            get
            {
                // A null photo or an empty description gives the default title.
                return string.IsNullOrEmpty(Photo?.Description) ? "Foto" : Photo.Description;
            }
        }

        //Deletes the photo and closes the page
        private async void DeletePhoto()
        {
            var repository = ApplicationService.Repository;

            // The page closes only after a successful delete; a failure keeps it open with no
            // alert here.
            bool success = await repository.DeleteCustomerImage(Photo.Id);
            if (success == false) return;

            ApplicationService.CloseCurrentPage();
        }

        private CustomerImage _photo;
        private bool _canDelete;
        private bool _canEdit;

        readonly int _photoId;

        /// <summary>
        /// Indicates whether current user can edit the entities
        /// </summary>
        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                _canEdit = value;
                InvokePropertyChanged("CanEdit");
            }
        }

        /// <summary>
        /// Indicates whether current user can delete entities
        /// </summary>
        public bool CanDelete
        {
            get => _canDelete;
            set
            {
                _canDelete = value;
                InvokePropertyChanged("CanDelete");
            }
        }

        public CustomerImage Photo
        {
            get => _photo;
            set
            {
                _photo = value;
                InvokePropertyChanged("Photo");
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // Returns null until a photo with image data is loaded. The byte array is captured
                // once, and each call of the stream factory wraps it in a fresh MemoryStream
                // positioned at the start.
                if (Photo?.ImageData == null) return null;
                var data = Photo.ImageData;
                return ImageSource.FromStream(() => new MemoryStream(data));
            }
        }

        /// <summary>
        /// Loads the photo
        /// </summary>
        public async Task LoadData()
        {
            // Photo's setter announces only Photo, so the computed Title and ImageSource are
            // announced here.
            Photo = await ApplicationService.Repository.GetCustomerImage(_photoId);
            InvokePropertyChanged("Title");
            InvokePropertyChanged("ImageSource");
        }
        #endregion
    }
}

/*
 * Backs the salon sign-in form. Username and Password are prefilled from stored credentials when
 * any exist, and LoginCommand sends them to ApplicationService.AuthenticateSalon while IsRunning
 * is set.
 */
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class LoginViewModel : BaseViewModel
    {
        private string _username;
        private string _password;
        private bool _isRunning;

        public ICommand LoginCommand { get; private set; }

        public LoginViewModel()
        {
            LoginCommand = new Command(async () => await Login());
            var credentials = ApplicationService.GetCredentials();
            // With no stored credentials, both fields stay at their default null until the user
            // types.
            if (credentials == null) return;
            Username = credentials.Username;
            Password = credentials.Password;
        }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                InvokePropertyChanged(nameof(Username));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                InvokePropertyChanged(nameof(Password));
            }
        }

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                _isRunning = value;
                InvokePropertyChanged(nameof(IsRunning));
            }
        }

        /// <summary>
        /// IsRunning stays true for the whole awaited call. Success handling and navigation happen
        /// inside ApplicationService, not here.
        /// </summary>
        private async System.Threading.Tasks.Task Login()
        {
            IsRunning = true;
            await ApplicationService.AuthenticateSalon(Username, Password);
            IsRunning = false;
        }
    }
}

/*
 * Backs a single-field password prompt: LoginCommand passes Password to
 * ApplicationService.AuthenticateUser, and IsRunning is set for the duration of the call. Unlike
 * the salon sign-in, nothing is prefilled from stored credentials.
 */
using System.Windows.Input;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public class PasswordViewModel : BaseViewModel
    {
        private string _password;
        private bool _isRunning;

        public ICommand LoginCommand { get; private set; }

        public PasswordViewModel()
        {
            LoginCommand = new Command(async () => await Login());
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
        /// Only the password is sent, so whatever identifies the user must already be held by
        /// ApplicationService.
        /// </summary>
        private async System.Threading.Tasks.Task Login()
        {
            IsRunning = true;
            await ApplicationService.AuthenticateUser(Password);
            IsRunning = false;
        }
    }
}

/*
 * Holds the app's shared session state behind static members that all go through one lazily
 * created instance: the server repository, the signed-in user, privilege flags, the current page
 * and the home screen choice. Settings, the PIN and login data are kept in
 * Application.Current.Properties. Startup runs Initialize, which either opens the login screen or
 * calls AuthenticateSalon. That method derives the server from the username, builds a fresh
 * repository, logs in, stores the credentials and then, by login mode, opens the home screen or
 * goes through AuthenticateUser with a PIN. Members that use Repository, such as AuthenticateUser
 * and SetSubsidiary, need AuthenticateSalon to have created it first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Net.Cysavo.SpaManager.Mobile.App.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Events;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Application;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.System;
using Net.Cysavo.SpaManager.Mobile.Shared.Repository;
using Net.Cysavo.SpaManager.Mobile.Shared.Services;
using Xamarin.Forms;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data;

namespace Net.Cysavo.SpaManager.Mobile.App.Services
{
    /// <summary>
    /// The constructor is private, so the only instance is the one built by the Lazy field at the
    /// end of the class.
    /// </summary>
    public class ApplicationService
    {
        /// <summary>
        /// Stays null until AuthenticateSalon passes its empty-input check, and is replaced on each
        /// later login.
        /// </summary>
        private IMobileRepository _repository;
        private readonly IDictionary<string, Page> _homeScreens;
        private Page _currentPage;
        private bool _isInitialized;
        /// <summary>
        /// True only when the salon login mode is All; HasPrivilege then grants every privilege
        /// regardless of the user.
        /// </summary>
        private bool _hasAllPrivileges;
        private readonly ResourceManager _messageManager;
        private User _user;
        private bool _dataChanged;
        public const string HomeScreenTypeDefault = "default";
        public const string HomeScreenTypeTabbed = "tabbed";
        public const string HomeScreenTypeSchedule = "schedule";
        private const string DefaultServerUrl = "https://server.example/smms4";

        private ApplicationService()
        {
            // Looks up resource strings by name for GetMessage, using the resources embedded with
            // the Messages type.
            _messageManager = new ResourceManager(typeof(Messages).FullName, typeof(Messages).Assembly);
            _homeScreens = new Dictionary<string, Page>();
        }

        /// <summary>
        /// Subscribed to each repository's OnServiceError event, so any service failure is shown to
        /// the user as an alert with a translated message. Being async void, it returns to the
        /// raiser before the alert is closed.
        /// </summary>
        private async void HandleServiceError(object sender, ServiceErrorEventArgs args)
        {
        	var message = TranslationService.GetErrorMessage(args);
        	await Application.Current.MainPage.DisplayAlert(Messages.ErrorTitle, message, Labels.Ok);
        }
        
        /// <summary>
		///	Gets the repository for the current web server communication.
		/// </summary>
        public static IMobileRepository Repository
        {
            get { return Instance.Value._repository; }
        }
        
        /// <summary>
        ///	Gets and sets the current user. 
        /// </summary>
        public static User User
        {
            get { return Instance.Value._user; }
            set { Instance.Value._user = value; }
        }

        /// <summary>
        /// Changes the visible page.
        /// </summary>
        /// <param name="page">Page.</param>
        public static void OpenPage(Page page)
        {
            var root = Application.Current.MainPage as NavigationPage;
            if (root != null)
            {
                // Detaches the refresh handler from the outgoing navigation page, because OpenPage
                // attaches it again to each new NavigationPage.
                root.Popped -= OnPagePopped;
                // we don't want to have any 
                // "memory garbage collection" 
                var rootPage = root.RootPage as ContentPage;
                if (rootPage != null)
                {
                    rootPage.Content = null;
                }
            }
            var navigationPage = page as NavigationPage;
            if (navigationPage != null)
            {
                navigationPage.Popped += OnPagePopped;
            }
            Application.Current.MainPage = page;
            // Subscribers listening for "MainPageChanged" with Application.Current as sender are
            // notified after the new page is already in place.
            MessagingCenter.Send(Application.Current, "MainPageChanged");
            Instance.Value._currentPage = page;
        }
        
        /// <summary>
        /// Gets the current page.
        /// </summary>
        /// <returns>Page.</returns>
        public static Page GetCurrentPage()
        {
            return Instance.Value._currentPage;
        }
        
        /// <summary>
        /// Opens the page.
        /// </summary>
        /// <param name="page">Page.</param>
        public static void AddPage(Page page)
        {
            // Pushes onto the main page's navigation stack without awaiting, so the caller
            // continues before the animation ends.
            Application.Current.MainPage.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Closes the current page.
        /// </summary>
        public static void CloseCurrentPage()
        {
			// Pops the top page without awaiting; on a NavigationPage main page this raises
			// Popped, which OnPagePopped uses to refresh the page underneath.
			Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Clears the credential.
        /// </summary>
        public static void ClearCredentials()
        {
            // Removing all three keys makes GetCredentials return null, so the next Initialize
            // opens the login screen.
            Application.Current.Properties.Remove("pin");
            Application.Current.Properties.Remove("uid");
            Application.Current.Properties.Remove("pwd");
        }

        /// <summary>
        /// Clears the user pin.
        /// </summary>
        public static void ClearUserPin()
        {
            Application.Current.Properties.Remove("pin");
        }

        /// <summary>
        /// Gets the credential.
        /// </summary>
        /// <returns>Username and password.</returns>
        public static Credentials GetCredentials()
        {
            // Both the "uid" and "pwd" keys must exist; if either is missing the method returns
            // null rather than partial credentials.
            if (!Application.Current.Properties.ContainsKey("uid"))
            {
                return null;
            }
            if (!Application.Current.Properties.ContainsKey("pwd"))
            {
                return null;
            }
            var user = (string)Application.Current.Properties["uid"];
            var pwd = (string)Application.Current.Properties["pwd"];
            return new Credentials
            {
                Password = Encryption.Unscramble(pwd),
                Username = Encryption.Unscramble(user),
            };
        }

        public static void SaveCredentials(Credentials credentials)
        {
            // Values are passed through Encryption.Scramble here and reversed by
            // Encryption.Unscramble in GetCredentials, so the two must stay paired.
            Application.Current.Properties["uid"] = Encryption.Scramble(credentials.Username);
            Application.Current.Properties["pwd"] = Encryption.Scramble(credentials.Password);
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <returns>Setting value.</returns>
        /// <param name="name">Name.</param>
        public static string GetSetting(string name)
        {
            // Returns null for a missing key; a stored value that is not a string makes the cast
            // throw InvalidCastException.
            var value = Application.Current.Properties.ContainsKey(name)
                ? Application.Current.Properties[name]
                : null;
            return (string)value;
        }

        /// <summary>
        /// Saves the setting.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public static void SaveSetting(string name, string value)
        {
            Application.Current.Properties[name] = value;
        }

        /// <summary>
        /// Initialize the application service.
        /// </summary>
        /// <returns>Just waiting.</returns>
        public static async Task Initialize()
        {
            // The flag is set only after AuthenticateSalon has been awaited. When no credentials
            // are stored it stays false, so a later call repeats the delay and the check.
            if (Instance.Value._isInitialized)
            {
                return;
            }
            var credentials = GetCredentials();
            // should remain for 2 seconds
            await Task.Delay(2000);
            if (credentials == null)
            {
                OpenPage(new LoginScreen());
                return;
            }
            // The stored username still carries any "@host" part, so the server address is derived
            // again the same way as at first login.
            await AuthenticateSalon(credentials.Username, credentials.Password);
            Instance.Value._isInitialized = true;
        }


        /// <summary>
        /// Initializes the application repository.
        /// </summary>
        /// <param name="serverUrl">Server URL.</param>
        private void InitializeRepository(string serverUrl)
        {
            // Each call builds a new WebRepository for the given server and hooks the error
            // handler onto it.
            _repository = new WebRepository(serverUrl);
            _repository.OnServiceError += HandleServiceError;
        }

        /// <summary>
        /// Authenticates the salon with username and password.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <param name="password">Password.</param>
        public static async Task AuthenticateSalon(string username, string password)
        {
            // With an empty name or password the alert is shown and the login screen is opened,
            // unless it is already the main page, and no server call is made.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                await Application.Current.MainPage.DisplayAlert(
                    Messages.InvalidLoginTitle, Messages.InvalidLoginMessage, Labels.Ok);
                if (!(Application.Current.MainPage is LoginScreen))
                {
                    OpenPage(new LoginScreen());
                }
                return;
            }
            var serverUrl = DefaultServerUrl;
            var user = username;
            var nameParts = username.Split(new[] { '@' });
            if (nameParts.Length == 2)
            {
                user = nameParts[0];
                serverUrl = "https://" + nameParts[1] +  "/smms4";
            }
            Instance.Value.InitializeRepository(serverUrl);
            var result = await Repository.Authenticate(user, password);
            // Only the exact reply "OK" counts as success; any other reply shows the invalid-login
            // alert.
            if (result != "OK")
            {
                await Application.Current.MainPage.DisplayAlert(
                    Messages.InvalidLoginTitle, Messages.InvalidLoginMessage, Labels.Ok);
                if (!(Application.Current.MainPage is LoginScreen))
                {
                    OpenPage(new LoginScreen());
                }
                return;
            }
            // Saves the full username including any host, so the same server is chosen on the next
            // start.
            var credentials = new Credentials
            {
                Username = username,
                Password = password
            };
            SaveCredentials(credentials);
            var loginMode = await Repository.GetEmployeeLoginMode();
            // all privileges? (only for this salon's login)
            Instance.Value._hasAllPrivileges = loginMode == LoginModes.All;
            // With All, the home screen opens straight away without a user PIN.
            if (loginMode == LoginModes.All)
            {
                OpenHomeScreen();
            }
            // ask for pin
            else if (loginMode == LoginModes.Pin)
            {
                // A PIN saved by an earlier successful AuthenticateUser is reused, so the PIN
                // screen is skipped; without one the user must enter it.
                var scrambledPin = GetSetting("pin");
                // ask for pin
                if (string.IsNullOrEmpty(scrambledPin))
                {
                    OpenPage(new PasswordScreen());
                }
                else
                {
                    var pin = Encryption.Unscramble(scrambledPin);
                    await AuthenticateUser(pin);
                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert(
                    Messages.ErrorTitle, Messages.InvalidLoginMode.Replace("{mode}", loginMode.ToString()), Labels.Ok);
            }
        }

        /// <summary>
        /// Resolves the user from a PIN, stores the scrambled PIN for later starts, picks a
        /// subsidiary and opens the home screen. An unknown PIN shows an alert and opens the PIN
        /// screen if it is not already shown.
        /// </summary>
        public static async Task AuthenticateUser(string pin)
        {
            var user = await Repository.GetUserByPin(pin);
            if (user == null)
            {
                await Application.Current.MainPage.DisplayAlert(
                    Messages.InvalidPinTitle, Messages.InvalidPinMessage, Labels.Ok);
                if (!(Application.Current.MainPage is PasswordScreen))
                {
                    OpenPage(new PasswordScreen());
                }
                return;
            }
            User = user;
            SaveSetting("pin", Encryption.Scramble(pin));
            // find subsidiary
            var subsidiaries = await Repository.GetAvailableSubsidiaries();
            // With no subsidiaries the user stays on the current page after the access alert,
            // although User and the PIN have already been saved.
            if (subsidiaries == null || subsidiaries.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert(Messages.AccessDenied, Labels.Authorization, Labels.Ok);
                return;
            }
            var currentSubsidiary = GetSetting("CurrentSubsidiary");
            // Stored "3" with available ids {1, 2}: 3 is not found, so the first entry, 1, is
            // used. Nothing stored means 1 is tried first. An unparsable value makes TryParse set
            // 0, which then falls back to the first entry.
            var subsidiaryId = 1;
            if (!string.IsNullOrEmpty(currentSubsidiary))
            {
                int.TryParse(currentSubsidiary, out subsidiaryId);
            }
            if (subsidiaries.All(x => x.Id != subsidiaryId))
            {
                subsidiaryId = subsidiaries.First().Id;
            }
            Repository.SetSubsidiary(subsidiaryId);
            OpenHomeScreen();
        }

        public static void SetSubsidiary(int subsidiaryId)
        {
            Repository.SetSubsidiary(subsidiaryId);
        }

        public static string HomeScreenType
        {
            // When no setting has been saved, the tabbed home screen is used.
            get { return GetSetting("HomeScreenType") ?? HomeScreenTypeTabbed; }
            set { SaveSetting("HomeScreenType", value); }
        }
        
        /// <summary>
        /// Opens the home screen, which is the menu for a specific salon.
        /// </summary>
        public static void OpenHomeScreen()
        {
            var screen = Instance.Value.GetHomeScreen();
            OpenPage(new NavigationPage(screen));
        }
		
        /// <summary>
        /// After a page is popped, the page now on top is refreshed if it is a SpaPage whose
        /// OnRefresh command can run, so edits made on the popped page show up.
        /// </summary>
        private static void OnPagePopped(object sender, NavigationEventArgs e)
        {
            var page = sender as NavigationPage;
            if (page == null)
            {
                return;
            }
            var currentPage = page.CurrentPage as SpaPage;
            if (currentPage?.OnRefresh != null && currentPage.OnRefresh.CanExecute(null))
            {
                currentPage.OnRefresh.Execute(null);
            }
        }
        
        public static void ToggleHomeScreen(string type, DateTime? date = null)
        {
        	// The chosen type is saved before the screen is built, because GetHomeScreen reads the
        	// setting rather than the argument.
        	HomeScreenType = type;
            var pageContent = Instance.Value.GetHomeScreen(date);
            if (pageContent == null)
            {
                return;
            }
            OpenPage(new NavigationPage(pageContent));
        }
        
        public static void ReturnToHomeScreen(HomeViewTabMode mode, DateTime? date)
        {
            // Forces the tabbed type so GetHomeScreen returns a TabbedHomeScreen. The cast below
            // requires its BindingContext to be a HomeViewModel, otherwise it throws
            // InvalidCastException.
            HomeScreenType = HomeScreenTypeTabbed;
            var pageContent = Instance.Value.GetHomeScreen();
            var viewModel = (HomeViewModel)pageContent.BindingContext;
            viewModel.Mode = mode;
            viewModel.Date = date;
            OpenPage(new NavigationPage(pageContent));
        }

        public static bool DataHasChanged
        {
        	get { return Instance.Value._dataChanged; }
        	set { Instance.Value._dataChanged = value; }
        }

        /// <summary>
        /// Only "tabbed" and "schedule" produce a page; any other stored value throws. The optional
        /// date is passed through to the screen, and a null date prints as empty in the debug line.
        /// </summary>
        private Page GetHomeScreen(DateTime? date = null)
        {
            switch (HomeScreenType)
            {
            	case HomeScreenTypeTabbed:
                	Debug.WriteLine($"Create TabbedHomeScreen: {date:dd.MM.yyyy}");
                	return new TabbedHomeScreen(date);
				case HomeScreenTypeSchedule:
					Debug.WriteLine($"Create ScheduleScreen: {date:dd.MM.yyyy}");
					return new ScheduleScreen(date);
            }
            throw new Exception("Unknown HomeScreenType " + HomeScreenType);
        }
        
        public static async Task Alert(string title, string message)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, Labels.Ok);
        }
        
        /// <summary>
        /// Returns true when the OK button (default Labels.Ok) is pressed and false on Cancel.
        /// </summary>
        public static async Task<bool> Confirm(string title, string message, string okLabel = null)
        {
            okLabel = okLabel ?? Labels.Ok;
            return await Application.Current.MainPage.DisplayAlert(title, message, okLabel, Labels.Cancel);
        }
        
        public static async Task<string> Choose(string message, string[] options)
        {
            // Returns the text of the chosen option, or the cancel label when the sheet is
            // cancelled.
            return await Application.Current.MainPage.DisplayActionSheet(message, Labels.Cancel, null, options);
        }
        
        public static async Task<string> Prompt(string title, string message, string initialValue)
        {
            // Input is limited to 128 characters; the result is the entered text.
            return await Application.Current.MainPage.DisplayPromptAsync(title, message, 
                Labels.Ok, Labels.Cancel, maxLength: 128, initialValue: initialValue);
        }

        public static string GetMessage(string token)
        {
            // Uses the current UI culture, and ResourceManager returns null for a token it does
            // not find.
            return Instance.Value._messageManager.GetString(token);
        }
        
        public static bool CanEditAppointments => HasPrivilege("Schedule.EditAppointments");

        public static bool CanEditTasks => HasPrivilege("Schedule.EditAppointments");
        
        public static bool CanEditCustomers => HasPrivilege("Customers.Edit");

        public static bool CanReadCustomerAddresses => HasPrivilege("Customers.ReadAddress");

        public static bool HasPrivilege(string privilege)
        {
            // The All login mode grants every privilege. Otherwise a matching FullName in the
            // user's privileges is needed, and with no user the null-conditional yields null,
            // which is not equal to true.
            return Instance.Value._hasAllPrivileges ||
                   Instance.Value._user?.Privileges.Any(x => x.FullName == privilege) == true;
        }

        #region Singleton

        /// <summary>
        /// Lazy's default thread-safe mode builds the instance once, on the first static member
        /// call.
        /// </summary>
        private static readonly Lazy<ApplicationService> Instance = new Lazy<ApplicationService>(() => new ApplicationService());

        #endregion
    }
}

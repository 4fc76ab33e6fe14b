/*
 * Android entry activity for the SpaManager app. On creation it initializes Xamarin.Essentials and
 * then Xamarin.Forms with this activity and its saved state, and only then loads the shared App.
 * Permission results go to Essentials first and then to the base activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace SpaManagerMobile.Droid {
    /// <summary>
    /// Listing these configuration changes stops Android from recreating the activity on rotation,
    /// resizing or UI mode changes, so the loaded Forms app keeps running.
    /// </summary>
    [Activity(Label = "SpaManager", Theme = "@style/MainTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity {
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            // Essentials is set up before the App is constructed, so code in the App can already
            // use it.
            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new global::Net.Cysavo.SpaManager.Mobile.App.App());
        }

        // Essentials and the media plugin ask for camera/storage permissions through Essentials.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) {
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}

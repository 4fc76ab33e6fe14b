using Net.Cysavo.SpaManager.Mobile.Shared;
using MLib = Net.Cysavo.SpaManager.Mobile.Shared.CommonLibrary;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using Net.Cysavo.SpaManager.Mobile.App.ComponentsHelper;
using System.Security.Principal;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAppointmentScreen : SpaPage
    {
    }
}

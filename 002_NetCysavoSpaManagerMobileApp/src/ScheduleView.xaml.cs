using CarouselView.FormsPlugin.Abstractions;
using Net.Cysavo.SpaManager.Mobile.App.Commons;
using Net.Cysavo.SpaManager.Mobile.App.Services;
using Net.Cysavo.SpaManager.Mobile.App.ViewModel;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Sales;
using System.Resources;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
    using Context = ContextProvider;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleScreen : SpaPage
    {
    }
}

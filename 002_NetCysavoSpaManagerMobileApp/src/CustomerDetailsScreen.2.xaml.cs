using CarouselView.FormsPlugin.Abstractions;
using Net.Cysavo.SpaManager.Mobile.Bll.Module;
using Net.Cysavo.SpaManager.Mobile.Repository;
using Net.Cysavo.SpaManager.Model.Constant;
using Net.Cysavo.SpaManager.Model.Entity;
using Net.Cysavo.SpaManager.Model.Utils;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerDetailsScreen : SpaPage
	{
		public CustomerDetailsScreen()
		{
			InitializeComponent();
		}
	}
}

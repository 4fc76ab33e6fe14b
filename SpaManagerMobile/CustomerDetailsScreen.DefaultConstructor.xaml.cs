/*
 * Parameterless page constructor that builds components without creating a view model.
 */
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	public partial class CustomerDetailsScreen : SpaPage
	{
		public CustomerDetailsScreen()
		{
			InitializeComponent();
		}
	}
}

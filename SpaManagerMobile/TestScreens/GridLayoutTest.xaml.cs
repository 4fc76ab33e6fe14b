/*
 * Code-behind for a Xamarin.Forms page whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App.TestScreens
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GridLayoutTest : ContentPage
	{
		public GridLayoutTest()
		{            
			// Builds the XAML-declared content, which does not exist before this call.
			InitializeComponent();
		}
	}
}

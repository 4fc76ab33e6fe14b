using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	public partial class EditAppointmentScreen : SpaPage
	{
		#region Template Generator

		object CreateEmployeeItemView ()
		{
			var employeeStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};

			var employeeAutoComplete = new SfAutoComplete()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = (Color)Application.Current.Resources ["SpaPurple"],
				ClearButtonColor = (Color)Application.Current.Resources ["SpaPurple"],
				BorderColor = (Color)Application.Current.Resources ["SpaPurple"],
				TextSize = 20,
				ShowClearButton = false,
				NoResultsFoundText = "Mitarbeiterin/Mitarbeiter nicht gefunden",
				NoResultsFoundTextColor = (Color)Application.Current.Resources ["SpaPink"],
				DisplayMemberPath = "Name",
				Watermark = "Mitarbeiterauswahl",
				EnableSelectionIndicator = true,
				Margin = new OnPlatform<Thickness> { Android = new Thickness (0, -10, 0, 0), iOS = new Thickness (0, 0, 0, 0) },
			};
			employeeAutoComplete.SetBinding (SfAutoComplete.DataSourceProperty, new Binding ("BindingContext.Employees", source: EmployeeStack));
			employeeAutoComplete.SetBinding (SfAutoComplete.SelectedItemProperty, new Binding ("Employee"));
			employeeStack.Children.Add(employeeAutoComplete);

			var removeEmployeeIcon = new Label { Margin = new Thickness (5) };
			removeEmployeeIcon.FontFamily = (string)Application.Current.Resources ["FontAwesome"];
			removeEmployeeIcon.Text = "\uF00D";
			removeEmployeeIcon.FontAttributes = FontAttributes.Bold;

			var tapRemoveBinding = new Binding ("BindingContext.RemoveEmployeeCommand", source: EmployeeStack);
			var tapRemoveCommand = new TapGestureRecognizer ();
			tapRemoveCommand.SetBinding (TapGestureRecognizer.CommandProperty, tapRemoveBinding);
			tapRemoveCommand.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			tapRemoveCommand.NumberOfTapsRequired = 1;
			removeEmployeeIcon.GestureRecognizers.Add(tapRemoveCommand);

			employeeStack.Children.Add(removeEmployeeIcon);

			var addEmployeeIcon = new Label { Margin = new Thickness (5) };
			addEmployeeIcon.FontFamily = (string)Application.Current.Resources ["FontAwesome"];
			addEmployeeIcon.Text = "\uF054";
			addEmployeeIcon.FontAttributes = FontAttributes.Bold;

			var tapAddBinding = new Binding ("BindingContext.SearchEmployeeCommand", source: EmployeeStack);
			var tapAddCommand = new TapGestureRecognizer ();
			tapAddCommand.SetBinding (TapGestureRecognizer.CommandProperty, tapAddBinding);
			tapAddCommand.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			tapAddCommand.NumberOfTapsRequired = 1;
			addEmployeeIcon.GestureRecognizers.Add(tapAddCommand);

			employeeStack.Children.Add(addEmployeeIcon);

			return employeeStack;
		}

		#endregion
	}
}

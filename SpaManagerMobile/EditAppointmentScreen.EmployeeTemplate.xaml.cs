/*
 * Builds one row of the employee list on the appointment page: an autocomplete for choosing the
 * employee, followed by two FontAwesome glyph labels whose taps run the remove and search
 * commands. Each row's BindingContext is its own list item. For that reason the employee source
 * and the commands are bound through EmployeeStack to the page's view model. The selected employee
 * and the command parameters refer to the row item.
 */
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;

namespace Net.Cysavo.SpaManager.Mobile.App
{
	public partial class EditAppointmentScreen : SpaPage
	{
		#region Template Generator

		/// <summary>
		/// The DataTemplate calls this once for each item in SelectedEmployees. On Android the
		/// autocomplete's margin moves it 10 units up.
		/// </summary>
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
			// The EmployeeStack field is read whenever a row is built, so it must be assigned
			// before any rows are created.
			employeeAutoComplete.SetBinding (SfAutoComplete.DataSourceProperty, new Binding ("BindingContext.Employees", source: EmployeeStack));
			// This binding is relative to the row item, so each row edits its own item's Employee.
			employeeAutoComplete.SetBinding (SfAutoComplete.SelectedItemProperty, new Binding ("Employee"));
			employeeStack.Children.Add(employeeAutoComplete);

			var removeEmployeeIcon = new Label { Margin = new Thickness (5) };
			removeEmployeeIcon.FontFamily = (string)Application.Current.Resources ["FontAwesome"];
			removeEmployeeIcon.Text = "\uF00D";
			removeEmployeeIcon.FontAttributes = FontAttributes.Bold;

			var removeTap = new TapGestureRecognizer ();
			removeTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.RemoveEmployeeCommand", source: EmployeeStack));
			// The path "." passes the row item itself, so the command can tell which row was
			// tapped.
			removeTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			removeTap.NumberOfTapsRequired = 1;
			removeEmployeeIcon.GestureRecognizers.Add(removeTap);

			employeeStack.Children.Add(removeEmployeeIcon);

			var searchEmployeeIcon = new Label { Margin = new Thickness (5) };
			searchEmployeeIcon.FontFamily = (string)Application.Current.Resources ["FontAwesome"];
			searchEmployeeIcon.Text = "\uF054";
			searchEmployeeIcon.FontAttributes = FontAttributes.Bold;

			var searchTap = new TapGestureRecognizer ();
			searchTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.SearchEmployeeCommand", source: EmployeeStack));
			searchTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			searchTap.NumberOfTapsRequired = 1;
			searchEmployeeIcon.GestureRecognizers.Add(searchTap);

			employeeStack.Children.Add(searchEmployeeIcon);

			return employeeStack;
		}

		#endregion
	}
}

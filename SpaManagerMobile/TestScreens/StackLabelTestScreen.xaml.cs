/*
 * Builds a test page by loading its compiled XAML, then giving it a fixed array of five employees
 * as its binding context. Bindings declared in the markup look up their values in this data.
 */
using Net.Cysavo.SpaManager.Mobile.Shared.Model.Data.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Net.Cysavo.SpaManager.Mobile.App.TestScreens {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StackLabelTestScreen : ContentPage {
        public StackLabelTestScreen() {
            InitializeComponent();
            // The context is set only after the XAML is loaded. The anonymous object exposes the
            // array under the property name Employees, which the markup's binding paths can use.
            BindingContext = new {
                Employees = new Employee[] {
                    new Employee {
                        // All five entries share Id 1, so only Name tells them apart.
                        Id = 1,
                        Name = "Petra"
                    },
                    new Employee {
                        Id = 1,
                        Name = "Angelique"
                    },
                    new Employee {
                        Id = 1,
                        Name = "Dorothee"
                    },
                    new Employee {
                        Id = 1,
                        Name = "Beate"
                    },
                    new Employee {
                        Id = 1,
                        Name = "Olivia"
                    },
                }
            };
        }
    }
}

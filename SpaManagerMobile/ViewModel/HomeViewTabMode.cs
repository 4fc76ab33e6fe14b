/*
 * Three modes: appointments only, tasks only, or both.
 */
namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel
{
    public enum HomeViewTabMode
    {
        ShowAppointments,
        ShowTasks,
        ShowBoth
    }
}

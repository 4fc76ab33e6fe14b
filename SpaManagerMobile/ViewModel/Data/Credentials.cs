/*
 * Plain holder for a username and password pair, with no behaviour.
 */
namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Data
{
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}

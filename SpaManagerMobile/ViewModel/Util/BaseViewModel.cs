/*
 * Gives view models one PropertyChanged event; InvokePropertyChanged raises it, taking the calling
 * member's name when none is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Net.Cysavo.SpaManager.Mobile.App.ViewModel.Util
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

/*
 * Raises property-change notifications for data binding, always queued onto the UI main thread, so
 * view models can call it from any thread.
 */
using System.ComponentModel;

namespace Debate.ViewModels;

public class BaseViewModel : INotifyPropertyChanged
{
    public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        MainThread.BeginInvokeOnMainThread(async() =>
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        });
    }

    public event PropertyChangedEventHandler PropertyChanged;
}

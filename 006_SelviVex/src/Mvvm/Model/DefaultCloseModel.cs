/*
 * Raises WindowClosed when CloseCommand runs. A window wired by RegisterDataContext for an
 * IViewClose model closes on that event.
 */
using Microsoft.Xaml.Behaviors.Core;
using System.Windows.Input;

namespace SelviVex.Mvvm.Model
{
    public class DefaultCloseModel:IViewCloseModel
    {
        public event WindowClosedHandel WindowClosed;

        public ICommand CloseCommand { get; set; }

        public DefaultCloseModel()
        {
            CloseCommand = new ActionCommand(Close);
        }

        public void Close()
        {
            WindowClosed?.Invoke();
        }

    }
}

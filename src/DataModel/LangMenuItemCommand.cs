using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace DrFolder.DataModel
{
    /// <summary>
    /// Switches to the picked language: stores its file name, closes the main window so its settings
    /// are saved, and starts the program again, so every window comes up in that language.
    /// </summary>
    public class LangMenuItemCommand : ICommand
    {
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            LangMenuItem item = (LangMenuItem)parameter;
            App.RegSettings["langFile"] = item.Name;
            Application.Current.MainWindow.Close();
            Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Application.Current.Shutdown();
        }
    }
}

/*
 * Shows the program's name and its assembly version in the current language, putting the version
 * into the VersionInfo text's format placeholder.
 */
using System;
using System.Windows;

namespace DrFolder.Windows
{
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
            textBlockName.Text = App.Lang["AppName"];
            textBlockVersion.Text = string.Format(App.Lang["VersionInfo"], System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Takes a registration key and stores it only when its signature verifies; a refused key keeps the
 * dialog open for another try.
 */
using System;
using System.Windows;

namespace DrFolder.Windows
{
    public partial class EnterKey : Window
    {
        public EnterKey()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed so whitespace around a pasted key does not break the split on '.' or the
            // base64 decoding.
            if (App.Registration.Register(textBoxKey.Text.Trim()))
            {
                MessageBox.Show(App.Lang["KeyAccepted"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
            else
            {
                MessageBox.Show(App.Lang["KeyRefused"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

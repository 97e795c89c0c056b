/*
 * Makes registration keys by signing the typed name and expiry date with an RSA private key read
 * from an XML file the user picks. The key is the base64 payload and the base64 signature joined
 * by a dot, the form Registration.ExpiryDate splits, verifies and parses.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace DrFolder.Windows
{
    /// <summary>
    /// Signs registration keys with a private key file (RSA, XML) that its user picks.
    /// </summary>
    public partial class KeysMaker : Window
    {
        public KeysMaker()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
            datePickerExpiry.SelectedDate = DateTime.Today.AddYears(1);
        }

        private void buttonBrowseKey_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "RSA Key Files (*.xml)|*.xml|All Files (*.*)|*.*";
            if (dlg.ShowDialog() == true)
            {
                textBoxPrivateKeyFile.Text = dlg.FileName;
            }
        }

        private void buttonMake_Click(object sender, RoutedEventArgs e)
        {
            DateTime expiry = datePickerExpiry.SelectedDate ?? DateTime.Today.AddYears(1);
            // Invariant culture keeps the date in plain yyyy-MM-dd for Registration's exact parse;
            // it reads the last '|' field, so a name containing '|' still yields the date.
            byte[] data = Encoding.UTF8.GetBytes(textBoxName.Text.Trim() + "|" + expiry.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    // A missing file, bad XML or a key file without the private part all throw
                    // here and end in the message below.
                    rsa.FromXmlString(File.ReadAllText(textBoxPrivateKeyFile.Text));
                    byte[] signature = rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    // Base64 never contains '.', so the key always splits into exactly two parts.
                    textBoxKey.Text = Convert.ToBase64String(data) + "." + Convert.ToBase64String(signature);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(App.Lang["InvalidPrivateKeyFile"] + "\n" + ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

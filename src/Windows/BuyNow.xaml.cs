/*
 * Shows a trial user how many trial days are used, as text and as a progress bar, and offers
 * ordering, entering a key or carrying on.
 */
using System;
using System.Windows;
using YLLibs;

namespace DrFolder.Windows
{
    public partial class BuyNow : Window
    {
        public BuyNow()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);
            // Clamped because UsedDays can report a huge count for an unreadable stored date; the
            // dialog then shows 30 of 30 and a full bar.
            int usedDays = Math.Min(App.Registration.UsedDays, App.MAX_TRIAL_DAYS);
            labelTrialTime.Content = string.Format(App.Lang["TrialDaysUsed"], usedDays, App.MAX_TRIAL_DAYS);
            Progress.Maximum = App.MAX_TRIAL_DAYS;
            Progress.Value = usedDays;
        }

        private void buttonOrderNow_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlOrderNow);
        }

        private void buttonEnterKey_Click(object sender, RoutedEventArgs e)
        {
            EnterKey k = new EnterKey();
            k.Owner = this;
            k.ShowDialog();
        }

        private void buttonContinue_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Applies an icon file to one or several folders. The folder and icon paths are checked, then
 * handed to an external helper program (App.drFolderCmdFile) as quoted command-line arguments, and
 * Explorer is refreshed afterwards. The constructor builds the language menu and restores the last
 * inputs from App.RegSettings, which Window_Closing writes back under the same keys. It also
 * accepts -folder pairs on the command line, enforces the registration or trial state, and starts
 * two background jobs. A thread compares a server version string with the assembly version and
 * prompts through the dispatcher. A BackgroundWorker reads an RSS feed, and its completion handler
 * may replace the banner text and targeted_url, which textBlock_MouseDown opens and records as
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Diagnostics;

using System.IO;
using YLLibs;

namespace DrFolder
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        // refresh windows icon cache
        [DllImport("Shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Refreshes the shell in two steps: a SHChangeNotify broadcast with fixed event and flag
        /// values, then a late-bound walk over the open shell windows that calls Refresh on each
        /// Explorer one. All COM members are reached through InvokeMember, so their names are
        /// resolved only at run time. Any exception, including a failure to create the COM object,
        /// lands in the empty catch, so callers never see an error and the remaining windows are
        /// skipped.
        /// </summary>
        public static void RefreshWindowsExplorer()
        {
            try
            {
                SHChangeNotify(0x8000000, 0x1000, IntPtr.Zero, IntPtr.Zero);

                // With throwOnError set to true, an unregistered class throws here instead of
                // returning null, and control goes straight to the catch.
                System.Type shellAppType = Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"), true);
                object shell = Activator.CreateInstance(shellAppType);
                object shellWindows = shellAppType.InvokeMember("Windows", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { });
                System.Type t = shellWindows.GetType();
                // Count is read once before the loop, so windows opened or closed while it runs
                // are not taken into account.
                object count = t.InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, shellWindows, null);

                for (int i = 0; i < (int)count; i++)
                {
                    object item = t.InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, shellWindows, new object[] { i });

                    System.Type itemType = item.GetType();

                    // FullName is the path of the window's host program. A null value gives a null
                    // file name from GetFileName, which fails the comparison below and skips that
                    // window.
                    string itemName = (string)itemType.InvokeMember("FullName", System.Reflection.BindingFlags.GetProperty, null, item, null);

                    // Only shell windows of explorer.exe are refreshed; their display name differs by
                    // Windows version and language.
                    if (string.Equals(System.IO.Path.GetFileName(itemName), "explorer.exe", StringComparison.OrdinalIgnoreCase))
                    {
                        itemType.InvokeMember("Refresh", System.Reflection.BindingFlags.InvokeMethod, null, item, null);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// URL opened by a click on the banner text block. It starts as the general online icons
        /// page and is replaced by the newest feed post's link in notifypush_RunWorkerCompleted.
        /// </summary>
        private string targeted_url = App.urlonlinefoldericons;
        /// <summary>
        /// Fetches the feed off the UI thread. RunWorkerAsync throws if the worker is still busy,
        /// so it must not be restarted before its completion handler has run.
        /// </summary>
        private System.ComponentModel.BackgroundWorker notifypush_worker = new System.ComponentModel.BackgroundWorker();

        public MainWindow()
        {
            InitializeComponent();
            App.Lang.ReplaceWindowStrings(this);

             
            ObservableCollection<DataModel.LangMenuItem> menuItems = new ObservableCollection<DataModel.LangMenuItem>();
            DataModel.LangMenuItemCommand cmd = new DataModel.LangMenuItemCommand();
            // Each *.xml file in the lang folder next to the module becomes one entry in the
            // language menu.
            DirectoryInfo langdir = new DirectoryInfo(Global.ModulePath + "\\lang\\");
            foreach (FileInfo fi in langdir.GetFiles("*.xml"))
            {
                // The file named by the langFile setting, or English.xml when none is stored, is
                // the language in use. The match is an exact, case-sensitive comparison of file
                // names.
                bool isDefaultLang = App.RegSettings["langFile", "English.xml"].Equals(fi.Name);
                DataModel.LangMenuItem lng = new DataModel.LangMenuItem();
                lng.FullName = fi.FullName;
                lng.Name = fi.Name;
                lng.DisplayName = System.IO.Path.GetFileNameWithoutExtension(fi.Name);
                // The entry for the language in use is disabled so it cannot be chosen again;
                // every other entry stays clickable.
                lng.Enabled = isDefaultLang == false;
                // All entries share one command instance; each item carries its own FullName for
                // the command to act on.
                lng.Command = cmd;
                // A flag picture is expected beside each language file with the same base name,
                // e.g. lang\German.xml pairs with lang\German.png.
                lng.IconPath = fi.DirectoryName + "\\" + System.IO.Path.GetFileNameWithoutExtension(fi.Name) + ".png";
                menuItems.Add(lng);
            }

            lngCollectContainer.Collection = menuItems;
            HelpTranslateMenuItem.Header = App.Lang["HelpTranslate"];

            // init ui controls
            try
            {
                textBoxFolder.Text = App.RegSettings["LastFolder", ""];
                textBoxFoldersSelected.Text = App.RegSettings["LastMultiFolders", ""];

                textBoxIcoFile.Text = App.RegSettings["LastIco", ""];
                checkBoxApplyToSubDirs.IsChecked = App.RegSettings["ApplyToSubDirs", "no"].Equals("yes");

                // int.Parse throws on a malformed stored index. The catch then skips every later
                // restore step in this block, but construction continues.
                iconPicker.listBoxFolder.SelectedIndex = int.Parse(App.RegSettings["iconPickerSelectedFolderIndex", "0"]);
                iconPicker.listBoxFolder.ScrollIntoView(iconPicker.listBoxFolder.SelectedItem);

                iconPicker.listBoxFiles.SelectedIndex = int.Parse(App.RegSettings["iconPickerSelectedFileIndex", "0"]);
                iconPicker.listBoxFiles.ScrollIntoView(iconPicker.listBoxFiles.SelectedItem);
            }
            catch
            {
            }

            {
                // Command-line arguments are read as name/value pairs starting after the program
                // path. Any name that, once dashes are removed and it is lowercased, contains
                // "folder" adds its value to the list.
                string[] args = System.Environment.GetCommandLineArgs();
                List<string> folders = new List<string>();
                // Example: "-folder C:\A --Folder D:\B" yields two folders. A trailing name with
                // no value is ignored, because the loop needs i + 1 to be a valid index.
                for (int i = 1; i + 1 < args.Length; i += 2)
                {
                    string argname = args[i].Replace("-", "").ToLower();
                    string argvalue = args[i + 1];
                    if (argname.Contains("folder"))
                    {
                        folders.Add(argvalue);
                    }
                }

                // Command-line folders override the restored settings. One folder selects the
                // single-folder tab, more than one fills the multi-folder list, and none leaves
                // the restored values untouched.
                if (folders.Count == 1)
                {
                    this.textBoxFolder.Text = folders[0];
                    this.SingleFolder.IsSelected = true;
                }
                else if (folders.Count > 1)
                {
                    this.textBoxFoldersSelected.Text = "";

                    foreach (string folder in folders)
                    {
                        this.textBoxFoldersSelected.Text += folder + "\n";
                    }
                    this.MultiFolder.IsSelected = true;
                }
            }

            // A registered copy hides the order and key-entry menu items. If its registration has
            // expired, the buy dialog is shown with its trial visuals hidden, and the window
            // closes once the dialog returns.
            if (App.Registration.IsRegistered)
            {
                this.OrderNowSeparator.Visibility =  Visibility.Collapsed;
                MenuItemOrderNow.Visibility = Visibility.Collapsed;
                MenuItemEnterRegKey.Visibility = Visibility.Collapsed;

                if (App.Registration.IsExpired)
                {
                    Windows.BuyNow w = new Windows.BuyNow();
                    w.textBlock.Text = App.Lang["ExpiredInfo"];
                    w.labelTrialTime.Visibility = Visibility.Hidden;
                    w.Progress.Visibility = Visibility.Hidden;
                    w.Rect1.Visibility = Visibility.Hidden;
                    w.ShowDialog();

                    this.Close();
                }
            }
            else
            {
                // An unregistered copy shows the buy dialog after 7 used days, and closes the
                // window when UsedDays exceeds App.MAX_TRIAL_DAYS. Both checks are independent, so
                // past the limit the dialog appears first and then the window closes.
                if (App.Registration.UsedDays > 7)
                {
                    Windows.BuyNow w = new Windows.BuyNow();
                    w.ShowDialog();
                }
                if (App.Registration.UsedDays > App.MAX_TRIAL_DAYS)
                {
                    this.Close();
                }
            }

            //check update
            System.Threading.Thread versionCheckThread = new System.Threading.Thread(delegate()
            {
                try
                {
                    string serverVersion;
                    using (var wc = new System.Net.WebClient())
                    {
                        serverVersion = wc.DownloadString(App.urlVersionCheck);
                    }

                    string localVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    // Both strings are trimmed of CR, LF and spaces, then compared for exact
                    // equality. Any difference, not only a newer server version, triggers the
                    // prompt.
                    if (serverVersion.Trim(new char[] { '\r', '\n', ' ' }) != localVersion.Trim(new char[] { '\r', '\n', ' ' }))
                    {
                        // MessageBox and the window's dispatcher objects belong to the UI thread,
                        // so the prompt is marshalled there. Invoke blocks this worker thread
                        // until the user answers.
                        Dispatcher.Invoke(new Action(delegate()
                        {
                            if( MessageBox.Show(string.Format(App.Lang["VersionUpdateMessage"], localVersion, serverVersion),
                                        App.Lang["AppName"], MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.OK)
                            {
                                Global.ShellOpen (App.urlDownload);
                            }
                        }));
                    }
                }
                catch
                {
                }
            }
            );
            // As a background thread, it does not keep the process alive if the window closes
            // while the download is still pending.
            versionCheckThread.IsBackground = true;
            versionCheckThread.Start();

            // begin update foler icons ...
            notifypush_worker.WorkerSupportsCancellation = false;
            notifypush_worker.WorkerReportsProgress = false;
            // Both handlers are attached before start_update_lastfoldericonurl can call
            // RunWorkerAsync, so the completion is never missed.
            notifypush_worker.DoWork += new System.ComponentModel.DoWorkEventHandler(notifypush_DoWork);
            notifypush_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(notifypush_RunWorkerCompleted);

            start_update_lastfoldericonurl();
        }

        /// <summary>
        /// Starts the feed check and stores the current time under last_checkfoldericons_time. A
        /// missing or unparsable stored time falls back to 1 January 2000, so the check then runs.
        /// </summary>
        private void start_update_lastfoldericonurl()
        {
            string last_checkfoldericons_time = App.RegSettings["last_checkfoldericons_time", ""];
            DateTime dt = DateTime.Now;

            try
            {
                dt = DateTime.Parse(last_checkfoldericons_time);
            }
            catch { dt = new DateTime(2000, 1, 1); }

            TimeSpan ts = DateTime.Now - dt;
            // This passes for any stored time in the past. For example, a value stored one minute
            // ago gives about 0.017 hours, which is greater than 0, so the worker starts.
            if (ts.TotalHours > 0)
            {
                // The window goes in through a one-item Tuple because DoWork is static. The tuple
                // is handed back in the result so the completion handler can reach the window's
                // controls.
                notifypush_worker.RunWorkerAsync(new System.Tuple<MainWindow>(this));

                // store time
                App.RegSettings["last_checkfoldericons_time"] = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
            }
        }

        /// <summary>
        /// Saves the inputs under the same keys the constructor reads. ApplyToSubDirs is stored as
        /// "yes" or "no" to match the constructor's test against "yes". Any exception is swallowed
        /// so closing is never cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                App.RegSettings["LastFolder"] = textBoxFolder.Text;
                App.RegSettings["LastMultiFolders"] = textBoxFoldersSelected.Text;
                App.RegSettings["LastIco"] = textBoxIcoFile.Text;
                App.RegSettings["ApplyToSubDirs"] = checkBoxApplyToSubDirs.IsChecked == true ? "yes" : "no";
                App.RegSettings["iconPickerSelectedFolderIndex"] = this.iconPicker.listBoxFolder.SelectedIndex.ToString();
                App.RegSettings["iconPickerSelectedFileIndex"] = this.iconPicker.listBoxFiles.SelectedIndex.ToString();
            }
            catch
            {
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
        }

        private void buttonBrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fdlg = new System.Windows.Forms.FolderBrowserDialog();   
            fdlg.Description = App.Lang["SelectDesiredFolder"];
            // The last chosen folder is remembered under its own key; the first time, the dialog
            // opens at the module folder.
            fdlg.SelectedPath = App.RegSettings["BrowseFolder_SelectPath", Global.ModulePath];

            if (fdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                textBoxFolder.Text = fdlg.SelectedPath;
                App.RegSettings["BrowseFolder_SelectPath"] = fdlg.SelectedPath;
            }
        }

        private void buttonBrowseIco_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = ".ico";
                dlg.Filter = "Icon Files (*.ico)|*.ico";
                // An empty stored path leaves the choice of the starting folder to the dialog. The
                // chosen file's directory is saved for next time.
                dlg.InitialDirectory = App.RegSettings["BrowseIcoFile_InitPath", ""];
                if (dlg.ShowDialog() == true)
                {
                    textBoxIcoFile.Text = dlg.FileName;
                    App.RegSettings["BrowseIcoFile_InitPath"] = System.IO.Path.GetDirectoryName(dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Wraps a value in double quotes so the helper receives it as a single argument. Embedded
        /// quotes and trailing backslashes are escaped by the usual Windows rules, where
        /// backslashes only matter just before a quote.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Each quote gets a backslash, and any backslashes directly before it are doubled. For
            // example, a\"b becomes a\\\"b, and say "hi" becomes say \"hi\".
            string escaped = System.Text.RegularExpressions.Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            // Trailing backslashes are doubled so the closing quote added next is not read as
            // escaped. For example, C:\Dir\ is returned as "C:\Dir\\".
            escaped = System.Text.RegularExpressions.Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Builds one helper call covering all selected folders, the icon file and the sub-folder
        /// choice. It returns false after showing a message on empty or missing input, or when the
        /// launch throws. It returns true once the helper has exited and Explorer has been
        /// refreshed; only exit code 2 is examined, and any other code counts as done.
        /// </summary>
        private bool ApplyIco()
        {
            bool result;
            List<string> folders = new List<string>();
            
            if( this.SingleFolder.IsSelected)
            {
                folders.Add(textBoxFolder.Text.Trim());
            }
            else if (this.MultiFolder.IsSelected)
            {
                // The list is split on both CR and LF, and blank pieces are dropped. Text joined
                // with "\n" by buttonAdd_Click and CRLF text typed by the user both give one
                // folder per line.
                foreach(string f in textBoxFoldersSelected.Text.Split (new char[]{'\r','\n'}))
                {
                    string ff = f.Trim();
                    if(ff.Length >0)
                        folders.Add (ff);
                }
            }

            string icofile = textBoxIcoFile.Text;

            if (folders.Count == 0)
            {
                MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Every folder must exist before anything runs; the first missing one aborts the whole
            // batch.
            foreach (string f in folders)
            {
                if (!System.IO.Directory.Exists(f))
                {
                    MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }

            if (!System.IO.File.Exists(icofile))
            {
                MessageBox.Show(App.Lang["EnterValidFile"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                System.Text.StringBuilder sb = new StringBuilder();
                foreach (string f in folders)
                {
                    // For example, two folders, an icon and a checked box give: -folder "C:\A"
                    // -folder "D:\B" -ico "C:\i.ico" -subdir yes
                    sb.AppendFormat("-folder {0} ", QuoteArgument(f));
                }
                sb.AppendFormat("-ico {0} ", QuoteArgument(icofile));
                sb.AppendFormat("-subdir {0} ", checkBoxApplyToSubDirs.IsChecked == true ? "yes" : "no");

                ProcessStartInfo startInfo = new ProcessStartInfo();
                // Shell execute is required for the "runas" verb set on retry to take effect.
                startInfo.UseShellExecute = true;
                startInfo.FileName = App.drFolderCmdFile;
                startInfo.WorkingDirectory = YLLibs.Global.ModulePath;
                startInfo.Arguments = sb.ToString();

                using (Process p = System.Diagnostics.Process.Start(startInfo))
                {
                    p.WaitForExit();
                    // Exit code 2 is treated as the signal to run the same arguments again with
                    // the "runas" verb. If the user declines the elevation prompt, Process.Start
                    // throws and the error is shown by the catch below.
                    if (p.ExitCode == 2)
                    {
                        startInfo.Verb = "runas";
                        using (Process p1 = System.Diagnostics.Process.Start(startInfo))
                            p1.WaitForExit();
                    }
                }

                // Runs only after the helper or its elevated retry has exited, so Explorer reloads
                // the changed folders.
                RefreshWindowsExplorer();
                result = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
            }
            return result;
        }

        private void buttonApply_Click(object sender, RoutedEventArgs e)
        {
            ApplyIco();
        }

        /// <summary>
        /// Does the same folder gathering, validation and helper launch as ApplyIco, including the
        /// retry on exit code 2. The only difference is that no -ico argument is passed and no
        /// result is returned.
        /// </summary>
        private void buttonResetDefault_Click(object sender, RoutedEventArgs e)
        {
            List<string> folders = new List<string>();

            if (this.SingleFolder.IsSelected)
            {
                folders.Add(textBoxFolder.Text.Trim());
            }
            else if (this.MultiFolder.IsSelected)
            {
                foreach (string f in textBoxFoldersSelected.Text.Split(new char[] { '\r', '\n' }))
                {
                    string ff = f.Trim();
                    if (ff.Length > 0)
                        folders.Add(ff);
                }
            }

            if (folders.Count == 0)
            {
                MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            foreach (string f in folders)
            {
                if (!System.IO.Directory.Exists(f))
                {
                    MessageBox.Show(App.Lang["EnterValidFolder"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            try
            {
                System.Text.StringBuilder sb = new StringBuilder();
                foreach (string f in folders)
                {
                    sb.AppendFormat("-folder {0} ", QuoteArgument(f));
                }
                sb.AppendFormat("-subdir {0} ", checkBoxApplyToSubDirs.IsChecked == true ? "yes" : "no");

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = App.drFolderCmdFile;
                startInfo.WorkingDirectory = YLLibs.Global.ModulePath;
                startInfo.Arguments = sb.ToString();

                using (Process p = System.Diagnostics.Process.Start(startInfo))
                {
                    p.WaitForExit();
                    if (p.ExitCode == 2)
                    {
                        startInfo.Verb = "runas";
                        using (Process p1 = System.Diagnostics.Process.Start(startInfo))
                            p1.WaitForExit();
                    }
                }
                RefreshWindowsExplorer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fdlg = new System.Windows.Forms.FolderBrowserDialog();
            fdlg.Description = App.Lang["SelectDesiredFolder"];
            // Uses a key separate from the single-folder browse dialog, so each dialog reopens
            // where it was last used.
            fdlg.SelectedPath = App.RegSettings["BrowseFolder_SelectPath2", Global.ModulePath];

            if (fdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Each pick is appended with "\n", so ApplyIco's line split reads back one folder
                // per line. Nothing stops the same folder from being added twice.
                textBoxFoldersSelected.Text += fdlg.SelectedPath + "\n";
                App.RegSettings["BrowseFolder_SelectPath2"] = fdlg.SelectedPath;
            }
        }

        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            textBoxFoldersSelected.Text = "";
        }

        private void IconPicker_icoSelected(object sender, EventArgs e)
        {
            // The "as" cast yields null for any other argument type, and reading fullName would
            // then throw. The picker is expected to raise this event with IcoSelectedEventArgs.
            DataModel.IcoSelectedEventArgs r = e as DataModel.IcoSelectedEventArgs;
            textBoxIcoFile.Text = r.fullName;
        }

        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            Windows.About win = new DrFolder.Windows.About();
            win.Owner = this;
            win.ShowDialog();
        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left Ctrl and left Alt keys are tested, so holding the right-hand keys
            // during a double-click does nothing.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                Windows.KeysMaker km = new Windows.KeysMaker();
                km.Owner = this;
                km.ShowDialog();
            }
        }

        private void MenuItemHelpTranslate_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlHelpTranslate);
        }

        private void MenuItemRefreshIcoCache_Click(object sender, RoutedEventArgs e)
        {
            RefreshWindowsExplorer();
        }

        private void MenuItemManual_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.pdfFileManual);
        }

        private void MenuItemSupport_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlSupport);
        }

        private void MenuItemOrderNow_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlOrderNow);
        }

        private void MenuItemEnterRegKey_Click(object sender, RoutedEventArgs e)
        {
            Windows.EnterKey k = new Windows.EnterKey();
            k.Owner = this;
            k.ShowDialog();
        }

        private void buttonApplyExit_Click(object sender, RoutedEventArgs e)
        {
            // Closes only when ApplyIco reports true, so the window stays open for correction
            // after a validation message or launch error.
            if (ApplyIco())
            {
                this.Close();
            }
        }

        private void MenuItemIconArchive_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen("http://www.iconarchive.com/");
        }

        private void MenuItemIconFinder_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen("https://www.iconfinder.com");
        }

        private void MenuItemHowToAddOwnIcons_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(App.Lang["ReadHowToAddOwnIconSection"],
                App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);
            Global.ShellOpen(App.pdfFileManual);
        }

        /// <summary>
        /// Passes the icon with -set_sysdefault_folder to the helper. Only the icon file is
        /// validated, because no folder is involved.
        /// </summary>
        private void MenuItemSetSysDefaultFolderIcon_Click(object sender, RoutedEventArgs e)
        {
            string icofile = textBoxIcoFile.Text;
            if (!System.IO.File.Exists(icofile))
            {
                MessageBox.Show(App.Lang["EnterValidFile"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                System.Text.StringBuilder sb = new StringBuilder();

                sb.AppendFormat("-ico {0} ", QuoteArgument(icofile));
                sb.AppendFormat("-set_sysdefault_folder {0} ", "yes");

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = App.drFolderCmdFile;
                startInfo.WorkingDirectory = YLLibs.Global.ModulePath;
                startInfo.Arguments = sb.ToString();
                // This call is elevated from the start rather than after an exit code 2. Declining
                // the prompt throws and is reported by the catch.
                startInfo.Verb = "runas";

                using (Process p1 = System.Diagnostics.Process.Start(startInfo))
                    p1.WaitForExit();
                // The tip appears after the helper exits, whatever its exit code.
                MessageBox.Show(App.Lang["ReloginTip"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MenuItemResetSysDefaultFolderIcon_Click(object sender, RoutedEventArgs e)
        {
            // Only the reset flag is passed; unlike the other helper calls, no input is read or
            // validated.
            System.Text.StringBuilder sb = new StringBuilder();

            sb.AppendFormat("-reset_sysdefault_folder {0} ", "yes");

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = true;
                startInfo.FileName = App.drFolderCmdFile;
                startInfo.WorkingDirectory = YLLibs.Global.ModulePath;
                startInfo.Arguments = sb.ToString();
                startInfo.Verb = "runas";

                using (Process p1 = System.Diagnostics.Process.Start(startInfo))
                    p1.WaitForExit();
                MessageBox.Show(App.Lang["ReloginTip"], App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.Lang["AppName"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MenuItemPNGtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            // All four converter menu items open the same dialog and differ only in the
            // ConvertorMODE passed in.
            Windows.PNGtoICO dlg = new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.PNG_To_ICO);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void MenuItemJPGtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            Windows.PNGtoICO dlg = new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.JPG_To_ICO);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void MenuItemBMPtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            Windows.PNGtoICO dlg = new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.BMP_To_ICO);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void MenuItemGIFtoICOconvertor_Click(object sender, RoutedEventArgs e)
        {
            Windows.PNGtoICO dlg = new DrFolder.Windows.PNGtoICO(DrFolder.Windows.PNGtoICO.ConvertorMODE.GIF_To_ICO);
            dlg.Owner = this;
            dlg.ShowDialog();
        }
        
        private void textBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Global.ShellOpen(targeted_url);
            // Recording the opened URL stops the same feed post from being announced again. The
            // completion handler compares the newest link against this value.
            App.RegSettings["last_clickedurl"] = targeted_url;
        }
        
        /// <summary>
        /// Runs on the worker thread and touches no controls. It loads the RSS document and takes
        /// the title and link of the first /rss/channel/item. Any failure is written to the
        /// console, leaving empty strings that the completion handler treats as nothing to show.
        /// </summary>
        private  static void notifypush_DoWork(object s1, System.ComponentModel.DoWorkEventArgs e1)
        {
            MainWindow w = (e1.Argument as System.Tuple<MainWindow>).Item1;

            string latestTitle = "";
            string latestUrl = "";
            try
            {
                System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                // DTD declarations in the feed are skipped rather than rejected, so feeds carrying
                // a DOCTYPE still load.
                settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(App.url_folericons_lastposts, settings))
                {
                    xd.Load(reader);
                }
                System.Xml.XmlNodeList nodeList = xd.DocumentElement.SelectNodes("/rss/channel/item");
                if (nodeList.Count > 0)
                {
                    System.Xml.XmlNode node = nodeList[0];
                    // A missing title element throws before the link is read, leaving both strings
                    // empty. A missing link leaves only the title set, which also fails the
                    // non-empty check on completion.
                    latestTitle = node["title"].InnerText;
                    latestUrl = node["link"].InnerText;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("read xml error:" + e.Message);
            }

            // pass ui thread
            e1.Result = new Tuple<MainWindow, string, string>(w, latestTitle, latestUrl);
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that called RunWorkerAsync, here the UI
        /// thread, so the window's text block can be updated directly.
        /// </summary>
        private static void notifypush_RunWorkerCompleted(object s1, System.ComponentModel.RunWorkerCompletedEventArgs e1)
        {
            // recover from ui thread
            Tuple<MainWindow, string, string> r = e1.Result as Tuple<MainWindow, string, string>;

            MainWindow w = r.Item1;
            string latestTitle = r.Item2;
            string latestUrl = r.Item3;

            string last_clickedurl = App.RegSettings["last_clickedurl", ""];

            // The banner changes only when both title and link are non-empty and the link differs,
            // ignoring case, from the last clicked URL. For example, a link equal to the stored
            // last_clickedurl in a different letter case is not announced again.
            if (latestTitle.Length > 0 && latestUrl.Length > 0 &&
                string.Compare(last_clickedurl, latestUrl, true) != 0)
            {
                // show notify information, then the user can be informed of the new iconpack updates
                w.textBlock.Text = App.Lang["featuredicons"] + latestTitle;
                // Later clicks on the banner now open this post instead of the general icons page.
                w.targeted_url = latestUrl;
            }
        }

        private void MenuItemiconslib_Click(object sender, RoutedEventArgs e)
        {
            Global.ShellOpen(App.urlonlinefoldericons);
        }
    }
}

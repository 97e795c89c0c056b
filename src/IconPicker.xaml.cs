using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using YLLibs;

namespace DrFolder
{
    /// <summary>
    /// Lists the icon sets (folders under icons\ beside the program) and the .ico files of the chosen set.
    /// </summary>
    public partial class IconPicker : UserControl
    {
        /// <summary>
        /// Raised with DataModel.IcoSelectedEventArgs when the user clicks an icon.
        /// </summary>
        public event EventHandler icoSelected;

        public IconPicker()
        {
            InitializeComponent();
            listBoxFolder.ItemsSource = new DirectoryInfo(Global.ModulePath + "\\icons").GetDirectories();
        }

        private void listBoxFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DirectoryInfo set = listBoxFolder.SelectedItem as DirectoryInfo;
            listBoxFiles.ItemsSource = set == null ? null : set.GetFiles("*.ico");
        }

        private void listBoxFilesItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FileInfo ico = (FileInfo)((ListBoxItem)sender).DataContext;
            if (icoSelected != null)
                icoSelected(this, new DataModel.IcoSelectedEventArgs(ico.FullName));
        }
    }
}

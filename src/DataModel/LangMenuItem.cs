using System;
using System.Windows.Input;

namespace DrFolder.DataModel
{
    /// <summary>
    /// One language file in the Language menu, read by the menu's bindings.
    /// </summary>
    public class LangMenuItem
    {
        public string FullName { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool Enabled { get; set; }
        public ICommand Command { get; set; }
        public string IconPath { get; set; }
    }
}

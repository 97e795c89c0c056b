/*
 * Carries the full path of the icon file the user clicked to event handlers.
 */
using System;

namespace DrFolder.DataModel
{
    public class IcoSelectedEventArgs : EventArgs
    {
        public string fullName;

        public IcoSelectedEventArgs(string fullName)
        {
            this.fullName = fullName;
        }
    }
}

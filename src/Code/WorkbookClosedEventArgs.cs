/*
 * Event data with a Name string set once by an internal constructor.
 */
using System;

namespace ExcelAddIn1.Code
{
    public sealed class WorkbookClosedEventArgs : EventArgs
    {
        internal WorkbookClosedEventArgs(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}

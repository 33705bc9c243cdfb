using System;

namespace ExcelAddIn1
{
    /// <summary>
    /// Events shared by the add-in's windows.
    /// </summary>
    public static class ExDEGAEventManager
    {
        /// <summary>
        /// Raised when the report's gene groups have changed.
        /// </summary>
        public static event Action UpdateGeneGroupEvent;
    }
}

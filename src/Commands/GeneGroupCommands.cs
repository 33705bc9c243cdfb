/*
 * Exposes a static routed command named CheckAndUnCheck with CheckBox as owner type, and a
 * can-execute handler that allows it for any sender.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ExcelAddIn1.Commands
{
    public static class GeneGroupCommands
    {
        // Create the CheckAndUnCheck command
        public static RoutedCommand CheckAndUnCheck = new RoutedCommand("CheckAndUnCheck", typeof(CheckBox));
        static GeneGroupCommands()
        {
        }

        private static void OnCanExecuteCheckAndUnCheck(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
    }
}

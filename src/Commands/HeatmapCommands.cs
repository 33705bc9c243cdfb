/*
 * Binds a routed CheckAndUnCheck command at class level to every CheckBox, with an execute handler
 * that does nothing and CanExecute always true.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ExcelAddIn1.Commands
{
    public static class HeatmapCommands
    {
        public static RoutedCommand CheckAndUnCheck = new RoutedCommand("CheckAndUnCheck", typeof(CheckBox));
        /// <summary>
        /// The explicit static constructor runs on first access to a HeatmapCommands member, so the
        /// class binding exists only from then on.
        /// </summary>
        static HeatmapCommands()
        {
            CommandManager.RegisterClassCommandBinding(typeof(CheckBox), new CommandBinding(CheckAndUnCheck, OnCheckUnCheckCommand,
                OnCanExecuteCheckAndUnCheck));
        }

     

        private static void OnCheckUnCheckCommand(object sender, ExecutedRoutedEventArgs args)
        {
        }

        private static void OnCanExecuteCheckAndUnCheck(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }
    }
}

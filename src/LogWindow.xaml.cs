/*
 * Shows a caller-supplied list of log records in a grid view, filtered through its default
 * collection view by type checkboxes, a date range and text matches on network and description.
 * The list is shared with the caller, so updateList must be called after the caller or the clear
 * button changes it. onFilter re-runs the filter whenever a filter setting changes. Copying
 * selected rows builds a tab-separated table by reading each column's binding path through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using FleetCommon;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : Window
    {
        public LogWindow(List<LogRecord> logRecords)
        {
            // Uses the thread's culture for the window language, so bound dates and numbers are
            // formatted in that culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            InitializeComponent();
            EventView.ItemsSource = logRecords;
            updateList();
            // The filter belongs to the default view of this particular source, so assigning a new
            // ItemsSource later would drop it.
            CollectionViewSource.GetDefaultView(EventView.ItemsSource).Filter = applyFilter;
            EventView.CommandBindings.Add(new CommandBinding(
                                    ApplicationCommands.Copy,
                                    ExecuteCopy,
                                    CanExecuteCopy));
        }

        public void updateList()
        {
            EventView.Items.Refresh();
            CollectionViewSource.GetDefaultView(EventView.ItemsSource).Refresh();
        }


        /// <summary>
        /// Rejects on the first failed condition. A checkbox hides its type only when IsChecked is
        /// false, so an indeterminate box does not hide it. A record whose logtype matches none of
        /// the six types passes every type check.
        /// </summary>
        private bool applyFilter(object item)
        {
            if (typeGeneral.IsChecked == false && (item as LogRecord).logtype == FleetCommon.Properties.Resources.LOG_GENERAL)
            {
                return false;
            }

            if (typeText.IsChecked == false && (item as LogRecord).logtype == FleetCommon.Properties.Resources.LOG_TEXT)
            {
                return false;
            }

            if (typeGPS.IsChecked == false && (item as LogRecord).logtype == FleetCommon.Properties.Resources.LOG_GPS)
            {
                return false;
            }

            if (typeVideo.IsChecked == false && (item as LogRecord).logtype == FleetCommon.Properties.Resources.LOG_VIDEO)
            {
                return false;
            }

            if (typeVoice.IsChecked == false && (item as LogRecord).logtype == FleetCommon.Properties.Resources.LOG_VOICE)
            {
                return false;
            }

            if (typeVoicePTT.IsChecked == false && (item as LogRecord).logtype == FleetCommon.Properties.Resources.LOG_VOICE_PTT)
            {
                return false;
            }

            // The timestamp is compared with midnight of the chosen day, so records from that
            // whole day are kept.
            if (fromDt.SelectedDate.HasValue && (item as LogRecord).dt < fromDt.SelectedDate)
            {
                return false;
            }

            // Only the date part is compared, so with a to date of the 5th, a record at 23:59 on
            // the 5th is still shown.
            if (toDt.SelectedDate.HasValue && (item as LogRecord).dt.Date > toDt.SelectedDate)
            {
                return false;
            }

            // A blank or whitespace-only box trims to an empty string, and IndexOf returns 0 for
            // it, so it matches every record.
            if ((item as LogRecord).network.IndexOf(filterNetwork.Text.Trim(), StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }

            if ((item as LogRecord).description.IndexOf(filterDescr.Text.Trim(), StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }

            return true;
        }

        private void onFilter(object sender, RoutedEventArgs e)
        {
            // Skips refreshing when called before EventView has been set.
            if (EventView != null)
            {
                CollectionViewSource.GetDefaultView(EventView.ItemsSource).Refresh();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            updateList();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // check for ctrl+alt+F12 hotkey
            if (e.Key == Key.F12 && (e.KeyboardDevice.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == (ModifierKeys.Alt | ModifierKeys.Control))
            {
                // Gives the level column a width of 80 and turns on Log.SystemLog.
                LevelColumn.Width = 80;
                Log.SystemLog = true;
            }
        }

        private void ClearLog_Click(object sender, RoutedEventArgs e)
        {
            // The cast holds only while ItemsSource is still the List given to the constructor.
            // Clearing it also empties the caller's list.
            List<LogRecord> log = (List<LogRecord>)EventView.ItemsSource;
            log.Clear();
            updateList();
        }

        private void ExecuteCopy(object target, ExecutedRoutedEventArgs e)
        {
            // Builds a header row and then one line per selected item. Every cell is followed by a
            // tab, so each line ends with a trailing tab.
            string strToCopy = string.Empty;

            foreach (GridViewColumn gvc in EventGridView.Columns)
            {
                strToCopy += (gvc.Header + "\t");
            }

            strToCopy += System.Environment.NewLine;

            foreach (var objectInstance in EventView.SelectedItems)
            {
                Binding gvcBinding;
                foreach (GridViewColumn gvc in EventGridView.Columns)
                {
                    gvcBinding = gvc.DisplayMemberBinding as Binding;
                    // Requires each column's DisplayMemberBinding to be a Binding. Values are read
                    // raw by path, so no display formatting is applied.
                    strToCopy += (GetTargetValue(objectInstance, gvcBinding.Path.Path) + "\t");
                }
                strToCopy += System.Environment.NewLine;
            }

            // Passing true keeps the text on the clipboard after the application exits.
            Clipboard.SetDataObject(strToCopy, true);
        }

        private void CanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (e != null && EventView != null && EventView.SelectedItems.Count > 0)
            {
                e.CanExecute = true;
            }
        }

        private object GetTargetValue(object target, string propertyName)
        {
            // Follows a dotted path such as "a.b" one property at a time. It stops early and
            // returns null when a step yields null.
            foreach (string propertyPart in propertyName.Split('.'))
            {
                Type t = target.GetType();
                target = t.InvokeMember(propertyPart,
                  System.Reflection.BindingFlags.GetProperty,
                  null, target, null);
                if (target == null) break;
            }
            return target;
        }
    }
}

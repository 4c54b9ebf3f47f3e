/*
 * Lets the user edit one network's name, ports, users, groups, devices and statuses in a WPF
 * window. The scalar properties read and write straight through to the wrapped FleetGuiNetwork,
 * and the four collection properties expose the network's own lists for the XAML lists to bind to.
 * Add, edit and delete buttons open modal dialogs and change those collections. Membership
 * checkboxes and selection handlers keep each group's user and device IDs and the IsGroupMember
 * display flags in step. Double-clicking a row swaps a label for a textbox to edit it in place.
 * Save passes the network to the static NetworkSettingsSave callback and closes; Cancel only
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FleetCommon;

namespace FleetServerManager {
	/// <summary>
	/// Interaction logic for NetworkSettingsWindow.xaml
	/// </summary>
	public partial class NetworkSettingsWindow : Window {
		/// <summary>
		/// Static callback shared by every instance; Save invokes it with this window's network,
		/// and nothing is invoked when it is unset.
		/// </summary>
		public static NetworkSettingsSave NetworkSettingsSave;
		/// <summary>
		/// Registry of open windows: the constructor adds each one after its components load, and
		/// OnClosed removes it.
		/// </summary>
		public static List<NetworkSettingsWindow> Windows = new List<NetworkSettingsWindow>();
		readonly FleetGuiNetwork fleetGuiNetwork;
		/// <summary>
		/// Holds the item just created by the matching Add handler so that the deferred
		/// SelectLastAdded callback can find it after the dispatcher runs it.
		/// </summary>
		FleetGuiGroup addedGroup;
		FleetGuiUser addedUser;
		FleetGuiStatus addedStatus;
		public FleetGuiUsers Users { get; set; }
		public FleetGuiGroups Groups { get; set; }
		public FleetGuiDevices Devices { get; set; }
		public FleetGuiStatuses Statuses { get; set; }

		/// <summary>
		/// Each of these four properties has no backing field of its own, so a binding that writes
		/// here changes the network object right away, before Save is pressed.
		/// </summary>
		public string NetworkName {
			get {
				return fleetGuiNetwork.Name;
			}
			set {
				fleetGuiNetwork.Name = value;
			}
		}
		public int CommandPort {
			get {
				return fleetGuiNetwork.CommandPort;
			}
			set {
				fleetGuiNetwork.CommandPort = value;
			}
		}
		public int AudioPort {
			get {
				return fleetGuiNetwork.AudioPort;
			}
			set {
				fleetGuiNetwork.AudioPort = value;
			}
		}
		public int VideoPort {
			get {
				return fleetGuiNetwork.VideoPort;
			}
			set {
				fleetGuiNetwork.VideoPort = value;
			}
		}

		/// <summary>
		/// The collections are assigned before InitializeComponent so the XAML bindings find them
		/// when the lists load. Any exception is only logged with its message, and the window is
		/// still returned to the caller.
		/// </summary>
		public NetworkSettingsWindow(FleetGuiNetwork fleetGuiNetwork) {
			try {
				this.fleetGuiNetwork = fleetGuiNetwork;
				Users = fleetGuiNetwork.Users;
				Groups = fleetGuiNetwork.Groups;
				Devices = fleetGuiNetwork.Devices;
				Statuses = fleetGuiNetwork.Statuses;
				InitializeComponent();
				Windows.Add(this);
				// Sets the initial order of every list: devices by manufacturer, everything else
				// by name.
				UserList.Sort("Name", ListSortDirection.Ascending);
				UserList2.Sort("Name", ListSortDirection.Ascending);
				GroupList.Sort("Name", ListSortDirection.Ascending);
				GroupList2.Sort("Name", ListSortDirection.Ascending);
				GroupList3.Sort("Name", ListSortDirection.Ascending);
				DeviceList.Sort("Manufacturer", ListSortDirection.Ascending);
				DeviceList2.Sort("Manufacturer", ListSortDirection.Ascending);
				StatusList.Sort("Name", ListSortDirection.Ascending);
			} catch (Exception ex) {
				Log.Write(LogLevel.Error, LogType.System, this, "NetworkSettings", ex.Message);
			}
		}
		protected override void OnClosed(EventArgs e) {
			Windows.Remove(this);
			base.OnClosed(e);
		}

		/// <summary>
		/// Creates a Custom group with a fresh Guid only when the dialog returns true; cancelling
		/// changes nothing.
		/// </summary>
		private void AddUserGroup_OnClick(object sender, RoutedEventArgs e) {
			GroupWindow groupWindow = new GroupWindow {Owner = this};
			groupWindow.ShowDialog();
			if (groupWindow.DialogResult == true) {
				addedGroup = new FleetGuiGroup(Guid.NewGuid(), FleetCommon.FleetGroupType.Custom, groupWindow.GroupName);
				Groups.Add(addedGroup);
				// Clears the selection on the row container of the previously selected group, if
				// that row has been generated, so that only the new group ends up selected.
				FleetGuiGroup fleetGuiGroup1 = GroupList.SelectedItem as FleetGuiGroup;
				if (fleetGuiGroup1 != null) {
					ListViewItem listViewItem = (ListViewItem) GroupList.ItemContainerGenerator.ContainerFromItem(fleetGuiGroup1);
					if (listViewItem != null) {
						listViewItem.IsSelected = false;
					}
				}
				// Deferred at Background priority because the ListView has not yet generated a row
				// container for the new item; a direct ContainerFromItem call here would return
				// null.
				GroupList.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(SelectLastAddedGroup));
			}
		}
		/// <summary>
		/// The group is renamed only on a true dialog result; a cancelled dialog leaves the name as
		/// it was.
		/// </summary>
		private void EditUserGroup_OnClick(object sender, RoutedEventArgs e) {
			FleetGuiGroup fleetGuiGroup = (FleetGuiGroup)GroupList.SelectedItem;
			if (fleetGuiGroup != null) {
				GroupWindow groupWindow = new GroupWindow {Owner = this, GroupName = fleetGuiGroup.Name, Title = Properties.Resources.GROUP_EDIT};
				groupWindow.ShowDialog();
				if (groupWindow.DialogResult == true) {
					fleetGuiGroup.Name = groupWindow.GroupName;
				}
			}
		}
		private void DeleteUserGroup_OnClick(object sender, RoutedEventArgs e) {
			FleetGuiGroup fleetGuiGroup = (FleetGuiGroup)GroupList.SelectedItem;
			if (fleetGuiGroup != null) {
				// The neighbour is picked before removal because indices shift afterwards. Items
				// follows the sorted view, so the pick is the visible neighbour. With 3 items:
				// deleting index 0 selects index 1, and deleting index 2 selects index 1. A single
				// item leaves nothing selected.
				FleetGuiGroup nextFleetGuiGroup = null;
				int index = GroupList.Items.IndexOf(fleetGuiGroup);
				if (GroupList.Items.Count > index + 1) {
					nextFleetGuiGroup = (FleetGuiGroup)GroupList.Items[index + 1];
				} else if (GroupList.Items.Count > 1) {
					nextFleetGuiGroup = (FleetGuiGroup)GroupList.Items[index - 1];
				}
				// Only the group itself is removed; the users and devices it listed are untouched.
				Groups.Remove(fleetGuiGroup);
				if (nextFleetGuiGroup != null) {
					GroupList.SelectedItem = nextFleetGuiGroup;
				}
			}
		}
		private void GroupTextBox_OnLostFocus(object sender, RoutedEventArgs e) {
			SwitchToGroupSelect(GetListViewItemFromChild(sender));
		}
		/// <summary>
		/// Return ends the edit the same way as losing focus; the null event args are not read.
		/// </summary>
		private void GroupTextBox_OnKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
				GroupTextBox_OnLostFocus(sender, null);
			}
		}
		/// <summary>
		/// Editing starts on the selected item's row, which the double-click has just selected.
		/// </summary>
		private void GroupList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			ListView listView = (ListView)sender;
			FleetGuiGroup fleetGuiGroup = (FleetGuiGroup)listView.SelectedItem;
			if (fleetGuiGroup != null) {
				ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(fleetGuiGroup) as ListViewItem;
				SwitchToGroupEdit(listViewItem);
			}
		}
		/// <summary>
		/// Recomputes the checkbox flags of every user and device against the selected group. No
		/// selection clears them all. Sender and args are ignored, which lets
		/// Tab_OnSelectionChanged call this with nulls.
		/// </summary>
		private void GroupList_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			FleetGuiGroup selectedFleetGuiGroup = (FleetGuiGroup)GroupList.SelectedItem;
			foreach (FleetGuiUser fleetGuiUser in Users) {
				fleetGuiUser.IsGroupMember = selectedFleetGuiGroup != null && selectedFleetGuiGroup.Users.Contains(fleetGuiUser.ID);
			}
			foreach (FleetGuiDevice fleetGuiDevice in Devices) {
				fleetGuiDevice.IsGroupMember = selectedFleetGuiGroup != null && selectedFleetGuiGroup.Devices.Contains(fleetGuiDevice.ID);
			}
		}
		/// <summary>
		/// Takes the first Label and TextBox in the row. Hidden, unlike Collapsed, keeps the
		/// label's layout space, so the row does not change size. Select(length, 0) puts the caret
		/// after the last character with nothing selected.
		/// </summary>
		void SwitchToGroupEdit(ListViewItem lvi) {
			FrameworkElement label = VisualTreeHelpers.FindChild<Label>(lvi);
			TextBox textbox = VisualTreeHelpers.FindChild<TextBox>(lvi);
			textbox.Visibility = Visibility.Visible;
			label.Visibility = Visibility.Hidden;
			textbox.Focus();
			textbox.Select(textbox.Text.Length, 0);
		}
		/// <summary>
		/// Reverts the row to read-only display. The textbox's bound text is what carries the edit,
		/// not this method.
		/// </summary>
		void SwitchToGroupSelect(ListViewItem lvi) {
			FrameworkElement label = VisualTreeHelpers.FindChild<Label>(lvi);
			FrameworkElement textbox = VisualTreeHelpers.FindChild<TextBox>(lvi);
			label.Visibility = Visibility.Visible;
			textbox.Visibility = Visibility.Hidden;
		}
	    /// <summary>
	    /// Runs from the dispatcher after Add. ScrollIntoView comes first so that a virtualized
	    /// list realizes the row; otherwise ContainerFromItem would not return it.
	    /// </summary>
	    void SelectLastAddedGroup() {
            GroupList.ScrollIntoView(addedGroup);
            ListViewItem listViewItem = (ListViewItem)GroupList.ItemContainerGenerator.ContainerFromItem(addedGroup);
	        listViewItem.IsSelected = true;
	        listViewItem.Focus();
	    }
	    void SelectLastAddedUser() {
            UserList2.ScrollIntoView(addedUser);
            ListViewItem listViewItem = (ListViewItem)UserList2.ItemContainerGenerator.ContainerFromItem(addedUser);
	        listViewItem.IsSelected = true;
	        listViewItem.Focus();
	    }
		void SelectLastAddedStatus() {
			StatusList.ScrollIntoView(addedStatus);
			ListViewItem listViewItem = (ListViewItem) StatusList.ItemContainerGenerator.ContainerFromItem(addedStatus);
			listViewItem.IsSelected = true;
			listViewItem.Focus();
		}
		/// <summary>
		/// The same FleetGuiGroup.IsGroupMember flag is also written by
		/// UserList2_OnSelectionChanged, so the flag reflects whichever of the two handlers ran
		/// last. Tab_OnSelectionChanged reruns the right one for the tab being shown.
		/// </summary>
		private void DeviceList2_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			FleetGuiDevice selectedFleetGuiDevice = (FleetGuiDevice)DeviceList2.SelectedItem;
			foreach (FleetGuiGroup fleetGuiGroup in Groups) {
				fleetGuiGroup.IsGroupMember = selectedFleetGuiDevice != null && fleetGuiGroup.Devices.Contains(selectedFleetGuiDevice.ID);
			}
		}
		//User Funcs:
		private void AddUser_OnClick(object sender, RoutedEventArgs e) {
			// Mirrors AddUserGroup_OnClick: it builds a user with a fresh Guid from the dialog's
			// login, password and name, adds it, deselects the old row and selects the new user
			// after containers are generated.
			UserWindow addUserWindow = new UserWindow {Owner = this};
			addUserWindow.ShowDialog();
			if (addUserWindow.DialogResult == true) {
			    addedUser = new FleetGuiUser(Guid.NewGuid(), addUserWindow.UserLogin, addUserWindow.UserPassword, addUserWindow.UserName);
				Users.Add(addedUser);
				FleetGuiUser fleetGuiUser1 = UserList2.SelectedItem as FleetGuiUser;
				if (fleetGuiUser1 != null) {
					ListViewItem listViewItem = (ListViewItem)UserList2.ItemContainerGenerator.ContainerFromItem(fleetGuiUser1);
					if (listViewItem != null) {
						listViewItem.IsSelected = false;
					}
				}
				UserList2.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(SelectLastAddedUser));
			}
		}
		private void EditUser_OnClick(object sender, RoutedEventArgs e) {
			FleetGuiUser fleetGuiUser = (FleetGuiUser)UserList2.SelectedItem;
			if (fleetGuiUser != null) {
				// The dialog is prefilled through its PasswordBox control directly, and all three
				// fields are copied back only on a true result.
				UserWindow editUserWindow = new UserWindow {Owner = this, Title = Properties.Resources.USER_EDIT};
				editUserWindow.UserLogin = fleetGuiUser.Login;
				editUserWindow.PasswordBox.Password = fleetGuiUser.Password;
				editUserWindow.UserName = fleetGuiUser.Name;
				editUserWindow.ShowDialog();
				if (editUserWindow.DialogResult == true) {
					fleetGuiUser.Login = editUserWindow.UserLogin;
					fleetGuiUser.Password = editUserWindow.UserPassword;
					fleetGuiUser.Name = editUserWindow.UserName;
				}
			}
		}
		private void DeleteUser_OnClick(object sender, RoutedEventArgs e) {
			FleetGuiUser fleetGuiUser = (FleetGuiUser)UserList2.SelectedItem;
			if (fleetGuiUser != null) {
				FleetGuiUser nextFleetGuiUser = null;
				int index = UserList2.Items.IndexOf(fleetGuiUser);
				if (UserList2.Items.Count > index + 1) {
					nextFleetGuiUser = (FleetGuiUser)UserList2.Items[index + 1];
				} else if (UserList2.Items.Count > 1) {
					nextFleetGuiUser = (FleetGuiUser)UserList2.Items[index - 1];
				}
				// After removing the user, its ID is stripped from every group so that no group
				// keeps a member that no longer exists.
				Users.Remove(fleetGuiUser);
				foreach (FleetGuiGroup fleetGuiGroup in Groups) {
					fleetGuiGroup.RemoveUser(fleetGuiUser.ID);
				}
				if (nextFleetGuiUser != null) {
					UserList2.SelectedItem = nextFleetGuiUser;
				}
			}
		}
		//Status Funcs:
		private void AddStatus_OnClick(object sender, RoutedEventArgs e) {
			// Same add-and-select sequence as users and groups, using StatusList and addedStatus.
			StatusWindow addStatusWindow = new StatusWindow {Owner = this};
			addStatusWindow.ShowDialog();
			if (addStatusWindow.DialogResult == true) {
				addedStatus = new FleetGuiStatus(Guid.NewGuid(), addStatusWindow.StatusName, 0, addStatusWindow.StatusColor);
				Statuses.Add(addedStatus);
				FleetGuiStatus fleetGuiStatus = StatusList.SelectedItem as FleetGuiStatus;
				if (fleetGuiStatus != null) {
					ListViewItem listViewItem = (ListViewItem)StatusList.ItemContainerGenerator.ContainerFromItem(fleetGuiStatus);
					if (listViewItem != null) {
						listViewItem.IsSelected = false;
					}
				}
				StatusList.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(SelectLastAddedStatus));
			}
		}
		private void EditStatus_OnClick(object sender, RoutedEventArgs e) {
			FleetGuiStatus fleetGuiStatus = (FleetGuiStatus)StatusList.SelectedItem;
			if (fleetGuiStatus != null) {
				// Name and color are passed to the dialog's constructor. On confirm, the color is
				// written to the nested Status object rather than to the FleetGuiStatus itself.
				StatusWindow editStatusWindow = new StatusWindow(fleetGuiStatus.Name, fleetGuiStatus.Status.Color) { Owner = this, Title = Properties.Resources.STATUS_EDIT };
				editStatusWindow.ShowDialog();
				if (editStatusWindow.DialogResult == true) {
					fleetGuiStatus.Name = editStatusWindow.StatusName;
					fleetGuiStatus.Status.Color = editStatusWindow.StatusColor;
				}
			}
		}
		/// <summary>
		/// Neighbour selection works as in DeleteUserGroup_OnClick. No other collection is updated
		/// when a status is removed.
		/// </summary>
		private void DeleteStatus_OnClick(object sender, RoutedEventArgs e) {
			FleetGuiStatus fleetGuiStatus = (FleetGuiStatus)StatusList.SelectedItem;
			if (fleetGuiStatus != null) {
				FleetGuiStatus nextFleetGuiStatus = null;
				int index = StatusList.Items.IndexOf(fleetGuiStatus);
				if (StatusList.Items.Count > index + 1) {
					nextFleetGuiStatus = (FleetGuiStatus)StatusList.Items[index + 1];
				} else if (StatusList.Items.Count > 1) {
					nextFleetGuiStatus = (FleetGuiStatus)StatusList.Items[index - 1];
				}
				Statuses.Remove(fleetGuiStatus);
				if (nextFleetGuiStatus != null) {
					StatusList.SelectedItem = nextFleetGuiStatus;
				}
			}
		}
		private void UserList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			ListView listView = (ListView)sender;
			FleetGuiUser fleetGuiUser = (FleetGuiUser)listView.SelectedItem;
			if (fleetGuiUser != null) {
				ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(fleetGuiUser) as ListViewItem;
				// The mouse position decides which cell to edit. Header text is compared
				// literally, so only columns titled "Login" or "Name" start an edit, and renaming
				// a header in XAML silently disables it.
				Point posRelativeToListView = Mouse.GetPosition(listView);
				GridViewColumn gridViewColumn = GetColumnAt(listView, posRelativeToListView);
				switch (gridViewColumn.Header.ToString()) {
				case "Login":
					SwitchToUserLoginEdit(listViewItem);
					break;
				case "Name":
					SwitchToUserNameEdit(listViewItem);
					break;
				}
			}
		}
		private void StatusList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			ListView listView = (ListView)sender;
			FleetGuiStatus fleetGuiStatus = (FleetGuiStatus)listView.SelectedItem;
			if (fleetGuiStatus != null) {
				ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(fleetGuiStatus) as ListViewItem;
				Point posRelativeToListView = Mouse.GetPosition(listView);
				GridViewColumn gridViewColumn = GetColumnAt(listView, posRelativeToListView);
				// Only the "Name" column is editable in place; double-clicks on other columns do
				// nothing.
				switch (gridViewColumn.Header.ToString()) {
				case "Name":
					SwitchToStatusNameEdit(listViewItem);
					break;
				}
			}
		}
		/// <summary>
		/// Either user textbox ending its edit restores both the login and the name cells of the
		/// selected row, whichever one was open.
		/// </summary>
		private void UserLoginTextBox_OnLostFocus(object sender, RoutedEventArgs e) {
			SwitchToUserSelect(GetListViewFromChild(sender));
		}
		private void UserLoginTextBox_OnKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
				SwitchToUserSelect(GetListViewFromChild(sender));
			}
		}
		private void UserNameTextBox_OnLostFocus(object sender, RoutedEventArgs e) {
			SwitchToUserSelect(GetListViewFromChild(sender));
		}
		private void UserNameTextBox_OnKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
				SwitchToUserSelect(GetListViewFromChild(sender));
			}
		}
		private void StatusNameTextBox_OnLostFocus(object sender, RoutedEventArgs e) {
			SwitchToStatusSelect(GetListViewFromChild(sender));
		}
		private void StatusNameTextBox_OnKeyDown(object sender, KeyEventArgs e) {
			if (e.Key == Key.Return) {
				SwitchToStatusSelect(GetListViewFromChild(sender));
			}
		}
		/// <summary>
		/// Sets each group's flag to whether it contains the selected user; no selection clears
		/// every flag.
		/// </summary>
		private void UserList2_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			FleetGuiUser selectedFleetGuiUser = (FleetGuiUser)UserList2.SelectedItem;
			foreach (FleetGuiGroup fleetGuiGroup in Groups) {
				fleetGuiGroup.IsGroupMember = selectedFleetGuiUser != null && fleetGuiGroup.Users.Contains(selectedFleetGuiUser.ID);
			}
		}
		/// <summary>
		/// One handler serves the membership checkboxes in four lists and uses the owning
		/// ListView's Name to pick the direction. In UserList and DeviceList the row is the member
		/// and the group comes from GroupList's selection. In GroupList2 and GroupList3 the row is
		/// the group and the member is the selection in UserList2 or DeviceList2.
		/// </summary>
		private void GroupMember_OnClick(object sender, RoutedEventArgs e) {
			ListView listView = GetListViewFromChild(sender);
			ListViewItem listViewItem = GetListViewItemFromChild(sender);
			switch (listView.Name) {
			case "UserList":
				FleetGuiUser user = (FleetGuiUser)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
				FleetGuiGroup userGroup = (FleetGuiGroup)GroupList.SelectedItem;
				if (userGroup != null && user != null) {
					CheckBox checkBox = (CheckBox) sender;
					// Removal always runs, and the ID is added back only when the box ends up
					// checked, so membership follows the box's final state. A null (indeterminate)
					// IsChecked counts as unchecked.
					userGroup.RemoveUser(user.ID);
					if (checkBox.IsChecked != null && checkBox.IsChecked.Value) {
						userGroup.AddUser(user.ID);
					}
				}
				break;
			case "DeviceList":
				FleetGuiDevice device = (FleetGuiDevice)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
				FleetGuiGroup deviceGroup = (FleetGuiGroup)GroupList.SelectedItem;
				if (deviceGroup != null && device != null) {
					CheckBox checkBox = (CheckBox) sender;
					deviceGroup.RemoveDevice(device.ID);
					if (checkBox.IsChecked != null && checkBox.IsChecked.Value) {
						deviceGroup.AddDevice(device.ID);
					}
				}
				break;
			case "GroupList2":
				FleetGuiGroup groupOfUser = (FleetGuiGroup)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
				FleetGuiUser selectedUser = (FleetGuiUser)UserList2.SelectedItem;
				if (groupOfUser != null && selectedUser != null) {
					CheckBox checkBox = (CheckBox) sender;
					groupOfUser.RemoveUser(selectedUser.ID);
					if (checkBox.IsChecked != null && checkBox.IsChecked.Value) {
						groupOfUser.AddUser(selectedUser.ID);
					}
				}
				break;
			case "GroupList3":
				FleetGuiGroup groupOfDevice = (FleetGuiGroup)listView.ItemContainerGenerator.ItemFromContainer(listViewItem);
				FleetGuiDevice selectedDevice = (FleetGuiDevice)DeviceList2.SelectedItem;
				if (groupOfDevice != null && selectedDevice != null) {
					CheckBox checkBox = (CheckBox) sender;
					groupOfDevice.RemoveDevice(selectedDevice.ID);
					if (checkBox.IsChecked != null && checkBox.IsChecked.Value) {
						groupOfDevice.AddDevice(selectedDevice.ID);
					}
				}
				break;
			}
		}
		/// <summary>
		/// Looks up the login pair by element name, so these names must match the row template in
		/// XAML.
		/// </summary>
		void SwitchToUserLoginEdit(ListViewItem lvi) {
			FrameworkElement label = VisualTreeHelpers.FindChild<Label>(lvi, "UserLoginLabel");
			TextBox textbox = VisualTreeHelpers.FindChild<TextBox>(lvi, "UserLoginTextBox");
			textbox.Visibility = Visibility.Visible;
			label.Visibility = Visibility.Hidden;
			textbox.Focus();
			textbox.Select(textbox.Text.Length, 0);
		}
		void SwitchToUserNameEdit(ListViewItem lvi) {
			FrameworkElement label = VisualTreeHelpers.FindChild<Label>(lvi, "UserNameLabel");
			TextBox textbox = VisualTreeHelpers.FindChild<TextBox>(lvi, "UserNameTextBox");
			textbox.Visibility = Visibility.Visible;
			label.Visibility = Visibility.Hidden;
			textbox.Focus();
			textbox.Select(textbox.Text.Length, 0);
		}
		/// <summary>
		/// Works on the list's selected row rather than the row that owned the textbox. If nothing
		/// is selected, no cell is switched back.
		/// </summary>
		void SwitchToUserSelect(ListView listView) {
			FleetGuiUser fleetGuiUser = (FleetGuiUser)listView.SelectedItem;
			if (fleetGuiUser != null) {
				ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(fleetGuiUser) as ListViewItem;
				FrameworkElement label = VisualTreeHelpers.FindChild<Label>(listViewItem, "UserLoginLabel");
				FrameworkElement textbox = VisualTreeHelpers.FindChild<TextBox>(listViewItem, "UserLoginTextBox");
				label.Visibility = Visibility.Visible;
				textbox.Visibility = Visibility.Hidden;
				label = VisualTreeHelpers.FindChild<Label>(listViewItem, "UserNameLabel");
				textbox = VisualTreeHelpers.FindChild<TextBox>(listViewItem, "UserNameTextBox");
				label.Visibility = Visibility.Visible;
				textbox.Visibility = Visibility.Hidden;
			}
		}
		void SwitchToStatusNameEdit(ListViewItem lvi) {
			FrameworkElement label = VisualTreeHelpers.FindChild<Label>(lvi, "StatusNameLabel");
			TextBox textbox = VisualTreeHelpers.FindChild<TextBox>(lvi, "StatusNameTextBox");
			textbox.Visibility = Visibility.Visible;
			label.Visibility = Visibility.Hidden;
			textbox.Focus();
			textbox.Select(textbox.Text.Length, 0);
		}
		/// <summary>
		/// Restores the status row's name label and hides its textbox when the edit ends.
		/// </summary>
		void SwitchToStatusSelect(ListView listView) {
			FleetGuiStatus fleetGuiStatus = (FleetGuiStatus)listView.SelectedItem;
			if (fleetGuiStatus != null) {
				ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(fleetGuiStatus) as ListViewItem;
				FrameworkElement label = VisualTreeHelpers.FindChild<Label>(listViewItem, "StatusNameLabel");
				FrameworkElement textbox = VisualTreeHelpers.FindChild<TextBox>(listViewItem, "StatusNameTextBox");
				label.Visibility = Visibility.Visible;
				textbox.Visibility = Visibility.Hidden;
				label = VisualTreeHelpers.FindChild<Label>(listViewItem, "StatusNameLabel");
				textbox = VisualTreeHelpers.FindChild<TextBox>(listViewItem, "StatusNameTextBox");
				label.Visibility = Visibility.Visible;
				textbox.Visibility = Visibility.Hidden;
			}
		}
		/// <summary>
		/// Adds the horizontal scroll offset to turn the mouse X into content coordinates, then
		/// sums column widths until the total passes it. With widths 100, 150 and 80 and X = 120,
		/// the totals are 100 (not past) and then 250, so column 1 is returned. A point beyond all
		/// columns returns the last one.
		/// </summary>
		GridViewColumn GetColumnAt(ListView listView, Point point) { // Gets the GridViewColumn that was selected.

			double total = 0;
			GridViewColumnCollection gridViewColumnCollection = ((GridView) listView.View).Columns;
			// Assumes the ListView's first visual child is a Decorator whose child is the
			// ScrollViewer, as in the default template; a different template breaks this cast.
			ScrollViewer scrollViewer = (ScrollViewer) ((Decorator) VisualTreeHelper.GetChild(listView, 0)).Child;
			point.X += scrollViewer.HorizontalOffset;

			for (int i = 0; i < gridViewColumnCollection.Count; i++) {
				total += gridViewColumnCollection[i].ActualWidth;
				if (total > point.X) {
					return gridViewColumnCollection[i];
				}
			}
			return gridViewColumnCollection[gridViewColumnCollection.Count - 1];
		}
		/// <summary>
		/// Walks up the visual tree from the event sender to the list that contains it.
		/// </summary>
		ListView GetListViewFromChild(object child) {
			return VisualTreeHelpers.FindAncestor<ListView>((DependencyObject) child);
		}
		ListViewItem GetListViewItemFromChild(object child) {
			return VisualTreeHelpers.FindAncestor<ListViewItem>((DependencyObject)child);
		}

		private void Tab_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			// SelectionChanged from the inner ListViews bubbles up to the TabControl too. Checking
			// e.Source keeps only real tab switches, which then recompute the membership flags
			// that the other tabs may have overwritten.
			if (e.Source is TabControl) {
				TabItem tabItem = (TabItem)((TabControl)sender).SelectedItem;
				// Matching is on the literal header text, so other tabs and renamed headers fall
				// through without any recompute.
				switch (tabItem.Header.ToString()) {
				case "Users":
					UserList2_OnSelectionChanged(null, null);
					break;
				case "Groups":
					GroupList_OnSelectionChanged(null, null);
					break;
				case "Devices":
					DeviceList2_OnSelectionChanged(null, null);
					break;
				}
			}
		}
		/// <summary>
		/// Forwards the header click to the list that owns it. The cast requires that list to be a
		/// SortableListView.
		/// </summary>
		private void SortableListViewColumnHeaderClicked(object sender, RoutedEventArgs e) {
			ListView listView = GetListViewFromChild(sender);
			((SortableListView) listView).GridViewColumnHeaderClicked(sender as GridViewColumnHeader);
		}

		/// <summary>
		/// Clears the status selection whenever the color picker receives focus.
		/// </summary>
		private void ColorPicker_OnGotFocus(object sender, RoutedEventArgs e) {
			StatusList.SelectedItem = null;
		}
		void BtnSave_OnClick(object sender, RoutedEventArgs e) {
			// Passes the same network object that the bindings and handlers have been editing.
			// Closing afterwards also unregisters the window through OnClosed.
			NetworkSettingsSave?.Invoke(fleetGuiNetwork);
			Close();
		}
		/// <summary>
		/// Closes without invoking the callback. The network object itself may already hold the
		/// edits made through this window.
		/// </summary>
		void BtnCancel_OnClick(object sender, RoutedEventArgs e) {
			Close();
		}
	}
}

/*
 * Code-behind for the main window: it keeps a list of fleet servers and shows their networks as
 * child rows beneath them. Server names and addresses come from the local service settings plus a
 * registry dictionary, and each entry becomes a FleetGuiServer whose connection and message events
 * feed back into this window. Incoming messages are decoded in OnMessage, and list-view changes
 * are marshalled to the UI through the Dispatcher. Menu handlers send requests to the selected
 * server and open a WaitCallBackWindow while the reply is pending. A 250 ms timer clears the
 * highlight on recently changed rows, and a CountdownEvent lets closing wait for other parties to
 * signal.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using FleetCommon;

namespace FleetServerManager
{
    public partial class MainWindow
    {
        #region Constants

        /// <summary>
        /// Passed with every configured address to Utils.IPEndPointParse when a server endpoint is
        /// built.
        /// </summary>
        private const int SERVER_PORT = 9999;

        /// <summary>
        /// Upper bound in milliseconds on how long StartServer_OnClick polls the service state,
        /// compared against Environment.TickCount.
        /// </summary>
        private const int STARTSERVICETIMEOUT = 30000;   //30 sec

        /// <summary>
        /// Caption used for the message boxes this window shows.
        /// </summary>
        private const string FLEETSERVERMANAGER = "FendeTra Server Manager";

        #endregion

        #region Fields

        /// <summary>
        /// Starts at 1 for this window. OnClosing signals that count and then waits, so any counts
        /// added elsewhere must also be signalled before closing finishes.
        /// </summary>
        public readonly CountdownEvent IdleServers = new CountdownEvent(1);  //One for Main window

        /// <summary>
        /// Set once closing has passed its confirmation; TryConnect reads it so that disconnects
        /// during shutdown do not start new connections.
        /// </summary>
        public bool IsClosing;

        /// <summary>
        /// Keyed by server name. OnConnected, OnDisconnected and the Data branch of OnMessage look
        /// servers up here by FleetServer.Name, so names must be unique.
        /// </summary>
        private readonly ThreadSafeDictionary<string, FleetGuiServer> servers = new ThreadSafeDictionary<string, FleetGuiServer>();

        /// <summary>
        /// Loaded first in the constructor; GetConfiguration needs its local server name and
        /// address, and the start/stop and settings handlers use it.
        /// </summary>
        private readonly FleetServiceSettings fleetServiceSettings = new FleetServiceSettings();

        /// <summary>
        /// Controls the local Windows service; only StartServer_OnClick and StopServer_OnClick use
        /// it.
        /// </summary>
        private readonly ServiceController serviceController = new ServiceController("FendeTraService");

        /// <summary>
        /// Newest record first (inserted at index 0) and trimmed in OnMessage; the same list
        /// instance is handed to LogWindow.
        /// </summary>
        public List<LogRecord> logRecords = new List<LogRecord>();

        private LogWindow logWindow;

        private LicenseWindow licWindow;

        /// <summary>
        /// Highlight brush taken from application resources for a network row that has just
        /// changed; CheckState sets it back to transparent.
        /// </summary>
        private readonly Brush attentionBrush = (Brush)Application.Current.Resources["AttentionColor"];

        /// <summary>
        /// Taken with TryEnter by CheckState, so a timer tick that overlaps a running one is
        /// skipped rather than queued.
        /// </summary>
        private readonly object stateLock = new object();

        /// <summary>
        /// Name-to-address map that is written back to the registry whenever a server is added or
        /// deleted.
        /// </summary>
        private Dictionary<string, string> serverListCollection;

        /// <summary>
        /// A single instance created in the constructor and shared by every FleetGuiServer this
        /// window creates.
        /// </summary>
        private readonly MainWindowSynchronizer synchronizer;

        /// <summary>
        /// Kept in a field so the timer object stays referenced for the window's lifetime.
        /// </summary>
        private Timer stateTimer;

        #endregion

        #region Constructor

        public MainWindow()
        {
            // Must run before GetConfiguration, which reads the local server name and address from
            // these settings.
            fleetServiceSettings.Load();

            InitializeComponent();

            // A warning is shown when Encipher.isEverythingExpired returns true, but startup
            // continues either way.
            if (Encipher.isEverythingExpired())
            {
                MessageBox.Show(this, FleetServerManager.Properties.Resources.LIC_TRIAL_OVER, Title,
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Puts the count back at its initial value of 1, the share that belongs to this
            // window.
            IdleServers.Reset();    //Reset count to 1 so that all client have to signal.
            synchronizer = new MainWindowSynchronizer(this);

            GetConfiguration();

            // Each entry is created on its own, so an address that fails to parse is logged and
            // skipped without stopping the rest.
            foreach (var serverSetting in serverListCollection)
            {
                try
                {

                    CreateFleetServer(serverSetting.Key, serverSetting.Value);
                }
                catch (Exception ex)
                {
                    Log.Write(LogLevel.Error, LogType.System, this, "Ctor", ex.Message);
                }
            }

            // Iterates a snapshot of the servers. The list item is created before Connect because
            // OnConnected and OnDisconnected write to server.ServerListViewItem.
            foreach (var server in servers.ToList())
            {
                CreateServerListViewItem(server);
                server.Connect();
            }

            SrvList.View.ItemChanged += OnItemChanged;

            NetworkSettingsWindow.NetworkSettingsSave += OnNetworkSettingsSave;

            // First tick after 1 s, then every 250 ms, on a thread-pool thread.
            stateTimer = new Timer(CheckState, null, 1000, 250);


            {
                // Shows the entry assembly's version in the window's version label.
                var ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                lblVersion.Text = ver.ToString();
            }
        }

        /// <summary>
        /// Timer callback that removes the change highlight. A row with LastUpdateTime set, for
        /// example at t = 0, turns transparent at the first tick past 1.5 s, which is at most about
        /// 1.75 s given the 250 ms period, and MinValue then marks it as cleared. Exceptions are
        /// swallowed so that one failed tick does not end the timer's work.
        /// </summary>
        public void CheckState(Object stateInfo)
        {
            if (Monitor.TryEnter(stateLock))
            {
                try
                {
                    servers.ForEach(server => server.Networks.ForEach(delegate (FleetGuiNetwork network)
                    {
                        var listViewItem = network.ServerListViewItem;
                        if (listViewItem != null && listViewItem.LastUpdateTime != DateTime.MinValue)
                        {
                            if (DateTime.Now.Subtract(listViewItem.LastUpdateTime).TotalMilliseconds > 1500)
                            {
                                listViewItem.BackgroundItemBrush = Brushes.Transparent;
                                listViewItem.LastUpdateTime = DateTime.MinValue;
                            }
                        }
                    }));
                }
                catch (Exception)
                {
                }
                finally
                {
                    Monitor.Exit(stateLock);
                }
            }
        }

        /// <summary>
        /// Raised by a settings window on save: the network's current settings are sent to its
        /// owning server as a NetworkSetSettingsRequest.
        /// </summary>
        private void OnNetworkSettingsSave(FleetGuiNetwork fleetGuiNetwork)
        {
            var request = new NetworkSetSettingsRequest(fleetGuiNetwork, fleetGuiNetwork.GetSettings());
            fleetGuiNetwork.Server.SendMessage(request);
        }

        /// <summary>
        /// Central handler for messages from every server. List-view changes go through
        /// Dispatcher.Invoke or BeginInvoke, while the network dictionaries and the log list are
        /// changed directly on the calling thread.
        /// </summary>
        private void OnMessage(FleetServer server, FleetMessage message)
        {
            switch (message.CommandType)
            {
                case FleetCommandType.SimpleMessage:
                {
                    var simpleMessage = (SimpleMessage)message;
                    var messageboxIcon = MessageBoxImage.Asterisk;

                    if (simpleMessage.LogLevel == LogLevel.Error)
                        messageboxIcon = MessageBoxImage.Error;

                    // ServiceNotification makes a system-level message box with no owner window;
                    // Error-level messages get the error icon and all others the asterisk.
                    MessageBox.Show(simpleMessage.Message, FLEETSERVERMANAGER, MessageBoxButton.OK, messageboxIcon, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                    break;
                }
                case FleetCommandType.Log2Client:
                {
                    var msg = (Log2ClientMessage)message;
                    var rec = new LogRecord();
                    rec.description = msg.Message;
                    rec.level = Log.levelString(msg.LogLevel);
                    rec.logtype = Log.typeString(msg.LogType);
                    rec.dt = DateTime.Now;
                    rec.server = server.Name;
                    rec.network = msg.network;
                    // With system logging on, every record is kept with its system text prefixed;
                    // with it off, System-type records are dropped.
                    if (Log.SystemLog)
                    {
                        rec.description = msg.SysMessage + " " + rec.description;
                        logRecords.Insert(0, rec);
                    }
                    else if(msg.LogType != LogType.System)
                        logRecords.Insert(0, rec);

                    // Because records are inserted at the front, this removes the 100 oldest. When
                    // the count reaches 2805, it drops to 2705.
                    if (logRecords.Count >= 2805)
                        logRecords.RemoveRange((logRecords.Count - 100), 100);

                    // Refreshes the log window only while it is open and visible.
                    Dispatcher.Invoke(new Action(() => {
                        if (logWindow != null && logWindow.Visibility == Visibility.Visible)
                        {
                            logWindow.updateList();
                        }
                    }));

                    break;
                }
                case FleetCommandType.Data:
                {
                    var fleetData = (FleetData)message;
                    // The GUI counterpart is found by name; the Data branch expects the sender to
                    // be registered in servers.
                    var guiServer = servers[server.Name];

                    void clearNetworks()
                    {
                        guiServer.Networks.ForEach(net => RemoveNetworkListViewItem(guiServer, net.ID));
                    }

                    switch (fleetData.DataType)
                    {
                        case FleetDataType.NetworkList:
                        {
                            // Every NetworkList payload starts with one byte giving the operation,
                            // followed by network records.
                            var op = (DataOpType)fleetData.ReadByte();

                            switch (op)
                            {
                                case DataOpType.Clear:
                                    // Removes the rows on the UI thread first, because
                                    // RemoveNetworkListViewItem finds the rows through
                                    // guiServer.Networks. Only after that are both dictionaries
                                    // emptied.
                                    Dispatcher.Invoke(new Action(clearNetworks));
                                    guiServer.Networks.Clear();
                                    server.Networks.Clear();
                                    // Reads records until the stream ends.
                                    // CreateNetworkListViewItem re-adds each network to both
                                    // dictionaries, so an empty payload leaves the server with no
                                    // networks.
                                    while (fleetData.Position < fleetData.Length)
                                    {
                                        var fleetNetwork = new FleetGuiNetwork();
                                        fleetData.Read(fleetNetwork, op);
                                        fleetNetwork.Server = guiServer;
                                        Dispatcher.Invoke(new Action(() => CreateNetworkListViewItem(guiServer, fleetNetwork)));
                                    }
                                    break;
                                case DataOpType.Add:
                                    {
                                        var fleetNetwork = new FleetGuiNetwork();
                                        fleetData.Read(fleetNetwork, op);
                                        fleetNetwork.Server = guiServer;
                                        Dispatcher.Invoke(new Action(() => CreateNetworkListViewItem(guiServer, fleetNetwork)));
                                    }
                                    break;
                                // Only the ID of the deleted record is used; an ID that is not in
                                // guiServer.Networks is ignored by RemoveNetworkListViewItem.
                                case DataOpType.Delete:
                                    {
                                        var fleetNetwork = new FleetGuiNetwork();
                                        fleetData.Read(fleetNetwork, op);
                                        Dispatcher.Invoke(new Action(() => RemoveNetworkListViewItem(guiServer, fleetNetwork.ID)));
                                    }
                                    break;
                                case DataOpType.Change:
                                    {
                                        var fleetNetwork = new FleetGuiNetwork();
                                        fleetData.Read(fleetNetwork, op);
                                        // Checked for null so that a change for a network not yet
                                        // listed is ignored.
                                        var existingFleetNetwork = guiServer.Networks[fleetNetwork.ID];
                                        if (existingFleetNetwork != null)
                                            Dispatcher.Invoke(new Action(() => UpdateNetworkListViewItem(existingFleetNetwork, fleetNetwork)));
                                    }
                                    break;
                                default:
                                    // An operation byte outside the four known values throws back
                                    // to whatever raised the Message event.
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                            break;
                        // Reply to a settings request. The network's settings are updated and its
                        // settings window is opened; failures are logged instead of propagated.
                        case FleetDataType.NetworkSettings:
                        {
                            try
                            {
                                var op = (DataOpType)fleetData.ReadByte();
                                var networkSettings = new NetworkSettings();
                                fleetData.Read(networkSettings, op);
                                var fleetNetwork = guiServer.Networks[networkSettings.NetworkID];
                                if(fleetNetwork != null)
                                {
                                    fleetNetwork.UpdateSettings(networkSettings);
                                    Dispatcher.Invoke(new Action(() => ShowSettingsWindow(fleetNetwork)));
                                }

                                break;
                            }
                            catch(Exception ex)
                            {
                                Log.Write(LogLevel.Error, LogType.System, this, "NetworkSettings", ex.Message);
                            }
                            break;
                        }
                        // Reply to NewNetwork_OnClick carrying the ports the server proposes and
                        // the ID it assigned.
                        case FleetDataType.NewNetworkSettings:
                        {
                            var op = (DataOpType)fleetData.ReadByte();
                            var newSettings = new NewNetworkSettings();
                            fleetData.Read(newSettings, op);
                            // BeginInvoke queues the modal dialog without blocking the thread that
                            // delivered the message.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var networkWindow = new NetworkWindow(newSettings.NewCmdPort, newSettings.NewVoIpPort, newSettings.NewVideoPort) { Owner = this};
                                networkWindow.ShowDialog();
                                {
                                    if (networkWindow.DialogResult == true)
                                    {
                                        var networkName = networkWindow.NetworkName;

                                        // Built from the dialog's values and the server-assigned
                                        // ID, then sent to the server with CreateNetwork.
                                        var fleetNetwork = new FleetGuiNetwork
                                        {
                                            ID = newSettings.NetworkID,
                                            Name = networkName,
                                            CommandPort = networkWindow.TcpPort,
                                            AudioPort = networkWindow.VoipPort,
                                            VideoPort = networkWindow.VideoPort
                                        };

                                        guiServer.CreateNetwork(fleetNetwork);
                                        Wait4CallBack(guiServer, true, Guid.NewGuid(), FleetServerManager.Properties.Resources.NEW_NETWORK);
                                        // The row appears only after the server sends an Add or
                                        // Clear list update, so it may not be found yet here; in
                                        // that case nothing is selected.
                                        var item = FindNewNetwork(newSettings.NetworkID);
                                        if (item != null)
                                        {
                                            SrvList.View.SetSelectedItem(item);
                                            item.BringIntoView();
                                        }
                                    }
                                }
                            }));
                            break;
                        }
                    }
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds a server chosen by the user: a duplicate name throws, and any failure is logged,
        /// shown in a message box, and makes the method return null. The name is saved to the
        /// registry only after the server and its row have been created.
        /// </summary>
        private FleetGuiServer CreateServer(string serverName, string serverAddress)
        {
            FleetGuiServer newServer = null;
            try
            {
                Cursor = Cursors.Wait;

                if (servers.Contains(serverName))
                    throw new Exception(string.Format(FleetServerManager.Properties.Resources.SERVER_EXISTS, serverName));
                newServer = CreateFleetServer(serverName, serverAddress);
                var serverItem = CreateServerListViewItem(newServer);
                SrvList.View.SetSelectedItem(serverItem);
                serverItem.BringIntoView();
                serverListCollection.Add(serverName, serverAddress);
                SaveConfiguration();
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Arrow;
                Log.Write(LogLevel.Error, LogType.System, this, "CreateServer", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.SERVER_FAILED_CONNECT, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            Cursor = Cursors.Arrow;
            return newServer;
        }

        private FleetGuiServer CreateFleetServer(string serverName, string serverAddress)
        {
            // Parses the configured address together with SERVER_PORT; a parse failure throws to
            // the caller before anything is registered.
            var endPoint = Utils.IPEndPointParse(serverAddress, SERVER_PORT);

            var fleetServer = new FleetGuiServer(synchronizer, serverName, endPoint);
            fleetServer.ConnectionFailed += OnConnectionFailed;
            fleetServer.Connected += OnConnected;
            fleetServer.Disconnected += OnDisconnected;
            fleetServer.Message += OnMessage;

            // Event handlers are wired before the server is added to the dictionary, so they are
            // in place before any caller can Connect.
            servers.Add(serverName, fleetServer);

            return fleetServer;
        }

        /// <summary>
        /// Top-level (Level 0) row for a server. The row is its own DataContext and is stored on
        /// the server so later events can reach it.
        /// </summary>
        private ServerListViewItem CreateServerListViewItem(FleetGuiServer server)
        {
            var listViewItem = new ServerListViewItem
            {
                Object = server,
                Text = server.Name,
                Icon = "/FleetServerManager;component/Resources/Home.png",
                AnimatedIcon = "FleetServerManager.Resources.Earth.gif",
                State = string.Format(FleetServerManager.Properties.Resources.ADDRESS, server.EndPoint)
            };
            listViewItem.DataContext = listViewItem;
            server.ServerListViewItem = listViewItem;
            SrvList.View.Items.Add(listViewItem);

            return listViewItem;
        }

        /// <summary>
        /// Child row for a network. Creating the row is also what registers the network in both the
        /// GUI server's and the FleetServer's Networks dictionaries, so every path that adds a
        /// network goes through here.
        /// </summary>
        private ServerListViewItem CreateNetworkListViewItem(FleetGuiServer server, FleetGuiNetwork fleetNetwork)
        {
            var listViewItem = new ServerListViewItem
            {
                Object = fleetNetwork,
                Icon = "/FleetServerManager;component/Resources/Home.png",
                AnimatedIcon = "FleetServerManager.Resources.Gears.gif"
            };

            fleetNetwork.ServerListViewItem = listViewItem;
            UpdateNetworkListViewItem(fleetNetwork);

            server.Networks.Add(fleetNetwork.ID, fleetNetwork);
            ((FleetServer)server).Networks.Add(fleetNetwork.ID, fleetNetwork);

            server.ServerListViewItem.Items.Add(listViewItem);

            return listViewItem;
        }

        /// <summary>
        /// Copies only name, running state and device count from the incoming record. Ports are
        /// kept as they are. The row is then stamped with the current time and highlighted, and
        /// CheckState later clears the highlight.
        /// </summary>
        private void UpdateNetworkListViewItem(FleetGuiNetwork existingFleetNetwork, FleetGuiNetwork fleetNetwork)
        {

            existingFleetNetwork.Name = fleetNetwork.Name;
            existingFleetNetwork.IsRunning = fleetNetwork.IsRunning;
            existingFleetNetwork.DeviceCount = fleetNetwork.DeviceCount;

            UpdateNetworkListViewItem(existingFleetNetwork);

            var listViewItem = existingFleetNetwork.ServerListViewItem;
            listViewItem.LastUpdateTime = DateTime.Now;
            listViewItem.BackgroundItemBrush = attentionBrush;

        }

        /// <summary>
        /// Refreshes a row's text, running flag and state line, which is formatted from the three
        /// ports and the device count.
        /// </summary>
        private void UpdateNetworkListViewItem(FleetGuiNetwork fleetNetwork)
        {
            var listViewItem = fleetNetwork.ServerListViewItem;
            listViewItem.Text = fleetNetwork.Name;
            listViewItem.Running = fleetNetwork.IsRunning;

            listViewItem.State = string.Format(FleetServerManager.Properties.Resources.PORTS,
                                               fleetNetwork.CommandPort,
                                               fleetNetwork.AudioPort, fleetNetwork.VideoPort,
                                               fleetNetwork.DeviceCount);

        }

        /// <summary>
        /// Removes only the row under the server's item; the network is looked up by ID, and an
        /// unknown ID does nothing.
        /// </summary>
        private void RemoveNetworkListViewItem(FleetGuiServer server, Guid networkID)
        {
            var fleetNetwork = server.Networks[networkID];
            if (fleetNetwork != null)
            {
                var listViewItem = fleetNetwork.ServerListViewItem;
                server.ServerListViewItem.Items.Remove(listViewItem);
            }
        }

        /// <summary>
        /// Enables commands from the selection. Level 0 is a server row, and any other non-null row
        /// is treated as a network. For example, a running local server allows Stop, Settings and
        /// New Network but not Delete; a network row enables the network commands only.
        /// </summary>
        private void OnItemChanged(ServerListViewItem item)
        {
            var isSelected = item != null && item.Level == 0;

            var gServer = isSelected ? (FleetGuiServer)item.Object : null;

            // Start and Stop apply only to the loopback server, because they control the service
            // on this machine.
            StartServer.IsEnabled = isSelected && IsLocalServer(gServer) && !item.Running;
            StopServer.IsEnabled = isSelected && IsLocalServer(gServer) && item.Running;

            ServerSettings.IsEnabled = isSelected && IsLocalServer(gServer);
            DeleteServer.IsEnabled = isSelected && !IsLocalServer(gServer);

            NewNetwork.IsEnabled = isSelected && item.Running;
            NetworkSettings.IsEnabled = item != null && !isSelected;
            DeleteNetwork.IsEnabled = item != null && !isSelected;
            StartNetwork.IsEnabled = item != null && !isSelected;
            StopNetwork.IsEnabled = item != null && !isSelected;
        }

        private bool IsLocalServer(FleetGuiServer fleetServer)
        {
            // Compares with the IPv4 loopback address only; any other address, including the IPv6
            // loopback, counts as remote.
            return fleetServer.EndPoint.Address.Equals(IPAddress.Loopback);
        }

        private void OnConnected(FleetServer fleetServer)
        {

            // The row's Running flag is set on the calling thread. Only the command-state refresh
            // is dispatched to the UI thread.
            var guiServer = servers[fleetServer.Name];

            var serverListViewItem = guiServer.ServerListViewItem;
            serverListViewItem.Running = true;

            Dispatcher.Invoke(new Action(() => OnItemChanged((ServerListViewItem)SrvList.View.SelectedItem)));
        }

        private void OnDisconnected(FleetServer fleetServer)
        {
            var guiServer = servers[fleetServer.Name];

            var serverListViewItem = guiServer.ServerListViewItem;
            serverListViewItem.Running = false;

            // All networks of a disconnected server are shown as stopped, with no further messages
            // from the server needed.
            guiServer.Networks.ForEach(delegate(FleetGuiNetwork network)
                                       {
                                           network.IsRunning = false;
                                           UpdateNetworkListViewItem(network);
                                       });

            Dispatcher.Invoke(new Action(() => OnItemChanged((ServerListViewItem)SrvList.View.SelectedItem)));

            // A reconnect is attempted straight away after a disconnect, just as after a failed
            // connect.
            TryConnect(fleetServer);
        }

        private void OnConnectionFailed(FleetServer fleetServer)
        {
            TryConnect(fleetServer);
        }

        /// <summary>
        /// Uses the server object as a lock and attempts a connect only if no other thread holds
        /// it. DeleteServer_OnClick holds the same lock, so reconnect attempts during deletion are
        /// skipped. No connect is made while closing or when the server is marked as stopping.
        /// </summary>
        private void TryConnect(FleetServer fleetServer)
        {
            if (Monitor.TryEnter(fleetServer))
            {
                if (!IsClosing && !fleetServer.IsStopping)
                    fleetServer.Connect();
                Monitor.Exit(fleetServer);
            }
        }


        protected override void OnClosing(CancelEventArgs e)
        {
            // With settings windows open, the user must confirm discarding changes; Cancel keeps
            // the window open.
            if (NetworkSettingsWindow.Windows.Count > 0 && MessageBox.Show(FleetServerManager.Properties.Resources.DISCARD_CHANGES,
                                FLEETSERVERMANAGER, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                e.Cancel = true;
                return;
            }

            // Iterates a copy, so the loop does not walk the live Windows collection while each
            // window closes.
            NetworkSettingsWindow.Windows.ToList().ForEach(settingsWindow => settingsWindow.Close());

            if (logWindow != null)
            {
                logWindow.Close();
            }

            base.OnClosing(e);

            // Set only after the close has been accepted, so a cancelled close leaves reconnecting
            // active.
            IsClosing = true;

            // Releases this window's count and blocks until every other count is signalled; if the
            // event is already set, there is no wait.
            if (!IdleServers.IsSet)
            {
                IdleServers.Signal();
                IdleServers.Wait();
            }
        }

        #region Menu Handlers

        /// <summary>
        /// Modal dialog that edits the shared service settings; any failure is logged and shown.
        /// </summary>
        private void ServerSettings_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var settingsWindow = new ServerSettingsWindow(fleetServiceSettings);
                settingsWindow.Owner = this;
                settingsWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "ServerSettings_OnClick", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.SERVER_FAILED_UPDATE_SETTINGS, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ConnectServer_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var serverWindow = new ServerWindow();
                serverWindow.Owner = this;
                serverWindow.ShowDialog();
                if (serverWindow.DialogResult == true)
                {
                    var serverName = serverWindow.ServerName;
                    var serverAddress = serverWindow.ServerAddress;

                    // The worker thread only posts back to the Dispatcher at Background priority.
                    // CreateServer and Connect therefore run on the UI thread after pending input
                    // and rendering work, such as the closing dialog.
                    var worker = new Thread(delegate()
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                              {
                                  var fleetServer = CreateServer(serverName, serverAddress);
                                  if (fleetServer != null)
                                      fleetServer.Connect();
                              }));
                    });
                    worker.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "ConnectServer_OnClick", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.SERVER_FAILED_CONNECT, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void DeleteServer_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var fleetServer = GetServer();
                if (fleetServer != null)
                {
                    if (MessageBox.Show(string.Format(FleetServerManager.Properties.Resources.SERVER_DELETE, fleetServer.Name),
                        FLEETSERVERMANAGER, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        try
                        {
                            // Holding the server's lock for the whole removal makes TryConnect
                            // skip this server while it is stopped and unregistered.
                            Monitor.Enter(fleetServer);
                            fleetServer.IsStopping = false;
                            fleetServer.Stop();
                            // The name is removed from the saved list before the row and
                            // dictionary entry are removed; an exception part way through leaves
                            // the later steps undone.
                            serverListCollection.Remove(fleetServer.Name);
                            SaveConfiguration();

                            SrvList.View.Items.Remove(fleetServer.ServerListViewItem);
                            servers.Delete(fleetServer.Name);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(LogLevel.Error, LogType.System, this, "DeleteServer_OnClick", ex.Message);
                            MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.SERVER_FAILED_DELETE, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        finally
                        {
                            Monitor.Exit(fleetServer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "DeleteServer_OnClick", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.SERVER_FAILED_DELETE, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Asks the selected server for proposed new-network settings; the answer arrives as a
        /// NewNetworkSettings message and is handled in OnMessage.
        /// </summary>
        private void NewNetwork_OnClick(object sender, RoutedEventArgs e)
        {
            var fleetServer = GetServer();
            if (fleetServer != null)
            {
                try
                {
                    if (!fleetServer.IsConnected)
                        throw new Exception("Server already disconnected.");

                    var callBackID = Guid.NewGuid();
                    // The same callback ID is given to the wait window, which pairs the window
                    // with this request.
                    fleetServer.QueryNetworkSettings(callBackID);

                    Wait4CallBack(fleetServer, true, callBackID, FleetServerManager.Properties.Resources.PLEASE_WAIT);
                }
                catch (Exception ex)
                {
                    Log.Write(LogLevel.Error, LogType.System, this, "NewNetwork_OnClick", ex.Message);
                    MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.NETWORK_FAILED_CREATE, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void NetworkSettings_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                FleetGuiServer fleetServer;
                FleetGuiNetwork fleetNetwork;

                // The settings window itself is opened later, when the NetworkSettings reply
                // reaches OnMessage.
                GetNetworkObjects(out fleetServer, out fleetNetwork);

                if(fleetServer != null && fleetNetwork != null)
                    fleetServer.GetNetworkSettings(fleetNetwork);
            }
            catch(Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "NetworkSettings_OnClick", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.NETWORK_FAILED_RETRIEVE_SETTINGS, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Modeless, so several networks' settings windows can be open at once; OnClosing checks
        /// NetworkSettingsWindow.Windows for them.
        /// </summary>
        private void ShowSettingsWindow(FleetGuiNetwork fleetNetwork)
        {
            var win = new NetworkSettingsWindow(fleetNetwork);
            win.Show();
        }

        private void DeleteNetwork_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                FleetGuiServer fleetServer;
                FleetGuiNetwork fleetNetwork;

                // GetNetworkObjects throws when nothing is selected, and the catch below reports
                // that as a delete failure.
                GetNetworkObjects(out fleetServer, out fleetNetwork);

                if (!fleetServer.IsConnected)
                    throw new Exception("Server already disconnected.");

                if (MessageBox.Show(string.Format(FleetServerManager.Properties.Resources.NETWORK_DELETE, fleetNetwork.Name),
                          FLEETSERVERMANAGER, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    fleetServer.DeleteNetwork(fleetNetwork);
                    Wait4CallBack(fleetServer, true, Guid.NewGuid(), FleetServerManager.Properties.Resources.NETWORK_DELETING);
                }

            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "DeleteNetwork_OnClick", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.NETWORK_FAILED_DELETE, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sends a start request for the selected network and shows a wait window under a new
        /// callback ID.
        /// </summary>
        private void StartNetwork_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                FleetGuiServer fleetServer;
                FleetGuiNetwork fleetNetwork;

                GetNetworkObjects(out fleetServer, out fleetNetwork);

                if (!fleetServer.IsConnected)
                    throw new Exception("Server already disconnected.");

                fleetServer.StartNetwork(fleetNetwork);
                Wait4CallBack(fleetServer, true, Guid.NewGuid(), FleetServerManager.Properties.Resources.NETWORK_STARTING);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "StartNetwork_OnClick", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.NETWORK_FAILED_START, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sends a stop request for the selected network and shows a wait window under a new
        /// callback ID.
        /// </summary>
        private void StopNetwork_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                FleetGuiServer fleetServer;
                FleetGuiNetwork fleetNetwork;

                GetNetworkObjects(out fleetServer, out fleetNetwork);

                if (!fleetServer.IsConnected)
                    throw new Exception("Server already disconnected.");

                fleetServer.StopNetwork(fleetNetwork);
                Wait4CallBack(fleetServer, true, Guid.NewGuid(), FleetServerManager.Properties.Resources.NETWORK_STOPPING);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "StopNetwork_OnClick", ex.Message);
                MessageBox.Show(this, string.Format(FleetServerManager.Properties.Resources.NETWORK_FAILED_STOP, ex.Message), FLEETSERVERMANAGER, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void EventLog_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Makes a new log window if there has never been one or the last one is no longer
                // loaded (it was closed); otherwise the open one is brought to the front.
                if (logWindow == null || !logWindow.IsLoaded)
                {
                    logWindow = new LogWindow(logRecords);
                    logWindow.Show();
                }
                else
                    logWindow.Activate();

            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "EventLog_OnClick", ex.Message);
            }
        }

        /// <summary>
        /// Opens the license window modally; failures are logged only.
        /// </summary>
        private void Licenses_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                {
                    licWindow = new LicenseWindow();
                    licWindow.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "Licenses_OnClick", ex.Message);
            }
        }

        #endregion

        #region More Handlers

        /// <summary>
        /// A double-click on a network row (Level 1) opens its settings, just as the menu command
        /// does.
        /// </summary>
        private void SrvList_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (ServerListViewItem)SrvList.View.SelectedItem;
            if (item != null && item.Level == 1)
                NetworkSettings_OnClick(null, null);
        }

        private void ExitProgram_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Looks through top-level rows only and assumes each holds a FleetGuiServer; returns null
        /// when no name matches.
        /// </summary>
        private ServerListViewItem FindNewServer(string name)
        {
            return SrvList.View.Items
                .Cast<ServerListViewItem>()
                .FirstOrDefault(item => ((FleetGuiServer)item.Object).Name == name);
        }

        /// <summary>
        /// Looks through the child rows of every server row and returns the first network with the
        /// given ID, or null.
        /// </summary>
        private ServerListViewItem FindNewNetwork(Guid networkID)
        {
            return (from ServerListViewItem server in SrvList.View.Items
                    from ServerListViewItem network in server.Items.Cast<ServerListViewItem>().Where(net => ((FleetGuiNetwork)net.Object).ID == networkID)
                    select network).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when nothing is selected or the selected row is a network rather than a
        /// server.
        /// </summary>
        private FleetGuiServer GetServer()
        {
            FleetGuiServer fleetServer = null;
            var item = (ServerListViewItem)SrvList.View.SelectedItem;
            if (item != null)
            {
                fleetServer = item.Object as FleetGuiServer;
            }
            return fleetServer;
        }

        /// <summary>
        /// Expects a selected network row whose Parent is its server row. With no selection,
        /// selectedItem.Parent throws a NullReferenceException; with a server row selected, the
        /// casts throw.
        /// </summary>
        private void GetNetworkObjects(out FleetGuiServer server, out FleetGuiNetwork fleetNetwork)
        {
            var selectedItem = (ServerListViewItem)SrvList.View.SelectedItem;
            var item = (ServerListViewItem)selectedItem.Parent;
            fleetNetwork = (FleetGuiNetwork)selectedItem.Object;
            server = (FleetGuiServer)item.Object;
        }

        /// <summary>
        /// Opens a modeless wait window tied to a server request.
        /// </summary>
        private void Wait4CallBack(FleetGuiServer server, bool send, Guid callBackID, string message)
        {
            new WaitCallBackWindow(server, send, callBackID, message) { Owner = this }.Show();
        }

        /// <summary>
        /// Opens a modeless wait window that runs the given action; the action is handed the window
        /// so it can close it.
        /// </summary>
        private void Wait4CallBack(Action<WaitCallBackWindow> action, string message)
        {
            new WaitCallBackWindow(action, message) { Owner = this }.Show();
        }
        #endregion

        #region ListViewScroll

        private void Scroll_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Passing true for handledEventsToo means wheel events the inner list already handled
            // still reach this handler.
            SrvList.AddHandler(MouseWheelEvent, new RoutedEventHandler(SrvListMouseWheel), true);
        }

        private void SrvListMouseWheel(object sender,RoutedEventArgs e)
        {
            // Moves the outer ScrollViewer by the raw wheel delta: with offset 300, one notch up
            // (delta 120) scrolls to 180.
            var args = (MouseWheelEventArgs)e;
            var delta = args.Delta;
            var offset = Scroll.VerticalOffset;
            Scroll.ScrollToVerticalOffset(offset - delta);
        }

        #endregion

        /// <summary>
        /// The local server from the service settings comes first. Any registry entry with the same
        /// name is removed before merging, because ToDictionary throws on duplicate keys.
        /// </summary>
        private void GetConfiguration()
        {
            const string regkey = @"SOFTWARE\Walkie Labs\FendeTra Server Manager\Severs";
            serverListCollection = new Dictionary<string, string>();
            serverListCollection.Add(fleetServiceSettings.LocalServerName, fleetServiceSettings.LocalServerAddress);
            var serverList = Registry.ReadDictionary(regkey);
            serverList.Remove(fleetServiceSettings.LocalServerName);
            serverListCollection = serverListCollection.Concat(serverList).ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// Writes the whole name-to-address map to the same key GetConfiguration reads.
        /// </summary>
        private void SaveConfiguration()
        {
            const string regkey = @"SOFTWARE\Walkie Labs\FendeTra Server Manager\Severs";

            Registry.WriteDictionary(regkey, serverListCollection);
        }

        /// <summary>
        /// Starts the local service from a wait window's action. Polling runs every 250 ms for up
        /// to STARTSERVICETIMEOUT and stops early when the service reports Started or DatabaseError
        /// or the server connects.
        /// </summary>
        private void StartServer_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var fleetServer = GetServer();
                if (fleetServer == null) return;

                Action<WaitCallBackWindow> action = waitCallBackWindow =>
                {
                    try
                    {
                        fleetServiceSettings.SetServiceState(FleetServiceState.Start);

                        serviceController.Start();
                        var timeOut = Environment.TickCount + STARTSERVICETIMEOUT;
                        while (Environment.TickCount < timeOut)
                        {
                            Thread.Sleep(250);
                            var state = fleetServiceSettings.GetServiceState();
                            if((state == FleetServiceState.Started) || (state == FleetServiceState.DatabaseError))
                                break;

                            // On a login error the loop is ended through timeOut and credentials
                            // are requested on the UI thread. Accepting them calls this handler
                            // again, which starts a new wait window.
                            if(state == FleetServiceState.LoginError)
                            {
                                timeOut = 0;

                                //force enter login credentials
                                Dispatcher.Invoke(new Action(() => 
                                        {
                                            var loginWindow = new SQLLoginSettingsWindow(fleetServiceSettings, onStart: true){ Owner = this};
                                            loginWindow.ShowDialog();
                                            if(loginWindow.DialogResult == true)
                                            {
                                                StartServer_OnClick(null, null);
                                            }
                                        }));
                            }

                            if (fleetServer.IsConnected)
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.SuppressError(LogLevel.Warn, LogType.System, this, "StartServer_OnClick", ex.Message);
                    }

                    try
                    {
                        // Closes the wait window on the UI thread whatever the outcome of the
                        // start attempt.
                        Dispatcher.Invoke(new Action(waitCallBackWindow.Close));
                    }
                    catch (Exception ex)
                    {
                        Log.SuppressError(LogLevel.Warn, LogType.System, this, "StartServer_OnClick", ex.Message);
                    }
                };

                Wait4CallBack(action, FleetServerManager.Properties.Resources.SERVER_LOCAL_STARTING);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "StartServer_OnClick", ex.Message);
            }
        }

        /// <summary>
        /// Stops the local service from a wait window's action. WaitForStatus has no timeout, so
        /// the action blocks until the service reports Stopped.
        /// </summary>
        private void StopServer_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Action<WaitCallBackWindow> action = waitCallBackWindow =>
                {
                    try
                    {
                        serviceController.Stop();
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    catch (Exception ex)
                    {
                        Log.SuppressError(LogLevel.Warn, LogType.System, this, "StopServer_OnClick", ex.Message);
                    }

                    try
                    {
                        // Closes the wait window on the UI thread whatever the outcome of the stop
                        // attempt.
                        Dispatcher.Invoke(new Action(waitCallBackWindow.Close));
                    }
                    catch (Exception ex)
                    {
                        Log.SuppressError(LogLevel.Warn, LogType.System, this, "StopServer_OnClick", ex.Message);
                    }
                };

                Wait4CallBack(action, FleetServerManager.Properties.Resources.SERVER_LOCAL_STOPPING);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "StopServer_OnClick", ex.Message);
            }
        }
    }
}

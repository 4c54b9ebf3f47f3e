using System;
using System.Threading;
using System.Windows;
using FleetCommon;

namespace FleetServerManager
{
    /// <summary>
    /// Interaction logic for WaitCallBackWindow.xaml: shows a message while the server works through what was sent
    /// before the call-back, or while an action runs on a worker thread.
    /// </summary>
    public partial class WaitCallBackWindow : Window
    {
        private readonly FleetServer server;

        private readonly Guid callBackID;

        /// <summary>
        /// Closes when the server echoes the call-back (sent here where send is true), or when it disconnects.
        /// </summary>
        public WaitCallBackWindow(FleetServer server, bool send, Guid callBackID, string message) : this(message)
        {
            this.server = server;
            this.callBackID = callBackID;
            server.Message += OnMessage;
            server.Disconnected += OnDisconnected;
            if (send)
                server.SendMessage(new CallBackMessage(callBackID));
        }

        /// <summary>
        /// Runs the action on a worker thread once shown; the action closes the window.
        /// </summary>
        public WaitCallBackWindow(Action<WaitCallBackWindow> action, string message) : this(message)
        {
            Loaded += (sender, e) => new Thread(() => action(this)) { IsBackground = true }.Start();
        }

        private WaitCallBackWindow(string message)
        {
            InitializeComponent();
            MessageText.Text = message;
        }

        private void OnMessage(FleetServer sender, FleetMessage message)
        {
            var callBack = message as CallBackMessage;
            if (callBack != null && callBack.CommandType == FleetCommandType.CallBack && callBack.CallBackID == callBackID)
                Dispatcher.BeginInvoke(new Action(Close));
        }

        private void OnDisconnected(FleetServer sender)
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }

        protected override void OnClosed(EventArgs e)
        {
            if (server != null)
            {
                server.Message -= OnMessage;
                server.Disconnected -= OnDisconnected;
            }
            base.OnClosed(e);
        }
    }
}

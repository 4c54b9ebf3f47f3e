/*
 * Keeps one TCP link to a server. Connect starts a background thread that opens the link within a
 * timeout, then polls it for frames and hands each decoded message to the Message event. That
 * thread counts itself into the synchronizer's IdleEvent and signals it on exit, so the owner can
 * wait for the link threads to end. A failed open waits the retry delay and raises
 * ConnectionFailed, and a dropped link raises Disconnected unless Stop was called; reconnecting is
 * left to those event handlers. SendMessage and the link setup and teardown take the same lock, so
 * a write and a change of the stream don't interleave.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FleetCommon
{
    /// <summary>
    /// A FendeTra server as its clients see it: one TCP link, connected and read on a thread of its own.
    /// </summary>
    public class FleetServer
    {
        #region Constants

        /// <summary>
        /// Milliseconds allowed for the TCP connect before it counts as failed.
        /// </summary>
        private const int CONNECTTIMEOUT = 5000;

        /// <summary>
        /// Milliseconds waited after a failed connect before ConnectionFailed is raised.
        /// </summary>
        private const int RETRYDELAY = 3000;

        /// <summary>
        /// Milliseconds between checks of the stop conditions, used both for socket polling and for
        /// the retry wait.
        /// </summary>
        private const int POLLINTERVAL = 250;

        #endregion

        #region Fields

        /// <summary>
        /// Its IdleEvent counts running link threads, and IsWorking is checked before each event
        /// and each loop pass.
        /// </summary>
        private readonly Synchronizer synchronizer;

        /// <summary>
        /// Guards client and stream, which the link thread sets and clears while other threads
        /// send.
        /// </summary>
        private readonly object sendLock = new object();

        private TcpClient client;

        private NetworkStream stream;

        #endregion

        public FleetServer(Synchronizer synchronizer, string name, IPEndPoint endPoint)
        {
            this.synchronizer = synchronizer;
            Name = name;
            EndPoint = endPoint;
            Networks = new ThreadSafeDictionary<Guid, FleetNetwork>();
        }

        #region Properties and events

        public string Name { get; private set; }

        public IPEndPoint EndPoint { get; private set; }

        public bool IsConnected { get; private set; }

        public bool IsStopping { get; set; }

        public ThreadSafeDictionary<Guid, FleetNetwork> Networks { get; private set; }

        public event Action<FleetServer> Connected;

        public event Action<FleetServer> Disconnected;

        public event Action<FleetServer> ConnectionFailed;

        public event Action<FleetServer, FleetMessage> Message;

        #endregion

        #region Link

        /// <summary>
        /// Starts connecting on a thread of its own and returns at once.
        /// </summary>
        public void Connect()
        {
            // When IdleEvent won't take another count, no thread is started. Each count it does
            // accept is released by the Signal at the end of Run.
            if (!synchronizer.IdleEvent.TryAddCount())
                return;

            // A background thread, so an open link doesn't keep the process alive.
            new Thread(Run) { IsBackground = true, Name = "FleetServer " + Name }.Start();
        }

        /// <summary>
        /// Closes the link for good: IsStopping is set first, so nothing connects again.
        /// </summary>
        public void Stop()
        {
            // Set before the close so that the read loop, woken by the close, sees it and raises
            // no Disconnected.
            IsStopping = true;
            // Copied to a local because the link thread may set client to null at any moment.
            var current = client;
            if (current != null)
                current.Close();
        }

        public void SendMessage(FleetMessage message)
        {
            try
            {
                lock (sendLock)
                {
                    // The stream is null while not connected. This exception, like a failed write,
                    // is caught below and only logged, so callers get no error back.
                    if (stream == null)
                        throw new InvalidOperationException("Server " + Name + " is not connected.");
                    message.WriteTo(stream);
                }
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "SendMessage", ex.Message);
            }
        }

        private void Run()
        {
            try
            {
                if (Open())
                    Read();
                else
                {
                    Wait(RETRYDELAY);
                    Raise(ConnectionFailed);
                }
            }
            finally
            {
                // In finally so that the count taken in Connect is released even when Open or Read
                // throws.
                synchronizer.IdleEvent.Signal();
            }
        }

        private bool Open()
        {
            var tcpClient = new TcpClient(EndPoint.AddressFamily);
            try
            {
                // Waiting on ConnectAsync gives the timeout. A refused connection surfaces from
                // Wait wrapped in another exception, hence GetBaseException in the log.
                if (!tcpClient.ConnectAsync(EndPoint.Address, EndPoint.Port).Wait(CONNECTTIMEOUT))
                    throw new TimeoutException("Connecting to " + EndPoint + " timed out.");
            }
            catch (Exception ex)
            {
                tcpClient.Close();
                Log.Write(LogLevel.Warn, LogType.System, this, "Connect", ex.GetBaseException().Message);
                return false;
            }

            // Set under the lock so SendMessage sees client and stream change together.
            lock (sendLock)
            {
                client = tcpClient;
                stream = tcpClient.GetStream();
            }
            return true;
        }

        private void Read()
        {
            // Set before Connected is raised so that its handlers already see the link as up.
            IsConnected = true;
            Raise(Connected);
            try
            {
                var socket = client.Client;
                while (synchronizer.IsWorking() && !IsStopping)
                {
                    // Polls with a timeout of 250 ms, given in microseconds as 250 * 1000, so the
                    // stop conditions are rechecked about four times a second. A connection closed
                    // by the peer also reports readable, and ReadFrom then returns null.
                    if (!socket.Poll(POLLINTERVAL * 1000, SelectMode.SelectRead))
                        continue;

                    // Blocks until a whole frame has arrived.
                    var message = FleetMessage.ReadFrom(stream);
                    if (message == null)
                        break;
                    OnMessage(message);
                }
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Warn, LogType.System, this, "Read", ex.Message);
            }

            // Cleared under the lock, so a concurrent SendMessage either writes before the close
            // or finds the stream null.
            lock (sendLock)
            {
                stream = null;
                client.Close();
                client = null;
            }
            IsConnected = false;
            // After Stop the close was asked for, so only an unexpected drop raises Disconnected.
            if (!IsStopping)
                Raise(Disconnected);
        }

        private void OnMessage(FleetMessage message)
        {
            try
            {
                // Copied to a local so a handler removed on another thread can't leave a null to
                // call.
                var handler = Message;
                if (handler != null && synchronizer.IsWorking())
                    handler(this, message);
            }
            catch (Exception ex)
            {
                // A handler's exception is logged here so that the read loop goes on.
                Log.Write(LogLevel.Error, LogType.System, this, "Message", ex.Message);
            }
        }

        /// <summary>
        /// Raises a link event, unless the owner has stopped working: it may be waiting for this thread to end.
        /// </summary>
        private void Raise(Action<FleetServer> handler)
        {
            try
            {
                if (handler != null && synchronizer.IsWorking())
                    handler(this);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, this, "Raise", ex.Message);
            }
        }

        private void Wait(int milliseconds)
        {
            var end = Environment.TickCount + milliseconds;
            // Sleeps in 250 ms steps so that Stop, or the owner no longer working, cuts the 3000
            // ms retry wait short.
            while (Environment.TickCount < end && synchronizer.IsWorking() && !IsStopping)
            {
                Thread.Sleep(POLLINTERVAL);
            }
        }

        #endregion

        #region Requests

        /// <summary>
        /// Each request is a single send, and a failure is only logged by SendMessage.
        /// </summary>
        public void CreateNetwork(FleetNetwork network)
        {
            SendMessage(new NetworkRequest(FleetCommandType.CreateNetwork, network));
        }

        public void DeleteNetwork(FleetNetwork network)
        {
            SendMessage(new NetworkRequest(FleetCommandType.DeleteNetwork, network));
        }

        public void StartNetwork(FleetNetwork network)
        {
            SendMessage(new NetworkRequest(FleetCommandType.StartNetwork, network));
        }

        public void StopNetwork(FleetNetwork network)
        {
            SendMessage(new NetworkRequest(FleetCommandType.StopNetwork, network));
        }

        public void GetNetworkSettings(FleetNetwork network)
        {
            SendMessage(new NetworkRequest(FleetCommandType.GetNetworkSettings, network));
        }

        /// <summary>
        /// Asks the server for a new network's id and free ports.
        /// </summary>
        public void QueryNetworkSettings(Guid callBackID)
        {
            // The id goes out in a CallBackMessage, and any reply comes back through the Message
            // event.
            SendMessage(new CallBackMessage(FleetCommandType.QueryNetworkSettings, callBackID));
        }

        #endregion
    }
}

/*
 * Integration tests of FleetServer against a real Server that TestClient starts on loopback, one
 * pair per test. Messages arrive on FleetServer's Message event on another thread, and the tests
 * read them through TestClient's queue, which skips whatever does not match. Assertions about
 * order therefore rest on the server sending in the order it handles requests. Waits are bounded
 * by TestClient.Timeout through ManualResetEventSlim or SpinUntil, so a missing message fails the
 * test instead of hanging it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FleetCommon;
using Xunit;

namespace FleetCommon.Tests
{
    /// <summary>
    /// What the manager does through FleetServer, against the FendeTraService stand-in.
    /// </summary>
    public class FleetServerTests
    {
        [Fact]
        public void NetworkListArrivesOnConnect()
        {
            using (var first = new TestClient())
            {
                // The network is made through the first connection, so the server already holds
                // one network when the second connects.
                var created = first.CreateNetwork("Alpha");

                var connected = new ManualResetEventSlim();
                var second = new FleetServer(first.Synchronizer, "second", first.Fleet.EndPoint);
                FleetData list = null;
                second.Connected += server => connected.Set();
                // Because `as` binds tighter than `??`, this keeps only the first FleetData. Later
                // messages cannot replace it, so the checks below see the list sent on connecting.
                second.Message += (server, message) => list = list ?? message as FleetData;
                second.Connect();

                Assert.True(connected.Wait(TestClient.Timeout));
                // The list is awaited separately from Connected, since the two are checked as
                // independent events.
                Assert.True(SpinWait.SpinUntil(() => list != null, TestClient.Timeout));
                Assert.True(second.IsConnected);
                Assert.Equal(FleetDataType.NetworkList, list.DataType);
                // The first byte of a FleetData is its operation. The list sent on connect carries
                // Clear, and Read then takes one network record after it.
                Assert.Equal(DataOpType.Clear, (DataOpType)list.ReadByte());
                var network = new FleetNetwork();
                list.Read(network, DataOpType.Clear);
                Assert.Equal(created.ID, network.ID);
                Assert.Equal("Alpha", network.Name);
                // Position equal to Length shows the list held exactly the one network created,
                // with nothing after it.
                Assert.Equal(list.Length, list.Position);
                // TestClient disposes only its own FleetServer, so the second one is stopped here.
                second.Stop();
            }
        }

        [Fact]
        public void NewNetworkIsOfferedFreePortsAndAdded()
        {
            using (var client = new TestClient())
            {
                var first = client.CreateNetwork("Alpha");
                var second = client.CreateNetwork("Beta");

                Assert.Equal("Beta", second.Name);
                Assert.NotEqual(first.ID, second.ID);
                // A newly added network is not running until StartNetwork is sent for it.
                Assert.False(second.IsRunning);
                // Each offer moves one past the previous network's ports. If Alpha was offered
                // command port P, Beta is offered P + 1, and the same holds for the audio and
                // video ports.
                Assert.Equal(first.CommandPort + 1, second.CommandPort);
                Assert.Equal(first.AudioPort + 1, second.AudioPort);
                Assert.Equal(first.VideoPort + 1, second.VideoPort);
            }
        }

        [Fact]
        public void StartAndStopAreBroadcastAsChanges()
        {
            using (var client = new TestClient())
            {
                var network = client.CreateNetwork("Alpha");

                // Start and stop come back as Change broadcasts carrying the whole network, which
                // NextNetwork reads.
                client.Fleet.StartNetwork(network);
                Assert.True(client.NextNetwork(DataOpType.Change).IsRunning);
                client.Fleet.StopNetwork(network);
                Assert.False(client.NextNetwork(DataOpType.Change).IsRunning);
            }
        }

        [Fact]
        public void StartOnAPortInUseAnswersAnError()
        {
            using (var client = new TestClient())
            using (var blocker = new TestListener())
            {
                // This skips TestClient.CreateNetwork and its offer, so the command port is one
                // that TestListener already holds bound.
                client.Fleet.CreateNetwork(new FleetNetwork { ID = Guid.NewGuid(), Name = "Busy", CommandPort = blocker.Port });
                var network = client.NextNetwork(DataOpType.Add);

                // The failed bind reaches the client as an Error SimpleMessage naming the port,
                // not as an exception from StartNetwork.
                client.Fleet.StartNetwork(network);

                var error = client.Next<SimpleMessage>();
                Assert.Equal(LogLevel.Error, error.LogLevel);
                Assert.Contains(blocker.Port.ToString(), error.Message);
            }
        }

        [Fact]
        public void DeleteIsBroadcast()
        {
            using (var client = new TestClient())
            {
                var network = client.CreateNetwork("Alpha");

                client.Fleet.DeleteNetwork(network);

                Assert.Equal(network.ID, client.NextNetwork(DataOpType.Delete).ID);
                // Once the network is deleted, asking for its settings is answered with an Error
                // message.
                client.Fleet.GetNetworkSettings(network);
                Assert.Equal(LogLevel.Error, client.Next<SimpleMessage>().LogLevel);
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            using (var client = new TestClient())
            {
                var network = client.CreateNetwork("Alpha");
                client.Fleet.GetNetworkSettings(network);
                var settings = client.NextData<NetworkSettings>(FleetDataType.NetworkSettings);
                Assert.Equal(network.ID, settings.NetworkID);
                Assert.Empty(settings.Users);

                // A fresh network's settings start with no users, and the Groups and Statuses
                // collections are filled in place.
                var user = new NetworkUser { ID = Guid.NewGuid(), Login = "ann", Password = "secret", Name = "Ann" };
                settings.Users.Add(user);
                settings.Groups.Add(new NetworkGroup { ID = Guid.NewGuid(), GroupType = FleetGroupType.Custom, Name = "Drivers", Users = { user.ID } });
                // The unchecked cast is needed because 0xFFFF0000 is larger than int.MaxValue. As
                // an int it is -65536, and that same value must come back after saving.
                settings.Statuses.Add(new NetworkStatus { ID = Guid.NewGuid(), Name = "Busy", Number = 2, Color = unchecked((int)0xFFFF0000) });
                network.Name = "Renamed";
                // The request carries both the renamed network and the settings. The rename
                // returns as a Change broadcast, and the settings are checked by reading them
                // back.
                client.Fleet.SendMessage(new NetworkSetSettingsRequest(network, settings));
                Assert.Equal("Renamed", client.NextNetwork(DataOpType.Change).Name);

                client.Fleet.GetNetworkSettings(network);
                var saved = client.NextData<NetworkSettings>(FleetDataType.NetworkSettings);
                Assert.Equal("secret", saved.Users.Single().Password);
                // A group keeps its members as user IDs, so the single user's ID must be the only
                // member returned.
                Assert.Equal(new[] { user.ID }, saved.Groups.Single().Users);
                Assert.Equal("Drivers", saved.Groups.Single().Name);
                Assert.Equal(unchecked((int)0xFFFF0000), saved.Statuses.Single().Color);
                Assert.Equal(2, saved.Statuses.Single().Number);
            }
        }

        [Fact]
        public void DeviceJoinsTheNetworkAndItsLinesAreLogged()
        {
            using (var client = new TestClient())
            {
                var network = client.CreateNetwork("Alpha");
                client.Fleet.StartNetwork(network);
                // This consumes the Change caused by starting, so the next Change read is the one
                // caused by the device.
                client.NextNetwork(DataOpType.Change);

                using (var device = new TcpClient())
                {
                    device.Connect(IPAddress.Loopback, network.CommandPort);
                    var writer = new StreamWriter(device.GetStream()) { AutoFlush = true };
                    // The device's first line is taken as its manufacturer, and the device is
                    // counted on the network.
                    writer.WriteLine("Acme Radio");
                    Assert.Equal(1, client.NextNetwork(DataOpType.Change).DeviceCount);
                    client.Fleet.GetNetworkSettings(network);
                    Assert.Equal("Acme Radio", client.NextData<NetworkSettings>(FleetDataType.NetworkSettings).Devices.Single().Manufacturer);

                    writer.WriteLine("GPS 59.3 18.0");
                    // A line beginning "GPS" is logged to the client with the rest of the line as
                    // its text and the network's name.
                    var log = client.Next<Log2ClientMessage>(message => message.LogType == LogType.GPS);
                    Assert.Equal("59.3 18.0", log.Message);
                    Assert.Equal("Alpha", log.network);
                }
                // Disposing the TcpClient closes the connection, and the server broadcasts the
                // network again with the count back at 0.
                Assert.Equal(0, client.NextNetwork(DataOpType.Change).DeviceCount);
            }
        }

        [Fact]
        public void CallBackIsEchoedAfterWhatCameBefore()
        {
            using (var client = new TestClient())
            {
                var network = client.CreateNetwork("Alpha");
                var id = Guid.NewGuid();

                client.Fleet.DeleteNetwork(network);
                client.Fleet.SendMessage(new CallBackMessage(id));

                // Of the two kinds, the delete's FleetData must come first. This shows the
                // callback is answered only after the request sent before it.
                var echo = client.Next<FleetMessage>(message => message is CallBackMessage || message is FleetData);
                Assert.IsType<FleetData>(echo);
                Assert.Equal(id, client.Next<CallBackMessage>().CallBackID);
            }
        }

        [Fact]
        public void ConnectionFailsWhereNothingListens()
        {
            int port;
            // Binding and then releasing a listener gives a loopback port with nothing on it when
            // Connect runs.
            using (var listener = new TestListener())
                port = listener.Port;
            var failed = new ManualResetEventSlim();
            // Without a TestClient, the server gets its own Synchronizer with an IdleEvent
            // starting at 1, as TestClient builds one.
            var server = new FleetServer(new Synchronizer { IdleEvent = new CountdownEvent(1) }, "none", new IPEndPoint(IPAddress.Loopback, port));
            server.ConnectionFailed += s => failed.Set();

            server.Connect();

            Assert.True(failed.Wait(TestClient.Timeout));
            Assert.False(server.IsConnected);
        }

        [Fact]
        public void StopEndsTheLinkWithoutReconnecting()
        {
            using (var client = new TestClient())
            {
                var reconnects = 0;
                // This handler reconnects unless the server is stopping, and it counts every call.
                // A count of 0 therefore means neither event fired.
                Action<FleetServer> tryConnect = server =>
                {
                    if (!server.IsStopping)
                        server.Connect();
                    reconnects++;
                };
                client.Fleet.Disconnected += tryConnect;
                client.Fleet.ConnectionFailed += tryConnect;

                client.Fleet.Stop();

                Assert.True(client.Fleet.IsStopping);
                // The test takes IdleEvent being back at 1 as the link's work having ended.
                Assert.True(SpinWait.SpinUntil(() => client.Synchronizer.IdleEvent.CurrentCount == 1, TestClient.Timeout));
                Assert.False(client.Fleet.IsConnected);
                Assert.Equal(0, reconnects);
            }
        }

        [Fact]
        public void ThreadsEndWhenTheOwnerStopsWorking()
        {
            var working = true;
            // IsWorking reads the local flag, so the test can switch the owner off while the
            // connection is running.
            var synchronizer = new TestSynchronizer(() => working) { IdleEvent = new CountdownEvent(1) };
            using (var client = new TestClient())
            {
                var server = new FleetServer(synchronizer, "closing", client.Fleet.EndPoint);
                var connected = new ManualResetEventSlim();
                var listed = new ManualResetEventSlim();
                var disconnected = false;
                var late = false;
                server.Connected += s => connected.Set();
                server.Disconnected += s => disconnected = true;
                // late is set if any message is delivered after working has become false.
                server.Message += (s, message) => { late |= !working; listed.Set(); };
                server.Connect();
                Assert.True(connected.Wait(TestClient.Timeout));
                Assert.True(listed.Wait(TestClient.Timeout));

                working = false;
                // This broadcast goes out after the switch, so a message reaches the second
                // connection while its owner is no longer working.
                client.Fleet.CreateNetwork(new FleetNetwork { ID = Guid.NewGuid(), Name = "Broadcast while closing" });
                client.NextNetwork(DataOpType.Add);
                // Signal removes the initial count of 1. Wait returns only at zero, so any count
                // still held by the connection must be released first.
                synchronizer.IdleEvent.Signal();

                Assert.True(synchronizer.IdleEvent.Wait(TestClient.Timeout));
                Assert.False(server.IsConnected);
                Assert.False(disconnected);
                // With the owner off, the connection ends without raising Disconnected and without
                // delivering the late broadcast.
                Assert.False(late);
            }
        }
    }
}

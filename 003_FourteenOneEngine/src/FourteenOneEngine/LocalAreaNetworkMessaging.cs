/*
 * Runs local network peer discovery and match state exchange on three background threads started
 * by the constructor. While advertising is on, this instance broadcasts a serialized interest
 * record over UDP every ten seconds. The discovery loop keeps a dictionary, keyed by sender IP, of
 * the peers that announced interest, and removes a peer when it broadcasts end of interest. Match
 * states go out over one short TCP connection per known peer and come in through a listener that
 * runs only while this instance advertises. Shared flags set by the public start and stop methods
 * steer the loops, and results and errors surface as events, mostly posted to the dispatcher
 * captured at construction.
 */
using FourteenOneEngine.Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;

namespace FourteenOneEngine
{
    public class LocalAreaNetworkMessaging
    {
        /// <summary>
        /// Pause of the interest advertiser while advertising is turned off
        /// </summary>
        public const int OFF_INTEREST_ADVERTISER_PAUSE_MS = 500;

        /// <summary>
        /// Pause between two interest advertisements
        /// </summary>
        public const int INTEREST_ADVERTISEMENT_PAUSE_MS = 10000;

        /// <summary>
        /// Pause of the discovery listener while discovery is turned off
        /// </summary>
        public const int OFF_DISCOVERY_LISTENER_PAUSE_MS = 500;

        /// <summary>
        /// Pause of the match state listener while it is turned off
        /// </summary>
        public const int OFF_MATCH_STATE_LISTENER_PAUSE_MS = 500;

        /// <summary>
        /// UDP broadcast port for the interest advertisement and local subnet discovery functionality
        /// </summary>
        public const int DISCOVERY_PORT = 8889;

        /// <summary>
        /// TCP point to point port for the match event dispatching functionality
        /// </summary>
        public const int DATA_PORT = 8888;

        /// <summary>
        /// 1Kb buffer should be fine
        /// </summary>
        public const int MATCH_STATE_BUFFER_SIZE = 1024;

        /// <summary>
        /// The main thread dispatcher
        /// </summary>
        private Dispatcher _mainDispatcher;

        /// <summary>
        /// Instance of serializer
        /// </summary>
        private BinarySerializer _binSerializer;

        private ConcurrentDictionary<string, InterestInfo> _discoveryInfoDict;

        /// <summary>
        /// Each worker loop ends when _shuttingDown is set or on an exception outside its inner
        /// handlers; the thread is not restarted, so that feature stays off for this instance.
        /// </summary>
        private Thread _interestAdvertiserThread;

        private Thread _discoveryInfoListenerThread;

        private Thread _matchStateListenerThread;

        /// <summary>
        /// If true, we are advertising interest in match management
        /// </summary>
        private bool _doAdvertiseInterest;

        /// <summary>
        /// If true, we are listening for interest advertising
        /// </summary>
        private bool _doDiscover;

        /// <summary>
        /// If true, we are shutting down
        /// </summary>
        private bool _shuttingDown;

        /// <summary>
        /// The turned-on and turned-off events fire synchronously on the thread calling the start
        /// or stop method; every other event is posted through _mainDispatcher from a worker thread
        /// or task.
        /// </summary>
        public event Action DiscoveryUdpServiceCreating;
        public event Action DiscoveryTurnedOn;
        public event Action DiscoveryTurnedOff;

        public event Action MatchStateListenerTcpListenerCreating;

        public event Action InterestAdvertisingTurnedOn;
        public event Action InterestAdvertisingTurnedOff;
        public event Action EndOfInterestAdvertised;
        public event Action<InterestInfo> NewRemoteInterestDiscovered;
        public event Action<InterestInfo> RemoteInterestHasEnded;
        public event Action<InterestInfo> InterestBroadcasted;
        public event Action<MatchState, InterestInfo> MatchStateSent;
        public event Action<MatchState> MatchStateReceived;

        public event Action DiscoveryError;
        public event Action InterestAdvertisingError;
        public event Action EndOfInterestAdvertisingError;

        /// <summary>
        /// MatchStateSendingError carries the target IP text. MatchStateReceivingError carries
        /// "address/family" of the sender and the match id, and parts of either may be null.
        /// </summary>
        public event Action<string> MatchStateSendingError;
        public event Action<string, string> MatchStateReceivingError;

        public event Action MatchStateListenerError;

        /// <summary>
        /// Counts remote peers currently listed; broadcasts from this host's first IPv4 address are
        /// filtered out in RunDiscovery, so that address is not counted.
        /// </summary>
        public int InterestsCount { get { return _discoveryInfoDict.Count; } }

        /// <summary>
        /// The threads start immediately but stay idle, polling every 500 ms, until
        /// StartAdvertisingInterest or StartDiscovery sets a flag.
        /// </summary>
        public LocalAreaNetworkMessaging()
        {
            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.CTOR: started");
            
            // Captures the dispatcher of the constructing thread, so posted events are handled
            // there; construct the instance on the UI thread if handlers touch the UI.
            _mainDispatcher = Dispatcher.CurrentDispatcher;

            _binSerializer = new BinarySerializer();
            _discoveryInfoDict = new ConcurrentDictionary<string, InterestInfo>();

            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.CTOR: Creating interest advertising thread");
            // Interest advertising thread
            _interestAdvertiserThread = new Thread(RunInterestAdvertising);
            // Background threads do not keep the process alive when the application exits.
            _interestAdvertiserThread.IsBackground = true;
            _interestAdvertiserThread.Start();

            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.CTOR: Creating discovery thread");
            // Discovery listening thread
            _discoveryInfoListenerThread = new Thread(RunDiscovery);
            _discoveryInfoListenerThread.IsBackground = true;
            _discoveryInfoListenerThread.Start();

            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.CTOR: Match state listener thread");
            // Match state listening thread
            _matchStateListenerThread = new Thread(RunMatchStateListener);
            _matchStateListenerThread.IsBackground = true;
            _matchStateListenerThread.Start();

            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.CTOR: ended");
        }

        /// <summary>
        /// Starts advertising our interest in match management
        /// </summary>
        public void StartAdvertisingInterest()
        {
            InterestAdvertisingTurnedOn?.Invoke();
            // The advertiser notices the flag within one 500 ms idle pause. The match state
            // listener follows the same flag, so turning advertising on also starts accepting
            // match states.
            _doAdvertiseInterest = true;
            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.StartAdvertisingInterest: Interest advertising turned on");
        }

        /// <summary>
        /// Stops advertising our interest in match management
        /// </summary>
        public void StopAdvertisingInterest()
        {
            InterestAdvertisingTurnedOff?.Invoke();
            _doAdvertiseInterest = false;
            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.StopAdvertisingInterest: Interest advertising turned off");
            // The end-of-interest broadcast goes out right away on the caller's thread, so peers
            // drop this instance without waiting. The listener stays blocked in AcceptTcpClient
            // until the next connection.
            AdvertiseEndOfInterest();
        }

        private void RunInterestAdvertising()
        {
            UdpClient udpClient = null;

            try
            {
                while (!_shuttingDown)
                {
                    if (_doAdvertiseInterest)
                    {
                        InterestInfo discoveryInfo = new InterestInfo();
                        discoveryInfo.IsInterested = true;
                        discoveryInfo.CreationTime = DateTime.Now;
                        byte[] requestData = _binSerializer.SerializeDiscoveryInfo(discoveryInfo);

                        udpClient = new UdpClient(AddressFamily.InterNetwork);
                        IPEndPoint directedEndPoint = new IPEndPoint(IPAddress.Broadcast, DISCOVERY_PORT);
                        try
                        {
                            udpClient.Send(requestData, requestData.Length, directedEndPoint);
                        }
                        catch (Exception ex)
                        {
                            // One failed announcement is only logged, the next one follows after the usual pause
                            System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.RunInterestAdvertising: Interest not advertised on exception: {0}{1}", Environment.NewLine, ex.ToString()));
                            udpClient.Close();
                            Thread.Sleep(INTEREST_ADVERTISEMENT_PAUSE_MS);
                            continue;
                        }
                        udpClient.Close();
                        // Posted only after a successful send, carrying the record that was
                        // broadcast.
                        _mainDispatcher.BeginInvoke(new Action(() => { InterestBroadcasted?.Invoke(discoveryInfo); }));
                        System.Diagnostics.Trace.WriteLine(string.Format("{0}.{1}: Advertised interest at {2}", nameof(LocalAreaNetworkMessaging), nameof(RunInterestAdvertising), discoveryInfo.CreationTime));
                        Thread.Sleep(INTEREST_ADVERTISEMENT_PAUSE_MS);
                    }
                    else
                    {
                        Thread.Sleep(OFF_INTEREST_ADVERTISER_PAUSE_MS);
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything thrown outside the per-send try, such as by serialization or by
                // creating the client, ends the advertiser thread and raises
                // InterestAdvertisingError.
                System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.RunInterestAdvertising: Interest advertising ended on exception: {0}{1}", Environment.NewLine, ex.ToString()));
                _mainDispatcher.BeginInvoke(new Action(() => { InterestAdvertisingError?.Invoke(); }));
            }
            finally
            {
                if(udpClient != null)
                    udpClient.Close();
            }
        }

        /// <summary>
        /// Advertises that we lost interest in match management
        /// </summary>
        private void AdvertiseEndOfInterest()
        {
            UdpClient udpClient = null;

            try
            {
                // Sends a single record with IsInterested false. Peers that listed this host
                // remove the entry and raise RemoteInterestHasEnded. A failure is logged and
                // reported through EndOfInterestAdvertisingError and is not retried.
                InterestInfo discoveryInfo = new InterestInfo();
                discoveryInfo.IsInterested = false;
                discoveryInfo.CreationTime = DateTime.Now;
                byte[] requestData = _binSerializer.SerializeDiscoveryInfo(discoveryInfo);

                udpClient = new UdpClient(AddressFamily.InterNetwork);
                IPEndPoint directedEndPoint = new IPEndPoint(IPAddress.Broadcast, DISCOVERY_PORT);
                udpClient.Send(requestData, requestData.Length, directedEndPoint);
                udpClient.Close();
                _mainDispatcher.BeginInvoke(new Action(() => { EndOfInterestAdvertised?.Invoke(); }));
                System.Diagnostics.Trace.WriteLine(string.Format("{0}.{1}: End of interest advertised at {2}", nameof(LocalAreaNetworkMessaging), nameof(AdvertiseEndOfInterest), discoveryInfo.CreationTime));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.AdvertiseEndOfInterest: End of interest caused exception: {0}{1}", Environment.NewLine, ex.ToString()));
                _mainDispatcher.BeginInvoke(new Action(() => { EndOfInterestAdvertisingError?.Invoke(); }));
            }
            finally
            {
                if (udpClient != null)
                    udpClient.Close();
            }
        }

        /// <summary>
        /// Starts discovering other clients that advertise interest in match management
        /// </summary>
        public void StartDiscovery()
        {
            DiscoveryTurnedOn?.Invoke();
            // The discovery thread notices the flag within 500 ms and opens its UDP socket on
            // first use.
            _doDiscover = true;
            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.StartDiscovery: Discovery turned on");
        }

        /// <summary>
        /// Ends discovering other clients that advertise interest in match management
        /// </summary>
        public void EndDiscovery()
        {
            DiscoveryTurnedOff?.Invoke();
            // The socket is not closed here; the discovery thread stays blocked in Receive until
            // the next datagram, which the second flag check then drops.
            _doDiscover = false;
            System.Diagnostics.Trace.WriteLine("LocalAreaNetworkMessaging.EndDiscovery: Discovery turned off");
        }

        private void RunDiscovery()
        {
            UdpClient udpClient = null; 

            try
            {
                while (!_shuttingDown)
                {
                    if (_doDiscover)
                    {
                        // Created on the first pass with discovery on and kept bound to
                        // DISCOVERY_PORT until the loop ends, so turning discovery off and on
                        // reuses the same socket.
                        if (udpClient == null)
                        {
                            _mainDispatcher.BeginInvoke(new Action(() => { DiscoveryUdpServiceCreating?.Invoke(); }));
                            udpClient = new UdpClient(DISCOVERY_PORT, AddressFamily.InterNetwork);
                        }
                        IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, DISCOVERY_PORT);                    
                        // Blocks until a datagram arrives; endPoint is overwritten with the
                        // sender's address.
                        byte[] requestData = udpClient.Receive(ref endPoint);

                        // Checked again because discovery may have been turned off while Receive
                        // was blocked; such a datagram is dropped.
                        if (_doDiscover)
                        {                           
                            InterestInfo info;
                            try
                            {
                                info = _binSerializer.DeserializeDiscoveryInfo(requestData);
                            }
                            catch (Exception ex)
                            {
                                // A datagram that is no interest info is only logged and skipped
                                System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.RunDiscovery: Datagram skipped on exception: {0}{1}", Environment.NewLine, ex.ToString()));
                                continue;
                            }
                            // The sender address comes from the socket, not from the payload, and
                            // becomes the dictionary key.
                            info.IpAddfressFrom = endPoint.Address;

                            // Datagrams from this host's first IPv4 address are ignored, so its
                            // own broadcasts do not list it as a peer.
                            if (!Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork).Equals(info.IpAddfressFrom))
                            {
                                if (info.IsInterested)
                                {
                                    // Only the first interested datagram from an address adds the
                                    // peer and raises NewRemoteInterestDiscovered. The repeats
                                    // every 10 s are ignored, so the stored CreationTime stays
                                    // that of the first one.
                                    if (!_discoveryInfoDict.ContainsKey(info.IpAddfressFrom.ToString()))
                                    {
                                        _discoveryInfoDict.AddOrUpdate(info.IpAddfressFrom.ToString(), info, (guid, old) => { return info; });
                                        _mainDispatcher.BeginInvoke(new Action(() => { NewRemoteInterestDiscovered?.Invoke(info); }));
                                    }
                                }
                                else
                                {
                                    // The event fires only if the peer was listed, so repeated or
                                    // unknown end-of-interest records are silent.
                                    if (_discoveryInfoDict.TryRemove(info.IpAddfressFrom.ToString(), out InterestInfo ignored))
                                    {
                                        _mainDispatcher.BeginInvoke(new Action(() => { RemoteInterestHasEnded?.Invoke(info); }));
                                    }
                                }
                                System.Diagnostics.Trace.WriteLine(string.Format("{0}.{1}: Received interest info from '{2}' at {3:hh:mm:ss.fff tt}. Intrested: {4}. Object created at {5:hh:mm:ss.fff tt}.", nameof(LocalAreaNetworkMessaging), nameof(RunDiscovery), info.IpAddfressFrom, DateTime.Now, info.IsInterested, info.CreationTime));
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(OFF_DISCOVERY_LISTENER_PAUSE_MS);
                    }

                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as the port already being bound or the host name not
                // resolving, ends discovery for this instance and raises DiscoveryError.
                System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.RunDiscovery: Discovery ended on exception: {0}{1}", Environment.NewLine, ex.ToString()));
                _mainDispatcher.BeginInvoke(new Action(() => { DiscoveryError?.Invoke(); }));
            }
            finally
            {
                if(udpClient != null)
                    udpClient.Close();
            }
        }

        /// <summary>
        /// Sends the match state to all the clients that advertised their interest in match management
        /// </summary>
        /// <param name="state">The state to send</param>
        public void SendMatchState(MatchState state, InterestInfo interestInfo = null)
        {
            // Returns at once, and serialization and sending run on the thread pool. The peer list
            // is a snapshot taken when the outer task runs. Each peer gets its own task, so sends
            // run in parallel and their sent or error events can arrive in any order.
            System.Threading.Tasks.Task.Run(() =>
            {
                byte[] requestData = _binSerializer.SerializeMatchState(state);
                foreach (InterestInfo item in _discoveryInfoDict.Values.ToList())
                {
                    InterestInfo localClosureItem = item;

                    // When interestInfo is given, only the entry equal to it under == receives the
                    // state; tasks for the other peers still start and do nothing.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // make sure we are sending to the requested IP
                        if (interestInfo == null || (interestInfo == localClosureItem))
                        {
                            TcpClient client = null;
                            try
                            {
                                IPEndPoint targetAddress = new IPEndPoint(localClosureItem.IpAddfressFrom, DATA_PORT);
                                client = new TcpClient(AddressFamily.InterNetwork);
                                // One connection per send: connect, send the whole buffer, close.
                                // The receiver reads until the connection closes, so closing marks
                                // the end of the message.
                                client.Connect(targetAddress);
                                int bytesSent = client.Client.Send(requestData, requestData.Length, SocketFlags.None);
                                client.Close();
                                System.Diagnostics.Trace.WriteLine(string.Format("{0}.{1}: Sent match state '{2}' at {3} to {4}. Size: {5} bytes. Sent: {6} bytes.", nameof(LocalAreaNetworkMessaging), nameof(SendMatchState), state.Match_Unique_Id, DateTime.Now.ToString("hh:mm:ss.fff tt"), localClosureItem.IpAddfressFrom, requestData.Length, bytesSent));
                                _mainDispatcher.BeginInvoke(new Action(() => { MatchStateSent?.Invoke(state, localClosureItem); }));
                            }
                            catch (Exception ex)
                            {
                                // A failure toward one peer is reported with that peer's IP text
                                // and does not affect the others; the peer stays in the
                                // dictionary.
                                System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.SendMatchState: Exception on sending match state: {0}{1}", Environment.NewLine, ex.ToString()));
                                _mainDispatcher.BeginInvoke(new Action(() => { MatchStateSendingError?.Invoke(localClosureItem.IpAddfressFrom.ToString()); }));
                            }
                            finally
                            {
                                if (client != null)
                                    client.Close();
                            }
                        }
                    }
                    );
                }
            }
            );
        }

        /// <summary>
        /// Configures us to receive match states from other clients
        /// </summary>
        public void RunMatchStateListener()
        {
            TcpListener tcpListener = null;
            // Reused across connections; only the first bytesRead bytes of each read are
            // meaningful.
            byte[] buffer = new byte[MATCH_STATE_BUFFER_SIZE];
            // Kept outside the per-connection try so the catch can report which sender and match
            // failed; cleared after each successful receive.
            string remoteIpAddress = null;
            string remoteIpAddressFamily = null;
            string matchId = null;

            try
            {
                while (!_shuttingDown)
                {
                    // Accepts only while interest advertising is on, so an instance that does not
                    // advertise receives no match states.
                    if (_doAdvertiseInterest)
                    {
                        if (tcpListener == null)
                        {
                            _mainDispatcher.BeginInvoke(new Action(() => { MatchStateListenerTcpListenerCreating?.Invoke(); }));
                            // Created once and bound to this host's first IPv4 address on
                            // DATA_PORT. It is not stopped when advertising turns off, so the port
                            // stays held until the loop ends.
                            tcpListener = new TcpListener(Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork), DATA_PORT);
                            tcpListener.Start();
                        }

                        TcpClient client = null;
                        try
                        {
                            // Blocks until a peer connects. If advertising was turned off
                            // meanwhile, the finally below closes the connection unread.
                            client = tcpListener.AcceptTcpClient();
                            remoteIpAddress = (client.Client.RemoteEndPoint as IPEndPoint)?.Address.ToString();
                            remoteIpAddressFamily = (client.Client.RemoteEndPoint as IPEndPoint)?.AddressFamily.ToString();
                            if (_doAdvertiseInterest)
                            {
                                NetworkStream netStream = client.GetStream();
                                List<byte> incomingData = new List<byte>(10240);
                                int bytesRead;
                                // Reads until the sender closes the connection and Read returns 0.
                                while ((bytesRead = netStream.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    // if whole buffer is full, it means we are updated to move on to the next buffer..
                                    // otherwise, we have a special case of data content being (buffer - 1) bytes, which is 
                                    // where just using the full size of the buffer won't work b/c it traps read method
                                    if (bytesRead == MATCH_STATE_BUFFER_SIZE)
                                        incomingData.AddRange(buffer);
                                    else
                                    {
                                        for (int i=0; i < bytesRead; i++)
                                            incomingData.Add(buffer[i]);
                                    }
                                }
                                // Example: reads of 1024, 1024 and 452 bytes give a 2500-byte
                                // array here; how the stream splits the data varies.
                                byte[] dataToProcess = incomingData.ToArray();
                                MatchState state = _binSerializer.DeserializeMatchState(dataToProcess);
                                // The match id is filled only after parsing succeeds, so a
                                // malformed or truncated payload throws above and is reported
                                // without it.
                                matchId = state.Match_Unique_Id;
                                client.Close();
                                System.Diagnostics.Trace.WriteLine(string.Format("{0}.{1}: Received match state '{2}' from  {3}/{4} at {5}. Size: {6} bytes.", nameof(LocalAreaNetworkMessaging), nameof(RunMatchStateListener), state.Match_Unique_Id, remoteIpAddress, remoteIpAddressFamily, DateTime.Now.ToString("hh:mm:ss.fff tt"), dataToProcess.Length));
                                _mainDispatcher.BeginInvoke(new Action(() => { MatchStateReceived?.Invoke(state); }));
                                remoteIpAddress = null;
                                remoteIpAddressFamily = null;
                                matchId = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed connection only skips that state, and the listener goes on
                            // accepting.
                            System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.RunMatchStateListener: Exception on receiving match state: {0}{1}", Environment.NewLine, ex.ToString()));
                            _mainDispatcher.BeginInvoke(new Action(() => { MatchStateReceivingError?.Invoke(remoteIpAddress + "/" + remoteIpAddressFamily, matchId); }));
                        }
                        finally
                        {
                            if (client != null)
                                client.Close();
                        }
                    }
                    else
                    {
                        Thread.Sleep(OFF_MATCH_STATE_LISTENER_PAUSE_MS);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside a single connection, such as the data port already in use or no
                // IPv4 address for the host, end the listener for this instance.
                System.Diagnostics.Trace.WriteLine(string.Format("LocalAreaNetworkMessaging.RunMatchStateListener: Match state listener ended on exception: {0}{1}", Environment.NewLine, ex.ToString()));
                _mainDispatcher.BeginInvoke(new Action(() => { MatchStateListenerError?.Invoke(); }));
            }
            finally
            {
                if (tcpListener != null)
                    tcpListener.Stop();
            }
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~LocalAreaNetworkMessaging()
        {
            // When the finalizer runs, these flags stop any loop that is not blocked at its next
            // check. A last end-of-interest broadcast tells peers to drop this host.
            _doAdvertiseInterest = false;
            _shuttingDown = true;
            AdvertiseEndOfInterest();
        }

    }
}

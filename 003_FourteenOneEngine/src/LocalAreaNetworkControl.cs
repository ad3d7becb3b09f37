/*
 * Runs three background threads that find peers on the local network and receive messages from
 * them. One thread broadcasts a UDP interest packet to port 8889 every ten seconds while a session
 * is started. A second thread listens on port 8889 while the server search is enabled and keeps a
 * dictionary of neighbours keyed by sender IP string, adding them on a positive interest and
 * removing them on a negative one. A third thread accepts TCP connections on port 8888 while a
 * session is started and reads each connection to its end as one message packet. Start, Stop,
 * StartServerSearch and StopServerSearch only flip the flags these loops poll, and the loops run
 * until _isApplicationClosing is set. Log entries are posted with BeginInvoke to the dispatcher of
 * the thread that constructed the object.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;
using FourteenOneEngine.Serialization;
using ServiceLocator = FourteenOnePresentation.ServiceLocator;

public sealed partial class LocalAreaNetworkControl
{
    /// <summary>
    /// Creates the serializer and the neighbour dictionary before starting the threads, because
    /// each thread may read them as soon as it runs. The threads are background threads, so they do
    /// not keep the process alive.
    /// </summary>
    public LocalAreaNetworkControl()
    {
        Trace.WriteLine(string.Format("[At {0}: LocalAreaNetworkControl()] ENTER", DateTime.Now));

        // Captured here so that worker threads can post log entries back to the thread that
        // constructed this control.
        _dispatcher = Dispatcher.CurrentDispatcher;

        _incommingDataSerializer = new IncommingDataSerializer();

        _udpNeighbourhoodDictionary =
            new ConcurrentDictionary<string, InterestInfo>();

        Trace.WriteLine(string.Format("[At {0}: LocalAreaNetworkControl()] 1 > Creating the search-client.", DateTime.Now));
        _searchClient = new Thread(new ThreadStart(ConductClientSearch));
        _searchClient.IsBackground = true;
        _searchClient.Start();

        Trace.WriteLine(string.Format("[At {0}: LocalAreaNetworkControl()] 2 > Creating the search-server.", DateTime.Now));
        _searchServer = new Thread(new ThreadStart(ConductServerSearch));
        _searchServer.IsBackground = true;
        _searchServer.Start();

        Trace.WriteLine(string.Format("[At {0}: LocalAreaNetworkControl()] 3 > Creating the listen-server.", DateTime.Now));
        _listenServer = new Thread(new ThreadStart(ConductListenServer));
        _listenServer.IsBackground = true;
        _listenServer.Start();

        Trace.WriteLine(string.Format("[At {0}: LocalAreaNetworkControl()] EXIT", DateTime.Now));
    }

    /// <summary>
    /// Invokes the session-started callback before setting the flag, so the client search and
    /// listen server loops begin sending or accepting only after the callback returns. They notice
    /// the flag on their next 500 ms poll.
    /// </summary>
    public void Start()
    {
        if (_sessionStartedDelegate != null)
        {
            _sessionStartedDelegate();
        }

        _isSessionStarted = true;

        Trace.WriteLine(string.Format("[At {0}: Start()] EXIT. Both client and server enabled.",
            DateTime.Now));
    }

    /// <summary>
    /// Clears the session flag after the ended callback, then broadcasts one negative interest so
    /// peers remove this machine from their neighbour dictionaries. A listen server already blocked
    /// in AcceptTcpClient still accepts one more connection, but it closes that connection unread
    /// because it rechecks the flag.
    /// </summary>
    public void Stop()
    {
        if (_sessionEndedDelegate != null)
        {
            _sessionEndedDelegate();
        }

        _isSessionStarted = false;

        Trace.WriteLine(string.Format("[At {0}: Stop()] EXIT. Both client and server disabled.",
            DateTime.Now));

        BroadcastNegativeInterest();
    }

    /// <summary>
    /// Broadcast a bye message to let neighbours know this system exists no longer in the local area network
    /// </summary>
    private void BroadcastNegativeInterest()
    {
        // Declared outside the try so the finally block can close it whether the send succeeded or
        // threw.
        UdpClient udpClientRequest = null;

        try
        {
            InterestInfo interestInfo =
                new InterestInfo();

            // Broadcast a "negative" interest to say: "bye-bye!"
            interestInfo.Interested = false;

            interestInfo.CreatedOn = DateTime.Now;

            // Uses the same PreparePacket as the periodic announcements, so ConductServerSearch
            // reads it with ReadPacket and sees Interested set to false.
            var interestInfoByteArray = _incommingDataSerializer.PreparePacket(interestInfo);

            udpClientRequest =
                new UdpClient(AddressFamily.InterNetwork);

            // The limited broadcast address on port 8889, which ConductServerSearch binds, reaches
            // every listening peer on the subnet.
            var endpointBroadcastRequest =
                new IPEndPoint(IPAddress.Broadcast, 8889);

            udpClientRequest.Send(interestInfoByteArray, interestInfoByteArray.Length, endpointBroadcastRequest);

            // Closed here and again in finally; disposing an already closed UdpClient a second
            // time has no further effect.
            udpClientRequest.Close();

            // The null check lets this run even when no log viewer has been registered in the
            // service locator.
            _dispatcher.BeginInvoke((Action)
                delegate
                {
                    if (ServiceLocator.LocalAreaNetworkLogViewerControl != null)
                    {
                        ServiceLocator.LocalAreaNetworkLogViewerControl.AddEntry(
                            string.Format("[At {0}: Stop()] EXIT. SENT", DateTime.Now));
                    }
                });

            Trace.WriteLine(string.Format("[At {0}: BroadcastNegativeInterest()] EXIT. Sent {1}",
                DateTime.Now, interestInfo.CreatedOn.ToString()));
        }
        catch (Exception ex)
        {
            // The full exception goes only to trace; the issue resolver entry carries just the
            // time.
            Trace.WriteLine(string.Format("[At {0}: BroadcastNegativeInterest()] EXIT > Error {1}{2}", DateTime.Now, Environment.NewLine, ex.ToString()));

            _dispatcher.BeginInvoke((Action)
                delegate
                {
                    if (ServiceLocator.IssueResolverControl != null)
                    {
                        ServiceLocator.IssueResolverControl.AddEntry(
                            string.Format("Error While Sending Negative Neighborhood Interest{0}Details: {0}{1}",
                                Environment.NewLine, DateTime.Now));
                    }
                });
        }
        finally
        {
            if (udpClientRequest != null)
            {
                udpClientRequest.Close();
            }
        }
    }

    /// <summary>
    /// Broadcast a message to all (foreach: 255.255.255.255) announcing the new system exists and is ready to communitate.
    /// </summary>
    private void ConductClientSearch()
    {
        // A new client is created for each announcement, and this variable holds the latest one so
        // the outer finally can close it if an exception ends the loop.
        UdpClient udpClientRequest = null;
        
        try
        {
            // While a session runs, each pass sends one announcement and then sleeps 10 seconds;
            // otherwise the loop sleeps 500 ms and checks again. For example, after Stop a thread
            // in its 10 second sleep sends nothing more: it wakes, finds the flag false and falls
            // back to 500 ms polling.
            while (!_isApplicationClosing)
            {
                if (_isSessionStarted)
                {

                    InterestInfo interestInfo =
                        new InterestInfo();

                    // Broadcast a "positive" interest
                    interestInfo.Interested = true;

                    // Receivers in ConductServerSearch only log CreatedOn; they do not use it to
                    // order or expire neighbours.
                    interestInfo.CreatedOn = DateTime.Now;

                    var interestInfoByteArray = _incommingDataSerializer.PreparePacket(interestInfo);

                    udpClientRequest =
                        new UdpClient(AddressFamily.InterNetwork);

                    var endpointBroadcastRequest =
                        new IPEndPoint(IPAddress.Broadcast, 8889);

                    // Handled here rather than by the outer catch, which would end the thread and
                    // stop all further announcements.
                    try
                    {
                        udpClientRequest.Send(interestInfoByteArray, interestInfoByteArray.Length,
                            endpointBroadcastRequest);
                    }
                    catch (Exception ex)
                    {
                        // One failed announcement is logged; the next one follows after the usual pause
                        Trace.WriteLine(string.Format("[At {0}: ConductClientSearch()] NOT SENT > Error {1}{2}", DateTime.Now, Environment.NewLine, ex.ToString()));

                        udpClientRequest.Close();

                        Thread.Sleep(10000);

                        continue;
                    }

                    udpClientRequest.Close();

                    // The log viewer is not null-checked here, so it must be registered in the
                    // service locator before a session is started.
                    _dispatcher.BeginInvoke((Action)
                        delegate
                        {
                            ServiceLocator.LocalAreaNetworkLogViewerControl.AddEntry(
                                string.Format("[At {0}: ConductClientSearch()] EXIT. SENT {1}", DateTime.Now,
                                    interestInfo.CreatedOn.ToString()));
                        });

                    Trace.WriteLine(string.Format("[At {0}: ConductClientSearch()] EXIT. SENT {1}",
                        DateTime.Now, interestInfo.CreatedOn.ToString()));

                    // Sends packages every 10 seconds, to avoid flooding the local area network with unnecessary traffic
                    Thread.Sleep(10000);

                    continue;
                }

                // Idle poll while no session runs, so a started session is noticed within about
                // half a second.
                Thread.Sleep(500);
            }
        }
        catch (Exception ex)
        {
            // Reached only when an exception escapes the loop, for example from PreparePacket or
            // UdpClient creation. The thread then ends, and no further announcements are sent for
            // the lifetime of this object.
            Trace.WriteLine(string.Format("[At {0}: ConductClientSearch()] EXIT > Error {1}{2}", DateTime.Now, Environment.NewLine, ex.ToString()));

            _dispatcher.BeginInvoke( (Action) delegate
            {
                ServiceLocator.IssueResolverControl.AddEntry(string.Format("Error in the Search Client {0}Details: {0}{1}", Environment.NewLine, DateTime.Now));
            });
        }
        finally
        {
            // Just in case clean the udp client
            if (udpClientRequest != null)
            {
                udpClientRequest.Close();
            }
        }
    }

    /// <summary>
    /// Enables the UDP listener loop independently of the session flag; the callback runs before
    /// the flag is set.
    /// </summary>
    public void StartServerSearch()
    {
        if (_serverStartedDelegate != null)
        {
            _serverStartedDelegate();
        }

        _isServerStarted = true;

        Trace.WriteLine(string.Format("[At {0}: StartServerSearch()] EXIT. Server Enabled", DateTime.Now));
    }

    /// <summary>
    /// Clearing the flag does not unblock a pending Receive. The next datagram that arrives is read
    /// and dropped because the loop rechecks the flag, and the socket on port 8889 stays bound.
    /// </summary>
    public void StopServerSearch()
    {
        if (_serverEndedDelegate != null)
        {
            _serverEndedDelegate();
        }

        _isServerStarted = false;

        Trace.WriteLine(string.Format("[At {0}: StopServerSearch()] EXIT. Server Disabled", DateTime.Now));
    }

    /// <summary>
    /// Listens for client introductions in the local area network. Upon detection it attempt to establish the connection.
    /// </summary>
    private void ConductServerSearch()
    {
        // Created lazily on the first pass with the server enabled, kept for the life of the
        // thread, then closed in finally.
        UdpClient udpServer = null;

        try
        {
            while (!_isApplicationClosing)
            {
                if (_isServerStarted)
                {
                    if (udpServer == null)
                    {
                        _dispatcher.BeginInvoke((Action)
                            delegate
                            {
                            });

                        // Awaits information on the provided port, which is open
                        udpServer = new UdpClient(8889, AddressFamily.InterNetwork);
                    }

                    // Reset on each pass; Receive overwrites it with the sender's address and
                    // port.
                    IPEndPoint endpoint =
                    new IPEndPoint(IPAddress.Any, 8889);

                    // Client - Introduction #2/3: 
                    // Upon hearing from a client in the local area network
                    // Include it in the server side endpoints in LogViewer
                    byte[] streamReceived = udpServer.Receive(ref endpoint);

                    // Rechecked because Receive can block indefinitely, so a datagram that arrives
                    // after StopServerSearch is dropped.
                    if (_isServerStarted)
                    {
                        InterestInfo interestInfo;

                        // Parse failures are caught per datagram, so stray traffic on port 8889
                        // does not end the listener thread.
                        try
                        {
                            interestInfo = _incommingDataSerializer.ReadPacket(streamReceived);
                        }
                        catch (Exception ex)
                        {
                            // A datagram that is no interest packet is logged and skipped
                            Trace.WriteLine(string.Format("[At {0}: ConductServerSearch()] SKIPPED > Error {1}{2}", DateTime.Now, Environment.NewLine, ex.ToString()));

                            continue;
                        }

                        // The sender address comes from the UDP endpoint, not from the packet. It
                        // is compared with this host's first IPv4 address, so the machine's own
                        // broadcasts, which also arrive on port 8889, are not recorded as a
                        // neighbour.
                        interestInfo.IPAddress = endpoint.Address;

                        // Not self
                        if (!Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(i=>i.AddressFamily == AddressFamily.InterNetwork).Equals(interestInfo.IPAddress))
                        {
                            // Only the first positive interest from an address is stored and
                            // logged. Later announcements from the same address, which arrive
                            // every 10 seconds, change nothing, so the stored CreatedOn stays that
                            // of the first one.
                            if (interestInfo.Interested)
                            {
                                if (!_udpNeighbourhoodDictionary.ContainsKey(interestInfo.IPAddress.ToString()))
                                {
                                    _udpNeighbourhoodDictionary.AddOrUpdate(interestInfo.IPAddress.ToString(), interestInfo,
                                        (k, v) => interestInfo);

                                    _dispatcher.BeginInvoke((Action)
                                        delegate
                                        {
                                            ServiceLocator.LocalAreaNetworkLogViewerControl.AddEntry(
                                            string.Format("[At {0}: ConductServerSearch()] EXIT. New device was added {1}. Created {2}", DateTime.Now, interestInfo.IPAddress, interestInfo.CreatedOn));
                                        });
                                }
                            }
                            else
                            {
                                InterestInfo interestInfoTemp;

                                // A negative interest removes the neighbour, and a log entry is
                                // written only if the address was present, so a repeated or
                                // unknown goodbye is silent.
                                if ( _udpNeighbourhoodDictionary.TryRemove(interestInfo.IPAddress.ToString(), out interestInfoTemp))
                                {
                                    _dispatcher.BeginInvoke((Action)
                                        delegate
                                        {
                                            ServiceLocator.LocalAreaNetworkLogViewerControl.AddEntry(
                                                string.Format(
                                                    "[At {0}: ConductServerSearch()] EXIT. Device {1} has left",
                                                    DateTime.Now, interestInfo.IPAddress));
                                        });
                                }
                            }

                            // Traced for every packet from another host, including repeats that
                            // changed nothing.
                            Trace.WriteLine(string.Format("[At {0}: ConductServerSearch()] LOOP EXIT. Received from {1} at {2}. Interested? {3}. Created {4}",
                                DateTime.Now, interestInfo.IPAddress, DateTime.Now, interestInfo.Interested, interestInfo.CreatedOn));
                        }
                    }

                    continue;
                }

                // Idle poll while the server search is disabled.
                Thread.Sleep(500);
            }
        }
        catch (Exception ex)
        {
            // Reached when an exception escapes the per-datagram parse, such as a SocketException
            // when port 8889 cannot be bound. This ends the thread for good, and the finally block
            // releases the socket.
            Trace.WriteLine(string.Format("[At {0}] > Error {1}{2}", DateTime.Now, Environment.NewLine, ex.ToString()));

            _dispatcher.BeginInvoke((Action)
                delegate
                {
                    ServiceLocator.IssueResolverControl.AddEntry(string.Format("Error in Server {0}Details: {0}{1}", Environment.NewLine, DateTime.Now));
                });
        }
        finally
        {
            if (udpServer != null)
            {
                udpServer.Close();
            }
        }
    }

    /// <summary>
    /// Initialize Server-Side listen protocol for TCP connections.
    /// </summary>
    public void ConductListenServer()
    {
        // At the time of connection, what was the host IP?
        string ipAddress = null;
        // Kept outside the per-connection try so the catch block can report the address of the
        // connection that failed.
        string ipAddressFamily = null;

        // At the time of connection, what was the received message?
        object receivedMessage = null;

        TcpListener tcpListener = null;

        // One 1024-byte buffer, reused for every read of every connection.
        byte[] byteReader = new byte[1024];

        try
        {
            while (!_isApplicationClosing)
            {
                if (_isSessionStarted)
                {
                    // The listener is created on the first pass with a session running and is not
                    // stopped by Stop; it stays bound to port 8888 until the thread ends.
                    if (tcpListener == null)
                    {
                        _dispatcher.BeginInvoke((Action)
                            delegate
                            {
                                    ServiceLocator.LocalAreaNetworkLogViewerControl.AddEntry(
                                    string.Format("Starting Server on IP Address {0} Audible port {1}.", Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(i => i.AddressFamily == AddressFamily.InterNetwork),
                                    8888));
                            });

                        // Binds only to this host's first IPv4 address from DNS, not to all
                        // interfaces. If DNS yields no IPv4 address, the constructor throws and
                        // the outer catch ends the thread.
                        tcpListener = new TcpListener(
                            Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(i=>i.AddressFamily == AddressFamily.InterNetwork), 8888);
                        tcpListener.Start();
                    }

                    TcpClient tcpClient = null;

                    try
                    {
                        // Blocks until a peer connects. Each connection is fully read, parsed and
                        // closed before the next one is accepted.
                        tcpClient = tcpListener.AcceptTcpClient();

                        ipAddress = (tcpClient.Client.RemoteEndPoint as IPEndPoint)?.Address.ToString();

                        ipAddressFamily = (tcpClient.Client.RemoteEndPoint as IPEndPoint)?.AddressFamily.ToString();

                        // Rechecked after the blocking accept, so a connection accepted after Stop
                        // is closed without being read.
                        if (_isSessionStarted)
                        {
                            var networkStream = tcpClient.GetStream();
                            int bytesRead;
                            // The initial capacity of 10240 only presizes the list; larger
                            // messages still grow it.
                            var dataListStream = new System.Collections.Generic.List<byte>(10240);
                            // Reads until the peer closes its side and Read returns 0, so each
                            // connection carries exactly one message, and the sender must finish
                            // sending before the read can end.
                            while ((bytesRead = networkStream.Read(byteReader, 0, byteReader.Length)) != 0)
                            {
                                // A full read appends the whole buffer, while a partial read
                                // copies only bytesRead bytes. For example, reads of 1024, 1024
                                // and 452 bytes give 2500 bytes in total.
                                if (bytesRead == 1024)
                                {
                                    dataListStream.AddRange(byteReader);
                                }
                                else
                                {
                                    for (int i = 0; i < bytesRead; ++i)
                                    {
                                        dataListStream.Add(byteReader[i]);
                                    }
                                }
                            }

                            byte[] dataReceived = dataListStream.ToArray();

                            // A parse failure here falls to the inner catch, which reports an
                            // invalid packet and goes on to the next connection.
                            Packet receivedPacket = _incommingDataSerializer.ReadMessagePacket(dataReceived);

                            receivedMessage = receivedPacket.Message;

                            tcpClient.Close();

                            Trace.WriteLine(string.Format("[At {0}: ConductListenServer()] EXIT. Received {1}. From {2} at: {3}. Type {4}. Byte-Read: {5}",
                                DateTime.Now, receivedPacket.Message, ipAddress,
                                DateTime.Now.ToString("O"), ipAddressFamily, dataReceived.Length));

                            _dispatcher.BeginInvoke((Action)
                                delegate
                                {
                                    // The log shows the IP address carried inside the packet,
                                    // whereas the trace above uses the socket's remote address.
                                    ServiceLocator.LocalAreaNetworkLogViewerControl.AddEntry(
                                        string.Format("Received From: [{0}] Data: [{1}]",
                                        receivedPacket.IPAddress,
                                        receivedPacket.Message));
                                });

                            // Reset so that an error raised by the next AcceptTcpClient, before
                            // the address is set, is not reported with this connection's address.
                            ipAddress = null;
                            ipAddressFamily = null;
                            receivedMessage = null;
                        }
                        
                        continue;
                    }
                    catch (Exception ex)
                    {
                        // Read and parse failures for one connection are reported and the loop
                        // continues; the finally block closes the client in every case.
                        Trace.WriteLine(string.Format("[At {0}: ConductListenServer()] EXIT. > Error {1}{2}", DateTime.Now, Environment.NewLine, ex.ToString()));

                        _dispatcher.BeginInvoke((Action)
                            delegate
                            {
                                ServiceLocator.IssueResolverControl.AddEntry(
                                    string.Format("[{2}] Invalid Packet Received {0}Details: {0}{1}{0}{3}",
                                    Environment.NewLine, DateTime.Now, DateTime.Now.ToString("O"), ipAddress));
                            });

                        continue;
                    }
                    finally
                    {
                        if (tcpClient != null)
                        {
                            tcpClient.Close();
                        }
                    }
                }

                // Idle poll while no session runs.
                Thread.Sleep(500);
            }
        }
        catch (Exception ex)
        {
            // Reached when an exception escapes the per-connection handling, such as a failure to
            // create or start the listener on port 8888; the thread then ends and the listener is
            // stopped.
            Trace.WriteLine(string.Format("[At {0}: ConductListenServer()] EXIT. > Error {1}{2}", DateTime.Now, Environment.NewLine, ex.ToString()));

            _dispatcher.BeginInvoke((Action)
                delegate
                {
                    ServiceLocator.IssueResolverControl.AddEntry(string.Format("Error in Listen Server {0}Details: {0}{1}", Environment.NewLine, DateTime.Now));
                });
        }
        finally
        {
            if (tcpListener != null)
            {
                tcpListener.Stop();
            }
        }
    }
}

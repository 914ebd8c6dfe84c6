namespace SOLNOTEC.Support
{
  using System;
  using System.Collections.Generic;
  using System.Net;
  using System.Net.Sockets;
  using System.Threading;

  /// <summary>
  /// A UDP socket bound to a local address and port, that sends datagrams and hands on those it receives.
  /// </summary>
  public class SOLNOTECUdp : IDisposable
  {
    /// <summary>Diagnostic trace.</summary>
    public Action<string> onConsole;

    /// <summary>Reports a failure together with what was being done.</summary>
    public Action<string, Exception> onException;

    /// <summary>Raised for each datagram received, with its sender.</summary>
    public Action<IPEndPoint, byte[]> onDataBytes;

    /// <summary>Whether each datagram received is traced.</summary>
    public bool traceRx;

    /// <summary>The local end.</summary>
    private readonly IPEndPoint local;

    /// <summary>Whether datagrams are received too.</summary>
    private readonly bool isDuplex;

    /// <summary>Whether replies are taken from any port, not only from the ports sent to.</summary>
    private readonly bool useAnyPort;

    /// <summary>The ends sent to.</summary>
    private readonly HashSet<IPEndPoint> remotes = new HashSet<IPEndPoint>();

    /// <summary>The socket while running.</summary>
    private Socket socket;

    /// <summary>
    /// Initialises the socket's settings; nothing is bound before Start.
    /// </summary>
    /// <param name="localAddress">The local address.</param>
    /// <param name="localPort">The local port, 0 for any.</param>
    /// <param name="isMulticast">Whether it is used for multicast.</param>
    /// <param name="isBroadcast">Whether it is used for broadcast; a send to a broadcast address is allowed either way.</param>
    /// <param name="isDuplex">Whether datagrams are received too.</param>
    /// <param name="useAnyPort">Whether replies are taken from any port.</param>
    public SOLNOTECUdp(string localAddress, int localPort, bool isMulticast, bool isBroadcast, bool isDuplex, bool useAnyPort)
    {
      local = new IPEndPoint(IPAddress.Parse(localAddress), localPort);
      IsMulticast = isMulticast;
      IsBroadcast = isBroadcast;
      this.isDuplex = isDuplex;
      this.useAnyPort = useAnyPort;
    }

    /// <summary>Gets whether it is used for multicast.</summary>
    public bool IsMulticast { get; }

    /// <summary>Gets whether it is used for broadcast.</summary>
    public bool IsBroadcast { get; }

    /// <summary>Gets whether the socket is bound.</summary>
    public bool IsRunning
    {
      get
      {
        return socket != null;
      }
    }

    /// <summary>
    /// Binds the socket and starts receiving; stays not running when the port can't be had.
    /// </summary>
    public void Start()
    {
      onConsole?.Invoke("SOLNOTECUdp.Start " + local);

      Socket bound = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { EnableBroadcast = true };

      try
      {
        bound.Bind(local);
      }
      catch (SocketException ex)
      {
        bound.Dispose();
        onConsole?.Invoke("SOLNOTECUdp.Start " + local + " " + ex.SocketErrorCode);
        return;
      }

      socket = bound;

      if (isDuplex)
        new Thread(() => receive(bound)) { IsBackground = true, Name = "SOLNOTECUdp" }.Start();
    }

    /// <summary>
    /// Sends a datagram; a failure is reported, not thrown.
    /// </summary>
    /// <param name="data">The datagram.</param>
    /// <param name="remote">Where to.</param>
    public void Send(byte[] data, IPEndPoint remote)
    {
      try
      {
        lock (remotes)
          remotes.Add(remote);

        socket.SendTo(data, remote);
      }
      catch (Exception ex)
      {
        onException?.Invoke("SOLNOTECUdp.Send " + remote, ex);
      }
    }

    /// <summary>
    /// Hands on each datagram until the socket closes.
    /// </summary>
    /// <param name="bound">The socket.</param>
    private void receive(Socket bound)
    {
      byte[] buffer = new byte[2048];

      while (true)
      {
        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
        int length;

        try
        {
          length = bound.ReceiveFrom(buffer, ref from);
        }
        catch (SocketException)
        {
          if (socket != bound)
            return;

          continue;
        }
        catch (ObjectDisposedException)
        {
          return;
        }

        IPEndPoint sender = (IPEndPoint)from;

        lock (remotes)
          if (!useAnyPort && !remotes.Contains(sender))
            continue;

        byte[] data = new byte[length];
        Array.Copy(buffer, data, length);

        if (traceRx)
          onConsole?.Invoke("SOLNOTECUdp rx " + sender + " " + BitConverter.ToString(data));

        onDataBytes?.Invoke(sender, data);
      }
    }

    /// <summary>Closes the socket.</summary>
    public void Stop()
    {
      Socket bound = socket;
      socket = null;
      bound?.Dispose();
    }

    /// <summary>Closes the socket.</summary>
    public void Dispose()
    {
      Stop();
    }
  }
}

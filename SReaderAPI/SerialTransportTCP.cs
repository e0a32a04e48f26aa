using System;
using System.Net.Sockets;

namespace SReaderAPI
{
  /// <summary>
  /// Transport over a TCP connection to the reader. PortName holds the reader's host.
  /// </summary>
  public class SerialTransportTCP : SerialTransport
  {
    private TcpClient _tcpClient;
    private NetworkStream _stream;
    private String _portName;
    private int _tcpPort;
    private int _baudRate;
    private int _readTimeout;
    private int _writeTimeout;

    public SerialTransportTCP(String host)
    {
      _portName = host;
    }

    /// <summary>
    /// Factory for "tcp://host": the reader and its transport both name the host.
    /// </summary>
    public static SReader CreateSerialReader(string uriString)
    {
      String host = new Uri(uriString).Host;
      return new SerialReader(host, new SerialTransportTCP(host));
    }

    public override void open()
    {
      _tcpClient = new TcpClient();
      _tcpClient.Connect(_portName, _tcpPort);
      _tcpClient.ReceiveTimeout = _readTimeout;
      _tcpClient.SendTimeout = _writeTimeout;
      _stream = _tcpClient.GetStream();
    }

    public override void SendBytes(int length, Byte[] message, int offset)
    {
      _stream.Write(message, offset, length);
    }

    /// <summary>
    /// Returns what one read gives, and 0 once the reader has closed the connection. A read that
    /// times out throws IOException.
    /// </summary>
    public override int ReceiveBytes(int length, Byte[] messageSpace, int offset)
    {
      return _stream.Read(messageSpace, offset, length);
    }

    public override int TcpPort
    {
      get { return _tcpPort; }
      set { _tcpPort = value; }
    }

    public override int BaudRate
    {
      get { return _baudRate; }
      set { _baudRate = value; }
    }

    public override Boolean IsOpen
    {
      get { return (null != _tcpClient) && _tcpClient.Connected; }
    }

    public override int ReadTimeout
    {
      get { return _readTimeout; }
      set
      {
        _readTimeout = value;
        if (null != _tcpClient)
        {
          _tcpClient.ReceiveTimeout = value;
        }
      }
    }

    public override int WriteTimeout
    {
      get { return _writeTimeout; }
      set
      {
        _writeTimeout = value;
        if (null != _tcpClient)
        {
          _tcpClient.SendTimeout = value;
        }
      }
    }

    public override String PortName
    {
      get { return _portName; }
      set { _portName = value; }
    }

    /// <summary>
    /// Drops the input that has arrived and not been read yet.
    /// </summary>
    public override void Flush()
    {
      Byte[] discard = new Byte[256];
      while (_tcpClient.Available > 0)
      {
        _stream.Read(discard, 0, Math.Min(discard.Length, _tcpClient.Available));
      }
    }

    public override void Shutdown()
    {
      if (null != _tcpClient)
      {
        _tcpClient.Close();
        _tcpClient = null;
        _stream = null;
      }
    }
  }
}

using System;
using System.IO.Ports;

namespace SReaderAPI
{
  /// <summary>
  /// Transport over a serial port. TcpPort is kept for the shared abstraction and has no use here.
  /// </summary>
  public class SerialTransportNative : SerialTransport
  {
    private SerialPort _serialPort = new SerialPort();
    private int _tcpPort;

    /// <summary>
    /// Factory for "sld:///COM3" or "sld:///dev/ttyUSB0": hands the reader the URI's path.
    /// </summary>
    public static SReader CreatSerialReader(string uriString)
    {
      return new SerialReader(new Uri(uriString).AbsolutePath, new SerialTransportNative());
    }

    public override void open()
    {
      _serialPort.Open();
    }

    public override void SendBytes(int length, Byte[] message, int offset)
    {
      _serialPort.Write(message, offset, length);
    }

    public override int ReceiveBytes(int length, Byte[] messageSpace, int offset)
    {
      return _serialPort.Read(messageSpace, offset, length);
    }

    public override int TcpPort
    {
      get { return _tcpPort; }
      set { _tcpPort = value; }
    }

    public override int BaudRate
    {
      get { return _serialPort.BaudRate; }
      set { _serialPort.BaudRate = value; }
    }

    public override Boolean IsOpen
    {
      get { return _serialPort.IsOpen; }
    }

    public override int ReadTimeout
    {
      get { return _serialPort.ReadTimeout; }
      set { _serialPort.ReadTimeout = value; }
    }

    public override int WriteTimeout
    {
      get { return _serialPort.WriteTimeout; }
      set { _serialPort.WriteTimeout = value; }
    }

    public override String PortName
    {
      get { return _serialPort.PortName; }
      set { _serialPort.PortName = value; }
    }

    /// <summary>
    /// Drops the input not read yet.
    /// </summary>
    public override void Flush()
    {
      _serialPort.DiscardInBuffer();
    }

    public override void Shutdown()
    {
      _serialPort.Close();
    }
  }
}

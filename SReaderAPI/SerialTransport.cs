using System;
using SReaderAPI;

namespace SReaderAPI
{
  /// <summary>
  /// Carries the TagData instance itself. All handlers of one event share it, and its setters are
  /// public.
  /// </summary>
  public class TagReadDataEventArgs : EventArgs
  {
    private TagData tagData;
    public TagData TagData
    {
      get
      {
        return tagData; 
      }
    }

    public TagReadDataEventArgs(TagData tagData)
    {
      this.tagData = tagData;
    }
  }

  /// <summary>
  /// Data returns the stored array directly, unlike TagData.EpcBytes, so changes made by one
  /// handler are seen by the others.
  /// </summary>
  public class TransportListenerEventArgs : EventArgs
  {
    private Boolean _tx;
    private Byte[] _data;
    private int _timeout;

    public Boolean Tx
    {
      get
      {
        return _tx;
      }
    }

    public Byte[] Data
    {
      get
      {
        return _data;
      }
    }

    public int Timeout
    {
      get
      {
        return _timeout;
      }
    }

    public TransportListenerEventArgs(Boolean tx, Byte[] data, int timeout)
    {
      _timeout = timeout;
      _tx = tx;
      _data = data;
    }
  }

  /// <summary>
  /// Tag data
  /// </summary>
  public class TagData
  {
    /// <summary>
    /// the antenna number
    /// </summary>
    private int ant;
    /// <summary>
    /// the EPC number
    /// </summary>
    private int num;
    /// <summary>
    /// EPC length
    /// </summary>
    private int len;
    /// <summary>
    /// The signal intensity
    /// </summary>
    private int rssi;
    /// <summary>
    /// EPC string
    /// </summary>
    private Byte[] epc;
    /// <summary>
    /// default is null
    /// </summary>
    private Byte[] data;

    public TagData()
    {
    }

    /// <summary>
    /// epc is stored by reference. Only the getters copy it.
    /// </summary>
    public TagData(int ant, int num, int len, int rssi, byte[] epc)
      : this()
    {
      this.ant = ant;
      this.num = num;
      this.len = len;
      this.rssi = rssi;
      this.epc = epc;
    }

    public int Ant
    {
      get
      {
        return (ant);
      }
      set
      {
        ant = value;
      }
    }

    public int Num
    {
      get
      {
        return (num);
      }
      set
      {
        num = value;
      }
    }

    public int Rssi
    {
      get
      {
        return (rssi);
      }
      set
      {
        rssi = value;
      }
    }

    /// <summary>
    /// Gets the length of the EPC.
    /// </summary>
    public int EpcLen
    {
      get
      {
        return (len);
      }
      // EpcLen is a separate value and is never checked against the length of the EPC array.
      set
      {
        len = value;
      }
    }

    /// <summary>
    /// Gets the EPC in bytes format.
    /// </summary>
    public Byte[] EpcBytes
    {
      get
      {
        if (null == epc)
        {
          return null;
        }
        // A copy is returned so callers cannot alter the stored EPC. Each call allocates a new
        // array.
        return ((Byte[])epc.Clone());
      }
      set
      {
        epc = value;
      }
    }

    /// <summary>
    /// Gets the EPC in hex format.
    /// </summary>
    public string EpcString
    {
      get
      {
        // Goes through EpcBytes, so each call formats a fresh copy.
        return (ByteFormat.ToHex(EpcBytes, "", ""));
      }
    }

    public Byte[] Data
    {
      get
      {
        if (null == data)
        {
          return null;
        }
        // A copy is returned for the same reason as EpcBytes. It stays null until something
        // assigns Data.
        return ((byte[])data.Clone());
      }
      set
      {
        data = value;
      }
    }

    public string DataString
    {
      get
      {
        return (ByteFormat.ToHex(Data, "", ""));
      }
    }
  }

  /// <summary>
  /// Abstract interface for all serial transport to use.
  /// </summary>
  public abstract class SerialTransport
  {
    public abstract void open();

    /// <summary>
    /// The length comes first, unlike Stream.Write(buffer, offset, count). Keep the argument order
    /// when implementing.
    /// </summary>
    public abstract void SendBytes(int length, Byte[] message, int offset);

    /// <summary>
    /// Same argument order as SendBytes: length, then buffer, then offset into the buffer.
    /// </summary>
    public abstract int ReceiveBytes(int length, Byte[] messageSpace, int offset);

    /// <summary>
    /// Serial and TCP transports share this abstraction, so each exposes both TcpPort and BaudRate.
    /// </summary>
    public abstract int TcpPort { get; set; }

    public abstract int BaudRate { get; set; }

    public abstract Boolean IsOpen { get; }

    /// <summary>
    /// Gets or sets a value that controls the read operation's timeout value.
    /// </summary>
    public abstract int ReadTimeout { get; set; }

    public abstract int WriteTimeout { get; set; }

    /// <summary>
    /// Gets the serial port name. If the protocol is TCP, the name is {comx_offset_connect 
    /// or {comx_offset_setsocket. comx can be com1, com2, com3...
    /// If the protocol is serial port, the name is {comx}.
    /// </summary>
    public abstract String PortName { get; set; }

    /// <summary>
    /// Flush the transport. It's useful when when switching between send and receive.
    /// </summary>
    public abstract void Flush();

    /// <summary>
    /// Close the serial port.
    /// </summary>
    public abstract void Shutdown();
  }
}

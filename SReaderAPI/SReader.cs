using System;
using System.Collections.Generic;
using SReaderAPI;

namespace SReaderAPI
{
  /// <summary>
  /// Class for the util of reader.
  /// </summary>
  public abstract class SReader : IDisposable
  {
    public delegate void LogHandler(string message);

    /// <summary>
    /// Factory delegate for creating readers from a URI.
    /// </summary>
    public delegate SReader ReaderFactory(string uriString);

    /// <summary>
    /// Events with no subscribers are null, so logging is skipped when nobody listens.
    /// </summary>
    protected void OnLog(string message)
    {
      if (null != Log)
      {
        Log(message);
      }
    }

    ///<summary>
    ///Not implemented.
    ///</summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Factory function to create or instantiate reader drivers based on the
    /// reader URI.
    /// </summary>
    /// <param name="uriString">
    /// The URI to instantiate the driver for.  For firmware reader, The parameter
    /// can be the format of "sld:///comx", or "tcp://10.0.0.1:port". comx can be COM1, COM2,
    /// COM3... The port range from 0 to 65535
    /// </param>
    static public SReader Create(string uriString)
    {
      Uri uri;
      SReader reader = null;
      Console.WriteLine("#######################111111111");
      try
      {
        uri = new Uri(uriString);
      }
      catch (UriFormatException e)
      {
        // Only the message of the UriFormatException is carried over. The original exception is
        // not attached.
        throw new ReaderException(e.Message);
      }

      String scheme = uri.Scheme;
      if (null == scheme)
      {
        throw new ReaderException("Blank URI scheme");
      }

      /*
       * Add the built-in dispatch entries here.
      */
      if (0 == ReaderFactoryDispatchTable.Count)
      {
        // The table is filled only while it is empty, so the built-in entries are added once per
        // process. Adding another entry before the first Create call would keep these two from
        // ever being added.
        ReaderFactoryDispatchTable.Add("sld", new ReaderFactory(SerialTransportNative.CreatSerialReader));
        ReaderFactoryDispatchTable.Add("tcp", new ReaderFactory(SerialTransportTCP.CreateSerialReader));
      }

      // An unknown scheme does not throw. Create then returns null, and callers must check for it.
      if (ReaderFactoryDispatchTable.ContainsKey(scheme))
      {
        // The factory gets the original string, not the parsed Uri, and does its own parsing.
        reader = ReaderFactoryDispatchTable[scheme](uriString);
      }

      return reader;
    }

    /// <summary>
    /// The handlers run synchronously on the calling thread. An exception thrown by a handler
    /// propagates to the caller.
    /// </summary>
    protected void OnTagRead(TagData tagData)
    {
      if (null != TagRead)
      {
        TagRead(this, new TagReadDataEventArgs(tagData));
      }
    }

    protected void OnReadException(ReaderException exception)
    {
      if (null != ReadException)
      {
        ReadException(this, new ReaderExceptionEventArgs(exception));
      }
    }

    protected void OnReadGpio(Gpio_Pin pin)
    {
      if (null != GpioStatus)
      {
        GpioStatus(this, new GpioStatusEventArgs(pin));
      }
    }

    /// <summary>
    /// The data array is passed to listeners without a copy. A listener that changes it changes the
    /// caller's buffer.
    /// </summary>
    protected void OnTransport(Boolean tx, byte[] data, int timeout)
    {
      if (null != Transport)
      {
        Transport(this, new TransportListenerEventArgs(tx, data, timeout));
      }
    }

    protected SReader()
    {
    }

    /// <summary>
    /// Static and shared by every reader instance in the process.
    /// </summary>
    private static Dictionary<string, ReaderFactory> ReaderFactoryDispatchTable = new Dictionary<string, ReaderFactory>();

    /// <summary>
    /// Reader region enumeration
    /// </summary>
    public enum Region
    {
      /// <summary>
      /// US Publish Region
      /// </summary>
      USPEC = 0,          /* US */
      /// <summary>
      /// Values are not in declaration-name order. For example, US is 2 while USPEC is 0, so change
      /// names and numbers independently with care.
      /// </summary>
      Chinese2 = 1,       /* Chinese 2*/
      US = 2,             /* US */
      Korean = 3,         /* KOREAN */
      EU = 4,             /* EU */
      UKraine = 5,        /* UKRAINE */
      Peru = 6,           /* PERU */
      Chinese1 = 7,       /* Chinese 1*/
      EU3 = 8,            /* EU3*/
      US3 = 9,            /* FCC PART 18*/
      Taiwan	= 10,			  /* TAIWAN */
    }

    /// <summary>
    /// Sets the RF power level for reading and writing tags. Applies to all antennas
    /// </summary>
    public abstract void SetReaderPower(int power);


    public abstract void SetWritePower(int enable, int power);

    /// <summary>
    /// Perform RF configuration based on the specified region. This method must be called before 
    /// calling any other RF interfaces.
    /// </summary>
    /// <param name="region">The regulatory region of operation. The region must comply with the supported 
    /// regions, which can be obtained via the SReader.get_SupportedRegions </param>
    public abstract void SetRegion(Region region);

    /// <summary>
    /// Sets the inventory scan time. This defines the amount of time the RF reader spends hopping from 
    /// frequency to frequency and reading. Within this time, the reader will continue to read the same tag 
    /// if it is present. 
    /// </summary>
    /// <param name="time"> Scan time in milli-seconds</param>
    public abstract void SetScanTime(int time);

    /// <summary>
    /// Set the antenna to be used. A complete set of antenna and port must be set. If
    /// count is not 4, the function fails.
    /// </summary>
    /// <param name="antList">An array of antennas and ports.</param>
    /// <param name="type">The polarity is antennal port swap flag, value is 1 or 0.</param>
    public abstract void SetAntenna(int[] antList, int type);


    public abstract void SetCheckAnt(int value);

    public abstract void SetHeartBeatTime(int time);

    public abstract void SetRetryTimes(int value);

    public abstract void SetProfile(int profile);

    public abstract void SetDRM(Boolean enable);

    public abstract void SetReturnLoss(int value);

    public abstract void SetTagLength(int len);

    public abstract void SetReadMode(int mode);

    public abstract void SetIP(Ip_Info info);

    public abstract void SetRealTimeParam(RealTimeParam param, Gen2.Select filter);

    public abstract void SetPortReadPower(int[] antPower, int type);

    public abstract void SetRate(int rate);

    public abstract void SetFilter(bool isFilter, int addr, int len, byte[] data);

    public abstract void SetAlarmData(Boolean isUser, int addr, int Userlen, int alarmAddr, int alarmLen, byte[] alarmData);

    public abstract void SetAlarmTime(int time);

    public abstract void SetAlarmMode(Boolean val);
    //Get Parameter

    public abstract int getCurReadMode();

    public abstract ReaderInfo GetReaderInfo();

    public abstract int GetHeartBeatTime();

    public abstract string GetSerialNO();

    public abstract int GetReturnLoss();

    public abstract int GetCacheTagLength();

    public abstract int GetCacheTagNum();

    public abstract int GetReadMode();

    public abstract int GetWritePower();

    public abstract int GetRetryTimes();

    public abstract Ip_Info GetIp();

    public abstract RealTimeParam GetRealTimeParam();

    public abstract int[] GetPortReadPower();

    public abstract int GetDRM();

    public abstract String getVersion();

    public abstract int GetRate();

    public abstract FilterData GetFilterData();

    public abstract AlarmData GetAlarmData();

    public abstract int GetAlarmTime();

    public abstract int GetAlarmMode();

    /// <summary>
    /// Start a synchronous inventory.
    /// </summary>
    /// <param name="value">The format must follow the gen2 standard.</param>
    /// <param name="filter">The method support tag section, set null if not need.</param>
    public abstract void Inventry(Gen2.InventryValue value, Gen2.Select filter);
    /// <summary>
    /// Stop inventory.
    /// </summary>
    public abstract void Inventry_stop();
    /// <summary>
    /// Read data during tagidenty.
    /// </summary>
    /// <param name="embed">The bank address number length password must be set, set null if not need.</param>
    /// <param name="filter">The method support tag section, set null if not need.</param>
    public abstract void Inventry_mix(Gen2.EmbedTagOp embed, Gen2.Select filter);
    /// <summary>
    /// Start Auto-read mode. In this mode, the reader reads continuously, Any newly found tags will
    /// be returned to the user in chunks of tags.
    /// </summary>
    public abstract void RealTimeReadStart();

    /// <summary>
    /// Stop Auto-read mode.
    /// </summary>
    public abstract void RealTimeReadStop();

    /// <summary>
    /// Read data for a specified EPC.
    /// </summary>
    public abstract Byte[] ReadSingleTag(byte[] epcData, Gen2.ReadData readData, Gen2.Select filter);

    /// <summary>
    /// Write data to the tag memory.
    /// </summary>
    public abstract void WriteMemory(byte[] epcData, Gen2.WriteData writeData, Gen2.Select filter);

    /// <summary>
    /// Write data to the EPC bank of tag.
    /// </summary>
    public abstract void WriteEPC(Gen2.WriteData writeData);

    /// <summary>
    /// Kill tag
    /// </summary>
    public abstract void KillTag(byte[] epcData, int killPassword, Gen2.Select filter);

    /// <summary>
    /// Protects a memory bank from unwanted overwrites.
    /// </summary>
    public abstract void LockTag(Gen2.LockBank bank, int action, int accessPassword, byte[] epcData, Gen2.Select filter);

    /// <summary>
    /// Erase data of tag.
    /// </summary>
    public abstract void BlockErase(Gen2.BlockErase block, byte[] epcData, Gen2.Select filter);

    public abstract TagData ReadSingleEPC();

    //GPIO Operate
    public abstract void SetGPO(int id, int high, int time);

    public abstract void Gpi_Listeners_start();

    public abstract void Gpi_Listeners_stop();

    public abstract void FirmWare_Update(String firmwarePath);

    public abstract void AlarmDataReceiveStart(int value);

    public abstract void AlarmDataReceiveStop();

    public abstract String sendMessage(String str);

    /// <summary>
    /// Called when a tag is read during a tag reading method.
    /// If you register this you will receive all tags read via whatever reader mode. 
    /// </summary>
    public event EventHandler<TagReadDataEventArgs> TagRead;

    /// <summary>
    /// Raised through OnTransport with each buffer and its timeout.
    /// </summary>
    public event EventHandler<TransportListenerEventArgs> Transport;

    public event EventHandler<ReaderExceptionEventArgs> ReadException;

    public event EventHandler<TagReadDataEventArgs> SException;

    public event EventHandler<GpioStatusEventArgs> GpioStatus;

    /// <summary>
    /// before implemented.
    /// </summary>
    public abstract void Connect();

    /// <summary>
    /// before implemented.
    /// </summary>
    public abstract void ShutDown();

    /// <summary>
    /// Logging interface.
    /// </summary>
    public event LogHandler Log;
  }
}

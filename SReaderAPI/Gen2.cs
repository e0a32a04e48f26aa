using System;
using SReaderAPI;

namespace SReaderAPI
{
  /// <summary>
  /// C# container for the methods defined in the Gen2 standard.
  /// </summary>
  public static class Gen2
  {
    /// <summary>
    /// Filter that selects tags by comparing mask bits in one memory bank. The reserved bank is
    /// rejected when the object is built.
    /// </summary>
    public class Select
    {
      public Gen2.Bank bank;
      public int maskAdr;
      public int maskLen;
      public byte[] maskData;

      public Select(Gen2.Bank bank, int maskAdr, int maskLen, byte[] maskData)
      {
        // This check runs only in the constructor. The fields are public, so assigning bank
        // afterwards bypasses it.
        if (Bank.RESERVED == bank)
        {
          throw new ReaderCommException("Gen2 Select may not operate on reserved memory bank");
        }

        this.bank = bank;
        this.maskAdr = maskAdr;
        this.maskLen = maskLen;
        // The caller's array is stored, not copied. Later changes to it change the filter.
        this.maskData = maskData;
      }
    }

    public class ReadData
    {
      /// <summary>
      /// the memory bank to read from
      /// </summary>
      public Gen2.Bank bank;
      /// <summary>
      /// the starting word address
      /// </summary>
      public int wordPtr;
      /// <summary>
      /// the number of words to read
      /// </summary>
      public int len;

      public ReadData(Gen2.Bank bank, int wordPtr, int len)
      {
        this.bank = bank;
        this.wordPtr = wordPtr;
        this.len = len;
      }
    }

    /// <summary>
    /// Parameters for a memory write. The constructor's len argument is stored in wordLen.
    /// </summary>
    public class WriteData
    {
      public Gen2.Bank bank;
      public int wordPtr;
      public int wordLen;
      public Byte[] data;
      public int accessPassword;

      public WriteData(Gen2.Bank bank, int wordPtr, int len, byte[] data, int accessPassword)
      {
        this.bank = bank;
        this.wordPtr = wordPtr;
        this.wordLen = len;
        this.data = data;
        this.accessPassword = accessPassword;
      }
      /// <summary>
      /// This overload leaves bank at its default of 0, which is Bank.RESERVED, and wordPtr at 0.
      /// Whatever consumes it must not rely on those two fields.
      /// </summary>
      public WriteData(int len, byte[] data, int accessPassword)
      {
        this.wordLen = len;
        this.data = data;
        this.accessPassword = accessPassword;
      }
    }

    public class BlockErase
    {
      /// <summary>
      /// the memory bank to write to
      /// </summary>
      public Gen2.Bank bank;
      /// <summary>
      /// the starting word address
      /// </summary>
      public int wordPtr;
      /// <summary>
      /// the number of words to erase
      /// </summary>
      public int len;
      /// <summary>
      /// the access password, if the chip is password protected
      /// </summary>
      public int accessPassword;

      /// <summary>
      /// The misspelled parameter accesePassword is stored in accessPassword.
      /// </summary>
      public BlockErase(Gen2.Bank bank, int wordPtr, int len, int accesePassword)
      {
        this.bank = bank;
        this.wordPtr = wordPtr;
        this.len = len;
        this.accessPassword = accesePassword;
      }
    }

    /// <summary>
    /// Inventory settings. Each shorter constructor leaves the fields it does not take at 0 or
    /// false.
    /// </summary>
    public class InventryValue
    {
      /// <summary>
      /// Inlude tid data, default value is false
      /// </summary>
      public Boolean isTID;
      /// <summary>
      /// Is target inventry
      /// </summary>
      public Boolean isTarget;
      /// <summary>
      /// Start address 
      /// </summary>
      public int adrTID;
      /// <summary>
      /// Tid data length
      /// </summary>
      public int lenTID;
      /// <summary>
      /// Target number, value:[0-252]
      /// </summary>
      public int target;
      /// <summary>
      /// The antenna value,which antenna is use must been set first
      /// </summary>
      public int ant;
      /// <summary>
      /// Scan target time
      /// </summary>
      public int scanTime;
      public int q;
      /// <summary>
      /// Session value. 0-3
      /// </summary>
      public int session;

      /// <summary>
      /// Constructs an Inventory object
      /// </summary>
      /// <param name="isTID">Get tid data</param>
      /// <param name="adrTID">Tid start address</param>
      /// <param name="lenTID">Tid data length</param>
      /// <param name="isTarget">Enable target type</param>
      /// <param name="target">Target data</param>
      /// <param name="ant">Antenna number</param>
      /// <param name="scantime">Scan target time</param>
      /// <param name="q">Q value, 0 -15</param>
      /// <param name="session">Session value</param>
      public InventryValue(Boolean isTID, int adrTID, int lenTID, Boolean isTarget, int target, int ant, int scantime, int q, int session)
      {
        this.isTID = isTID;
        this.adrTID = adrTID;
        this.lenTID = lenTID;
        this.isTarget = isTarget;
        this.target = target;
        this.ant = ant;
        this.scanTime = scantime;
        this.q = q;
        this.session = session;
      }

      /// <summary>
      /// Plain inventory. isTID and isTarget are false, and adrTID, lenTID, target, ant and
      /// scanTime stay 0.
      /// </summary>
      public InventryValue(int q, int session)
      {
        this.isTID = false;
        this.isTarget = false;
        this.q = q;
        this.session = session;
      }

      /// <summary>
      /// The isTID argument is ignored and isTID is always set to true. This overload differs from
      /// the next one only by having one parameter fewer.
      /// </summary>
      public InventryValue(Boolean isTID, int adrTID, int lenTID, int q, int session)
      {
        this.isTID = true;
        this.adrTID = adrTID;
        this.lenTID = lenTID;
        this.isTarget = false;
        this.q = q;
        this.session = session;
      }

      /// <summary>
      /// The isTarget argument is ignored and isTarget is always set to true. adrTID and lenTID
      /// stay 0.
      /// </summary>
      public InventryValue(Boolean isTarget, int target, int ant, int scantime, int q, int session)
      {
        this.isTID = false;
        this.isTarget = true;
        this.target = target;
        this.ant = ant;
        this.scanTime = scantime;
        this.q = q;
        this.session = session;
      }
    }

    /// <summary>
    /// Inventory combined with a read of one bank region per tag. Target, ant and ScanTime are only
    /// meaningful when isTarget is true.
    /// </summary>
    public class EmbedTagOp
    {
      /// <summary>
      /// Q value of anticollision
      /// </summary>
      public int q;
      /// <summary>
      /// Session of beacon
      /// </summary>
      public int session;
      /// <summary>
      /// The memory bank to read
      /// </summary>
      public Gen2.Bank bank;
      /// <summary>
      /// The tag data address to read
      /// </summary>
      public int ReadAdr;
      /// <summary>
      /// The tag data length to read
      /// </summary>
      public int ReadLen;
      /// <summary>
      /// The password of tag, is a access password
      /// </summary>
      public int PassWord;
      /// <summary>
      /// Is target data of tag
      /// </summary>
      public Boolean isTarget;
      /// <summary>
      /// The target data value of tag, if isTarget is true. 0-252
      /// </summary>
      public int Target;
      /// <summary>
      /// The antenna to read data
      /// </summary>
      public int ant;
      /// <summary>
      /// The time to get the target data.
      /// </summary>
      public int ScanTime;

      /// <summary>
      /// Constructs an EmbedTagOp object
      /// </summary>
      /// <param name="q">Q value</param>
      /// <param name="session">Session value 0-3</param>
      /// <param name="bank">The memory bank to read the tag data</param>
      /// <param name="ReadAdr">Start address to read tag data</param>
      /// <param name="ReadLen">Tag data length</param>
      /// <param name="PassWord">The access password of tag</param>
      public EmbedTagOp(int q, int session, Gen2.Bank bank, int ReadAdr, int ReadLen, int PassWord)
      {
        // isTarget is forced to false. Target, ant and ScanTime keep their default of 0.
        this.q = q;
        this.session = session;
        this.bank = bank;
        this.ReadAdr = ReadAdr;
        this.ReadLen = ReadLen;
        this.PassWord = PassWord;
        this.isTarget = false;
      }

      /// <summary>
      /// Constructs an EmbedTagOp object
      /// </summary>
      /// <param name="q">Q value</param>
      /// <param name="session">Session value 0-3</param>
      /// <param name="bank">The memory bank to read the tag data</param>
      /// <param name="ReadAdr">Start address to read tag data</param>
      /// <param name="ReadLen">Tag data length</param>
      /// <param name="PassWord">The access password of tag</param>
      /// <param name="isTarget">Is target type</param>
      /// <param name="target">Target value</param>
      /// <param name="ant">The antenna to use</param>
      /// <param name="ScanTime">The time for inventry</param>
      public EmbedTagOp(int q, int session, Gen2.Bank bank, int ReadAdr, int ReadLen, int PassWord, Boolean isTarget, int target, int ant, int ScanTime)
      {
        this.q = q;
        this.session = session;
        this.bank = bank;
        this.ReadAdr = ReadAdr;
        this.ReadLen = ReadLen;
        this.PassWord = PassWord;
        this.isTarget = isTarget;
        this.Target = target;
        this.ant = ant;
        this.ScanTime = ScanTime;
      }
    }

    /// <summary>
    /// RESERVED is 0, so an unassigned Bank field defaults to RESERVED. Select refuses that value.
    /// </summary>
    public enum Bank
    {
      RESERVED = 0,
      EPC = 1,
      TID = 2,
      USER = 3,
    }

    /// <summary>
    /// KILL_LOCK is 0, so it is the default of an unassigned LockBank field.
    /// </summary>
    public enum LockBank
    {
      KILL_LOCK = 0x0,        /* <Tag passsowrd */
      ACCESS_LOCK = 0x1,      /* <access password */
      EPC_LOCK = 0x2,         /* <UII memory */
      TID_LOCK = 0x3,         /* <tag id memory */
      USER_LOCK = 0x4         /* <user memory */
    }
  }
}

/*
 * Drives an RFID reader over a SerialTransport by building command frames in Message buffers,
 * exchanging them and decoding the replies. Every request follows the same path: a method writes
 * an address byte and a command code into a fresh Message, SendMessage stamps the length byte and
 * appends a CRC, and ReceiveMessage (or the SendTimeout wrapper) overwrites the same buffer with
 * the reply, whose byte 3 is the status the caller checks. The cached readmode is refreshed by
 * SetReadMode, GetReadMode and GetRealTimeParam, and most commands refuse to run while it is 1.
 * Background threads for real-time reads, alarm data and GPI events share the transport with the
 * command methods, and the isReal flag and the thread fields decide when they start and stop. A
 * second TCP transport is opened only for GPO writes and GPI listening.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SReaderAPI
{
	using Message = SerialReader.Message;

	/// <summary>
	/// Every reply frame parsed here has one layout: byte 0 counts the bytes after it, byte 1 is
	/// the address, byte 2 the echoed command, byte 3 the status, the payload starts at byte 4, and
	/// the last two bytes are the CRC.
	/// </summary>
	public class SerialReader : SReader
	{
		/// <summary>
		/// Main channel for every command and for the worker threads; ShutDown sets it to null.
		/// </summary>
		private SerialTransport _serialPort;
		/// <summary>
		/// Side channel on TCP port 8091, used only by SetGPO and the GPI listener; it is null
		/// while neither holds it.
		/// </summary>
		private SerialTransportTCP transportTCP;
		/// <summary>
		/// Reader address from the constructor; Connect turns it into the port name, and gpio_init
		/// passes it to the TCP transport.
		/// </summary>
		private string _readerUri;
		/// <summary>
		/// Cached reader mode; a value of 1 makes most configuration and tag commands throw
		/// ReaderCommException before anything is sent.
		/// </summary>
		private int readmode;
		/// <summary>
		/// Loop condition for RealStart and alarmStart; SetReadMode refuses to run while it is
		/// true.
		/// </summary>
		private bool isReal;
		private Thread gpio_thread;
		private Thread real_thread;
		private Thread alarm_thread;
		/// <summary>
		/// Set by AlarmDataReceiveStart: 1 makes alarmStart pair frames through TagDataParse_mix,
		/// and any other value parses each frame with TagDataParse.
		/// </summary>
		private int isUser;
		/// <summary>
		/// HRESULT compared with the one from a failed read, so that exact case is rethrown as
		/// TimeoutException.
		/// </summary>
		private const uint ErrorCodeSocketIOException = 2148734496u;
		/// <summary>
		/// Applied only inside Connect, so a value stored by SetRate takes effect the next time the
		/// port is opened.
		/// </summary>
		private int currentBaudRate = 115200;
		/// <summary>
		/// Applies in milliseconds to every command exchange; gpio_init adds 2000 to it for the TCP
		/// read timeout.
		/// </summary>
		private int timeout = 3000;//超时时间
		/// <summary>
		/// Starting value and reflected polynomial used by calcCrc.
		/// </summary>
		private UInt16 preset = 0xFFFF;
		private UInt16 polynomial = 0x8408;	

		/// <summary>
		/// Byte buffer for one frame, written with big-endian setters and read back either with
		/// getters that advance readIndex or with getters that take an absolute offset. Byte 0 is
		/// kept for the length byte, which SendMessage fills in on send and a received frame
		/// carries on receive.
		/// </summary>
		public class Message
				{
					/// <summary>
					/// Capacity is fixed; a write past the end throws from the array access or from
					/// Array.Copy, and the buffer never grows.
					/// </summary>
					public byte[] data;
					/// <summary>
					/// Next free position; it starts at 1 so that byte 0 stays free for the length.
					/// </summary>
					public int writeIndex;
					/// <summary>
					/// Starts at 0; reply parsers usually set it to 4 to skip the length, address,
					/// command and status bytes.
					/// </summary>
					public int readIndex;

					public Message()
					{
						data = new byte[256];
						writeIndex = 1;
					}

					public Message(int size)
					{
						data = new byte[size];
						writeIndex = 1;
					}

					public void setu8(int val)
					{
						// Only the low 8 bits are kept, so 0x1FF is written as 0xFF.
						data[writeIndex++] = (byte)(val & 0xFF);
					}

					/// <summary>
					/// Writes the high byte first: 0x1234 becomes 0x12 followed by 0x34.
					/// </summary>
					public void setu16(int val)
					{
						data[writeIndex++] = (byte)((val >> 8) & 0xFF);
						data[writeIndex++] = (byte)((val) & 0xFF);
					}

					/// <summary>
					/// Writes four bytes, most significant first; a negative value such as -1
					/// becomes FF FF FF FF.
					/// </summary>
					public void setu32(int val)
					{
						data[writeIndex++] = (byte)((val >> 24) & 0xFF);
						data[writeIndex++] = (byte)((val >> 16) & 0xFF);
						data[writeIndex++] = (byte)((val >> 8) & 0xFF);
						data[writeIndex++] = (byte)((val) & 0xFF);
					}

					public void setbytes(byte[] array)
					{
						// A null array writes nothing and leaves writeIndex unchanged.
						if (array != null)
							setbytes(array, 0, array.Length);
					}

					public void setbytes(byte[] array, int start, int length)
					{
						System.Array.Copy(array, start, this.data, this.writeIndex, length);
						this.writeIndex += length;
					}

					public int getu8()
					{
						return getu8at(readIndex++);
					}

					public int getu16()
					{
						int result = getu16at(readIndex);
						readIndex += 2;
						return result;
					}

					/// <summary>
					/// Reads the same two bytes as getu16 but treats them as signed, so FF FE gives
					/// -2.
					/// </summary>
					public short gets16()
					{
						short result = (short)getu16at(readIndex);
						readIndex += 2;
						return result;
					}

					public int getu24()
					{
						int result = getu24at(readIndex);
						readIndex += 3;
						return result;
					}

					public int getu32()
					{
						int result = getu32at(readIndex);
						readIndex += 4;
						return result;
					}

					/// <summary>
					/// Copies length bytes from readIndex into the start of destination, then moves
					/// readIndex past them.
					/// </summary>
					public void getbytes(byte[] destination, int length)
					{
						System.Array.Copy(this.data, this.readIndex, destination, 0, length);
						this.readIndex += length;
					}

					public int getu8at(int offset)
					{
						// The mask turns the byte into a value from 0 to 255.
						return (data[offset] & 0xFF);
					}

					/// <summary>
					/// Big-endian: the bytes 0x12, 0x34 at offset give 0x1234.
					/// </summary>
					public int getu16at(int offset)
					{
						return ((data[offset] & 0xFF) << 8) | (data[offset + 1] & 0xFF);
					}

					public int getu24at(int offset)
					{
						return ((data[offset] & 0xFF) << 16) | ((data[offset + 1] & 0xFF) << 8) | (data[offset + 2] & 0xFF);
					}

					/// <summary>
					/// A first byte of 0x80 or more gives a negative int; GetSerialNO casts to uint
					/// before formatting.
					/// </summary>
					public int getu32at(int offset)
					{
						return ((data[offset] & 0xFF) << 24) | ((data[offset + 1] & 0xFF) << 16) | ((data[offset + 2] & 0xFF) << 8) | (data[offset + 3] & 0xFF);
					}

				}






		/// <param name="uri"></param>
		/// <param name="st"></param>
		public SerialReader(string uri, SerialTransport st)
		{
  			Console.WriteLine("SerialReader");
			// Only stores the address and the transport; nothing is opened until Connect.
			_readerUri = uri;
			_serialPort =st;
		}

		/// <summary>
		/// Drops the leading slash only when the path starts with /COM, compared without regard to
		/// case: "/com3" becomes "com3", while "/dev/ttyS0" is returned unchanged.
		/// </summary>
		private static string UriPathToCom(string uriPath)
		{
			// Strip leading '/'
			if (uriPath.ToUpper().StartsWith("/COM"))
				return uriPath.Substring(1);
			else
				return uriPath;
		}

		/// <summary>
		/// Replaces any existing side channel with a new TCP connection to the same address on port
		/// 8091; with the default timeout the read timeout comes to 3000 + 2000 = 5000 ms.
		/// </summary>
		private void gpio_init()
		{
			if( transportTCP!=null)
			{
				transportTCP.Shutdown();
			}
			transportTCP = new SerialTransportTCP(_readerUri);
			transportTCP.TcpPort = 8091;
			transportTCP.open();
			transportTCP.WriteTimeout = timeout;
			transportTCP.ReadTimeout = timeout+2000;
		}

		/// <summary>
		/// 连接
		/// </summary>
		/// <exception cref="ReaderCommException">连接失败则提示异常信息</exception>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public override void Connect()
		{
			Console.WriteLine("connect begin1");
			// If the port is already open the method returns at once, so a changed baud rate or
			// port name is not applied.
			if (_serialPort.IsOpen)
			{
				OnLog("Serial port " + _serialPort.PortName + " already open");
				return;
			}
			
			_serialPort.PortName = UriPathToCom(_readerUri);

			Console.WriteLine("com: "+_serialPort.PortName );
			_serialPort.BaudRate = currentBaudRate;
			// TCP port 8090 is set on the main channel, next to port 8091 that gpio_init uses for
			// the side channel.
			_serialPort.TcpPort = 8090;

			_serialPort.open();
			_serialPort.WriteTimeout = timeout;//ms
			_serialPort.ReadTimeout = timeout;//ms
			_serialPort.Flush();

		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public override void ShutDown()
		{
		
			// Worker threads are stopped before the transports they read from are closed;
			// AlarmDataReceiveStop also sends its stop command through _serialPort, so it has to
			// run while the port still exists.
			if (gpio_thread != null)
			{
				Gpi_Listeners_stop();
				gpio_thread = null;
			}
			if (real_thread != null)
			{
				RealTimeReadStop();
				real_thread = null;
			}
			if (alarm_thread != null)
			{
				AlarmDataReceiveStop();
				alarm_thread = null;
			}
			// Each field is cleared after its shutdown, so a second ShutDown call does nothing.
			if (_serialPort != null)
			{
				_serialPort.Shutdown();
				_serialPort = null;
			}
			if (transportTCP != null)
			{
				transportTCP.Shutdown();
				transportTCP = null;
			}

		}

		/// <summary>
		/// CRC-16 processed least significant bit first: each byte is XORed into the low byte,
		/// followed by eight shifts that XOR in the polynomial whenever the bit shifted out was 1.
		/// No final XOR is applied and SendMessage appends the result low byte first, so running
		/// this over a whole frame including its CRC gives 0, which is the test ReceiveMessage
		/// applies.
		/// </summary>
		private UInt16 calcCrc(byte[] message, int length) { 
			int i, j;
			UInt16 crcValue = preset;

			for (i = 0; i < length; i++) { 
				crcValue = (UInt16)(crcValue ^ (message[i] & 0xFF));
				for (j = 0; j < 8; j++) {
					if ((crcValue & 0x0001) == 0x0001) {
							crcValue = (UInt16)((crcValue >> 1) ^ polynomial);
					} else {
							crcValue = (UInt16)(crcValue >> 1);
					}
				}
			}
			return crcValue;
		}

		/// <summary>
		/// Returns the cached mode without asking the reader.
		/// </summary>
		public override int getCurReadMode()
		{
			return readmode;
		}
		
		/// <summary>
		/// Receives one frame from a byte stream that may start in the middle of a frame. It first
		/// drops single bytes until one of at least 5 turns up to serve as the length, then reads
		/// that many bytes after it. If the CRC over the buffered frame fails, it takes the next
		/// byte as a new length and slides the buffer left by one; it then either checks the
		/// shorter frame already buffered or, when that frame reaches past the bytes received so
		/// far, reads the missing bytes and tries again.
		/// </summary>
		private int rece(int timeout, Message m)
		{
			byte []arry = new byte[256];
			byte []rece = new byte[256];

			int reLen = 1;//待接收数据
			int received =0;//已接收数据
			int Len = 0;//数据长度
			int restLen = 0;//剩余未读数据长度
			try
			{
				while(true)
				{
					// Reads one byte at a time; a value below 5 cannot be a length, since a reply
					// has at least the address, command, status and two CRC bytes.
					_serialPort.ReceiveBytes(reLen,arry,0);
					Len = arry[0];
					if(Len >= 5)
					{
						break;
					}
				}

				bool again = true;
				while (again)
				{
					again = false;
					while (received < Len)
					{
						// Bytes land after the length byte and after any bytes kept from an
						// earlier attempt, starting at offset reLen.
						received += _serialPort.ReceiveBytes(Len - received, arry,reLen+received);
					}
					Array.Copy(arry,rece,arry[0]+1);


					while(true)
					{
						Console.Write("Receive:");
					
						for(int i = 0; i < arry[0]+1;i++)
						{
							Console.Write(arry[i].ToString("X2"));
						}
						Console.WriteLine("");
						Len = rece[0];
						// A zero CRC over the length byte plus the body accepts the frame.
						if(calcCrc(rece,rece[0]+1)==0)
						{
							break;
						}

						restLen = arry[1];
						// The candidate frame needs restLen+1 bytes, but after the shift only Len
						// are buffered. Example: with Len 10 and a next byte of 14, reLen becomes
						// 10 and Len becomes 14+1-10 = 5, so 5 more bytes are read after the 10
						// kept ones.
						if(restLen > Len-1)
						{
							reLen = arry[0];
							Len = restLen+1-arry[0];
							Array.Copy(arry,1,arry,0,arry[0]);
							received = 0;
							again = true;
							break;
						}
						// The candidate fits inside the buffer: it is copied out for the CRC
						// check, and arry is shifted by one so that its first byte is the new
						// length.
						Array.Copy(arry,1,rece,0,restLen+1);
						Array.Copy(arry,1,arry,0,arry[0]);
						Console.Write("crc:");
						for(int i = 0; i < restLen+1;i++)
						{
							Console.Write(arry[i].ToString("X2"));
						}
						Console.WriteLine("");
					}
				}
				
				// Len+1 bytes, the length byte plus the body, go into the caller's Message.
				Array.Copy(arry, m.data,Len+1);			

				return 0;
			}
			catch (Exception e)
			{
				// Only the HRESULT that matches ErrorCodeSocketIOException becomes a
				// TimeoutException; every other exception is rethrown.
				uint errorCode = (uint)Marshal.GetHRForException(e);
				if (errorCode == ErrorCodeSocketIOException)
					throw new TimeoutException("Timeout");
				else
					throw e;
			}
		}

		/// <summary>
		/// Receives a reply to cmd and skips any bytes ahead of it. It reads four bytes as length,
		/// address, command and status; until the address is 0 or 0xFF, the command equals cmd and
		/// the status is 0, it drops the first byte and reads one more. Once aligned it reads the
		/// rest of the frame, and no CRC is checked here.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private int ReceiveMessage_real(int timeout, Message m, int cmd)
		{
			int expectedLength = 4;
			int receivedLength = 3;
			int received = 0;
			int len, addr, cmd_recv, status;
			try
			{
				while (received < expectedLength)
				{
					received += _serialPort.ReceiveBytes(expectedLength - received, m.data, received);
					Console.WriteLine("receiveBytes:"+received);
				}
			}
			catch (Exception e)
			{
				uint errorCode = (uint)Marshal.GetHRForException(e);
				if (errorCode == ErrorCodeSocketIOException)
					throw new TimeoutException("Timeout");
				else
					throw e;
			}
			Console.WriteLine("receiveBytes:"+received);
			Console.Write("Receive11:");
			for (int i = 0; i < 4; i++)
			{
				Console.Write(m.data[i].ToString("X2"));
			}
			Console.WriteLine("");
			while(true)
			{
				len = m.data[0];
				addr = m.data[1];
				cmd_recv = m.data[2];
				status = m.data[3];
				Console.WriteLine("len:"+len);
				Console.WriteLine("addr:"+addr);
				Console.WriteLine("cmd:"+cmd_recv);
				Console.WriteLine("status:"+status);
				if((addr == 0 || addr == 0XFF)&&(cmd_recv == cmd)&&(status == 0))
					break;
				Console.WriteLine("ReTry11111");
				// Slides the four-byte window left by one; the next byte received fills position
				// 3.
				Array.Copy(m.data, 1, m.data,0,3);
				received =	_serialPort.ReceiveBytes(1, m.data,3);
				Console.Write("Receive22:");
				
				for (int i = 0; i < 4; i++)
				{
					Console.Write(m.data[i].ToString("X2"));
				}
				Console.WriteLine("");
			}
					Console.WriteLine("ReTry11111");
				try
				{

				// receivedLength starts at 3 because the address, command and status already sit
				// in bytes 1 to 3; with a length byte of 10 the loop reads 7 more bytes into bytes
				// 4 to 10.
				while (receivedLength < len)
				{
					receivedLength += _serialPort.ReceiveBytes(len - receivedLength, m.data,expectedLength+receivedLength-3);
				}
			}
			catch (Exception e)
			{
				uint errorCode = (uint)Marshal.GetHRForException(e);
				if (errorCode == ErrorCodeSocketIOException)
					throw new TimeoutException("Timeout");
				else
					throw e;
			}
			return 0;

		}

		/// <summary>
		/// Reads one frame into m.data: a single length byte, then exactly that many bytes at
		/// offsets 1 to len, then checks that the CRC over all len+1 bytes is 0 and throws
		/// ReaderCommException if it is not. The read timeout it sets on the transport stays in
		/// force for later reads.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private int ReceiveMessage(int timeout, Message m)
		{
			_serialPort.ReadTimeout = timeout;
			int expectedLength = 1;
			int receivedLength = 0;
			// This first read is outside the try, so an exception here is passed on without being
			// turned into a TimeoutException.
			_serialPort.ReceiveBytes(expectedLength,m.data,0);
			int len = m.data[0];
			try
			{

				while (receivedLength < len)
				{
					// Partial reads add up; each one continues at offset 1 plus the number of
					// bytes already received.
					receivedLength += _serialPort.ReceiveBytes(len - receivedLength, m.data,expectedLength+receivedLength);
				}
			}
			catch (Exception e)
			{
				uint errorCode = (uint)Marshal.GetHRForException(e);
				if (errorCode == ErrorCodeSocketIOException)
					throw new TimeoutException("Timeout");
				else
					throw e;
			}

			if (calcCrc(m.data, len+1) != 0)
			{	
				throw new ReaderCommException("CRC校验失败");
			}

			return 0;
		}

		/// <summary>
		/// Sends the text as raw bytes in Encoding.Default and collects the reply in reads of up to
		/// 1024 bytes, treating a read shorter than 1024 as the end. Any exception, a timeout
		/// included, ends reading without an error, and null is returned when no byte arrived.
		/// </summary>
		public override string sendMessage(string str)
		{
			_serialPort.SendBytes(System.Text.Encoding.Default.GetBytes(str).Length,System.Text.Encoding.Default.GetBytes(str),0);
			List<Byte> total = new List<Byte>();
			Byte[] recebuf  = new Byte[1024];
			String result = null;
			try{

			int recLen;
			while ((recLen = _serialPort.ReceiveBytes(1024,recebuf,0)) > 0)
			{
					for (int i = 0; i < recLen; i++)
					{
						total.Add(recebuf[i]);
					}
	                
	                if (recLen < recebuf.Length)
	                {
	                    break;//已经接收最后的一点了
	                }
	        }
	        }catch(Exception){}
	        if(total.Count > 0)
	        	result = System.Text.Encoding.Default.GetString(total.ToArray());
			return result;
		}

		/// <summary>
		/// Flushes the transport, sends m and reads the reply back into the same buffer. Afterwards
		/// m.data holds the response while writeIndex and readIndex still hold the request's
		/// values, so callers read with getu8at or reset readIndex.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private Message SendTimeout(int timeout, Message m)
		{
			_serialPort.Flush();
			SendMessage(timeout, m);
			ReceiveMessage(timeout, m);			
			return m;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private void SendMessage(int timeout, Message m)
		{
			// The length byte counts every byte after itself once the two CRC bytes are added:
			// after setu8(0xFF) and setu8(0x21), writeIndex is 3, so byte 0 becomes 4 and the
			// frame sent is 04 FF 21 crcLow crcHigh.
			m.data[0] = (byte)(m.writeIndex + 1);
			// The CRC covers the length byte and the body, then is appended low byte first.
			int crc = calcCrc(m.data, m.writeIndex);
			m.setu8(crc & 0xFF);
			m.setu8((crc >> 8) & 0xFF);
	        int len = m.writeIndex;			
			_serialPort.SendBytes(len,m.data,0);
		}

		/// <summary>
		/// Accepts only a 0x21 reply with status 0 and returns null otherwise; the twelve fields
		/// follow in order from byte 4.
		/// </summary>
		private ReaderInfo ParseReaderInfo(Message m)
		{

			if ((m.getu8at(2) == 0x21) && (m.getu8at(3) == 0))
			{
				ReaderInfo info = new ReaderInfo();
				m.readIndex = 4;
																   
				info.VersionH = m.getu8();
				info.VersionL = m.getu8();
				info.Type = m.getu8();
				info.Tr_type = m.getu8();
				info.MaxFre = m.getu8();
				info.MinFre = m.getu8();
				info.Power = m.getu8();
				info.Scntm = m.getu8();
				info.Ant = m.getu8();
				info.Reserved = m.getu8();
				info.Reserved_a = m.getu8();
				info.CheckAnt = m.getu8();
				return info;
			}
			return null;
		}

		/// <summary>
		/// Sends command 0x21 and keeps receiving until a frame echoes 0x21, dropping replies to
		/// other commands that are still in the stream.
		/// </summary>
		public override ReaderInfo GetReaderInfo()
		{
			int retry=0;
			Message m;
			while(true)
			{
				if(retry>10)
				{
					throw new ReaderCommException("获取读写器信息失败");
				}
				m = new Message();
				m.setu8(0xFF);
				m.setu8(0x21);
				_serialPort.Flush();
				SendMessage(timeout, m);
				
				bool received = true;
				do
				{
					if(ReceiveMessage(timeout, m)==-1)
					{
						received = false;
						break;
					}	
					m.readIndex = 2;
				}
				while (0x21!= m.getu8());
				if (received)
					break;
			}
			// The command check left readIndex at 3, so this reads the status byte.
			int status = m.getu8();
			if (status != 0)
			{
				throw new ReaderCodeException("读写器信息获取失败：", status);
			}
			return ParseReaderInfo(m);
		}
		public override void SetRate(int rate)
		{
			this.currentBaudRate=rate;
		}
		public override int GetRate()
		{
			
			return currentBaudRate;
		}
		/// <summary>
		/// Command 0x2F with one byte applies a single power value; SetPortReadPower reuses 0x2F
		/// with one byte per antenna.
		/// </summary>
		public override void SetReaderPower(int power)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x2F);
			m.setu8(power);
			SendTimeout(timeout, m);
			// The status is byte 3 of the reply that SendTimeout left in m.data.
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("读写器读功率设置失败：", status);
			}
		}

		/// <summary>
		/// type sets the expected array length: 32 needs 4 values, 38 needs 8, and any other value
		/// needs 16.
		/// </summary>
		public override void SetPortReadPower(int[] antPower, int type)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			if (type ==32)
			{
				if (antPower.Length != 4)
				{
					throw new ReaderCommException("数组长度必须为4");
				}
			}
			else if (type ==38)
			{
				if (antPower.Length != 8)
				{
					throw new ReaderCommException("数组长度必须为8");
				}
			}
			else
			{
				if (antPower.Length != 16)
				{
					throw new ReaderCommException("数组长度必须为16");
				}
			}

			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x2F);
			m.setu8(antPower[0]);
			m.setu8(antPower[1]);
			m.setu8(antPower[2]);
			m.setu8(antPower[3]);
			// Values 5 to 8 are sent for types 38 and 39 and values 9 to 16 only for type 39; for
			// any other type only the first four go out.
			if (type == 38 || type == 39)
			{
				m.setu8(antPower[4]);
				m.setu8(antPower[5]);
				m.setu8(antPower[6]);
				m.setu8(antPower[7]);
			}
			if (type == 39)
			{
				m.setu8(antPower[8]);
				m.setu8(antPower[9]);
				m.setu8(antPower[10]);
				m.setu8(antPower[11]);
				m.setu8(antPower[12]);
				m.setu8(antPower[13]);
				m.setu8(antPower[14]);
				m.setu8(antPower[15]);
			}
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if(status != 0)
			{
				throw new ReaderCodeException("读写器读功率设置失败：", status);
			}
		}
		/// <summary>
		/// Bit 7 marks the byte as a setting, and enable 0 sends 0. A power of 25 with enable set
		/// is sent as 0x80 | 25 = 0x99.
		/// </summary>
		public override void SetWritePower(int enable, int power)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x79);
			if(enable == 0)
			{
				m.setu8(0);
			}
			else
			{
				m.setu8(0X80 | power);
			}
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("读写器写功率设置失败：", status);
			}

		}
		/// <summary>
		/// The region code and the maximum frequency are combined into one byte with a bitwise OR;
		/// the minimum frequency follows in the next byte.
		/// </summary>
		public override void SetRegion(Region region)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			int value = ReaderRegion.getRegion(region);
			int maxFre = ReaderRegion.getRegionMaxFre(region);
			int minFre = ReaderRegion.getRegionMinFre(region);
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x22);
			m.setu8(maxFre | value);
			m.setu8(minFre);//设置最低频
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("频段设置失败：", status);
			}

		}
		public override void SetScanTime(int time)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x25);
			m.setu8(time);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("读取时间设置失败：", status);
			}

		}
		/// <summary>
		/// Antenna numbers 1 to 8 map to bits 0 to 7 of antLow and 9 to 16 to bits 0 to 7 of
		/// antHigh; other numbers and duplicates add nothing. For example, {1, 3, 10} gives antLow
		/// 0x05 and antHigh 0x02.
		/// </summary>
		public override void SetAntenna(int[] antList, int type)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			if (antList.Length == 0)
			{
				throw new ReaderCommException("至少要设置一根天线");
			}
			int antLow = 0;
			int antHigh = 0;
			for (int i = 0; i < antList.Length; i++)
			{
				if (antList[i] == 1)
				{
					antLow |= 0x01;
				}
				else if (antList[i] == 2)
				{
					antLow |= 0x02;
				}
				else if (antList[i] == 3)
				{
					antLow |= 0x04;
				}
				else if (antList[i] == 4)
				{
					antLow |= 0x08;
				}
				else if (antList[i] == 5)
				{
					antLow |= 0x10;
				}
				else if (antList[i] == 6)
				{
					antLow |= 0x20;
				}
				else if (antList[i] == 7)
				{
					antLow |= 0x40;
				}
				else if (antList[i] == 8)
				{
					antLow |= 0x80;
				}
				else if (antList[i] == 9)
				{
					antHigh |= 0x01;
				}
				else if (antList[i] == 10)
				{
					antHigh |= 0x02;
				}
				else if (antList[i] == 11)
				{
					antHigh |= 0x04;
				}
				else if (antList[i] == 12)
				{
					antHigh |= 0x08;
				}
				else if (antList[i] == 13)
				{
					antHigh |= 0x10;
				}
				else if (antList[i] == 14)
				{
					antHigh |= 0x20;
				}
				else if (antList[i] == 15)
				{
					antHigh |= 0x40;
				}
				else if (antList[i] == 16)
				{
					antHigh |= 0x80;
				}
			}

			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x3F);
			// Type 32 sends only the low mask; any other type sends a zero byte, then the high
			// mask, then the low mask.
			if (type != 32)
			{
				m.setu8(0x00);
				m.setu8(antHigh);
			}
			m.setu8(antLow);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if(status != 0)
			{
				throw new ReaderCodeException("天线配置错误:", status);
			}

		}
		public override void SetCheckAnt(int value)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x66);
			m.setu8(value);

			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("天线检测配置失败:", status);
			}

		}

		/// <summary>
		/// As with the other settings that share a command with a query, bit 7 set means write;
		/// GetHeartBeatTime sends 0 on the same command 0x78 to read the value back.
		/// </summary>
		public override void SetHeartBeatTime(int time)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x78);
			int value = 0x80;
			value |= time;
			m.setu8(value);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("心跳包设置失败:", status);
			}

		}

		public override void SetRetryTimes(int value)
		{
			
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			// The range 0 to 7 is checked before sending, and the value goes out as 0x80 | value,
			// so 3 is sent as 0x83.
			if (value > 7 || value < 0)
			{
				throw new ReaderCommException("重试次数超出范围:0~7");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x7B);
			m.setu8(0X80 | value);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("重写次数设置失败:", status);
			}
		}
		public override void SetProfile(int profile)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			if (profile > 3 || profile < 0)
			{
				throw new ReaderCommException("参数超出范围：0~3");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x7F);
			m.setu8(0X80 | profile);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("参数设置失败:", status);
			}
		}
		public override void SetDRM(bool enable)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			// DRM on is sent as 0x81 and off as 0x80; GetDRM queries with 0 on the same command.
			int isDrm = 0;
			if (enable == true)
			{
				isDrm = 0X01;
			}
			else
			{
				isDrm = 0;
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x90);
			m.setu8(0X80 | isDrm);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("DRM设置失败:", status);
			}

		}
		public override void  SetReturnLoss(int value)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			if (value > 20 || value < 0)
			{
				throw new ReaderCommException("参数非法：0~20");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x6E);
			m.setu8(0X80 | value);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("回波损耗设置失败:", status);
			}

		}
		public override void  SetTagLength(int len)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			// Only 0 and 1 are accepted, and unlike the other settings this byte is sent without
			// bit 7.
			if (len != 0 && 1 != len)
			{
				throw new ReaderCommException("参数非法：0~1");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x70);
			m.setu8(len);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("标签缓存设置失败:", status);
			}

		}
		/// <summary>
		/// Sends command 0x76 up to 100 times, each time flushing, sending and reading frames until
		/// one echoes 0x76. readmode is updated only after a zero status, and switching to 0 also
		/// stops the real-time thread.
		/// </summary>
		public override void  SetReadMode(int mode)
		{
			// Mode changes are refused while a real-time or alarm worker is receiving.
			if (isReal)
			{
				throw new ReaderCommException("正在接收数据中");
			}
			if (mode > 1 || mode < 0)
			{
				throw new ReaderCommException("参数非法：0~1");
			}
			int retry = 0;
			Message m;
			while(true)
			{
				retry++;
				if (retry > 100)
				{
					throw new ReaderCommException("模式设置失败，请重新设置");
				}
				m = new Message();
				m.setu8(0xFF);
				m.setu8(0x76);
				m.setu8(mode);
				_serialPort.Flush();
				SendMessage(timeout, m);
				
				bool received = true;
				do
				{
					if(ReceiveMessage(timeout, m)==-1)
					{
						received = false;
						break;
					}	
					m.readIndex = 2;
				}
				while (0x76 != m.getu8());
				if (received)
					break;
			}
			
			int status = m.getu8();
			if (status != 0)
			{
				throw new ReaderCodeException("读取模式设置失败:", status);
			}
		
			readmode = mode;
			if (this.readmode == 0)
			{
				RealTimeReadStop();
			}

		}
		/// <summary>
		/// Sends the IP address, mask and gateway as twelve single bytes with command 0xB1 and
		/// reads no reply. Each group is range-checked after it has been written into m, and an
		/// exception leaves the message unsent.
		/// </summary>
		public override void  SetIP(Ip_Info info)
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xB1);
			
			m.setu8(info.Ip1);
			m.setu8(info.Ip2);
			m.setu8(info.Ip3);
			m.setu8(info.Ip4);
			if (info.Ip1 > 255 || info.Ip2 > 255 || info.Ip3 > 255 || info.Ip4 > 255)
			{
				throw new ReaderCommException("ip字段范围0~255");
			}
			m.setu8(info.Mask1);
			m.setu8(info.Mask2);
			m.setu8(info.Mask3);
			m.setu8(info.Mask4);
			if (info.Mask1 > 255 || info.Mask2 > 255 || info.Mask3 > 255 || info.Mask4 > 255)
			{
				throw new ReaderCommException("ip字段范围0~255");
			}
			m.setu8(info.Gate1);
			m.setu8(info.Gate2);
			m.setu8(info.Gate3);
			m.setu8(info.Gate4);
			if (info.Gate1 > 255 || info.Gate2 > 255 || info.Gate3 > 255 || info.Gate4 > 255)
			{
				throw new ReaderCommException("ip字段范围0~255");
			}
			SendMessage(timeout, m);
			
		}
		/// <summary>
		/// The payload is protocol, pause time, filter time, Q and session, then an optional select
		/// mask (bank, 16-bit address, length, bytes) and an optional TID address and length. Parts
		/// that are not used are left out, so the frame length varies.
		/// </summary>
		public override void  SetRealTimeParam(RealTimeParam param, Gen2.Select filter)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			if (param == null)
			{
				throw new ReaderCommException("参数非法");
			}
			Message m = new Message();
			
			m.setu8(0xFF);
			m.setu8(0x75);
			m.setu8(param.Protocol);
			m.setu8(param.ReadPauseTime);
			m.setu8(param.FilterTime);
			m.setu8(param.Q);
			m.setu8(param.Session);
			if ( filter != null)
			{
				m.setu8((int)filter.bank);
				m.setu16(filter.maskAdr);
				m.setu8(filter.maskLen);
				m.setbytes(filter.maskData);
			}
			if(param.IsTid)
			{
				m.setu8(param.AdrTid);
				m.setu8(param.LenTid);
			}
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("实时参数配置失败:", status);
			}
		
		}
		public override void  SetAlarmMode(bool val)
		{
			
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xC4);
			if(val)
			{
				m.setu8(1);
			}
			else
				m.setu8(0);
			SendTimeout(timeout, m);
			// After the first reply, further frames are read with a 200 ms timeout until one
			// echoes 0xC4, so an unrelated frame still waiting in the stream does not pass the
			// check.
			int cmd = m.getu8at(2);
			while(cmd != 0xC4)
			{
				ReceiveMessage(200, m);
				cmd = m.getu8at(2);
			}
			
			if(m.getu8at(3) != 0)
			{
				throw new ReaderException("设置失败");
			}

		}
		public override void  SetAlarmTime(int time)
		{
			
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xc3);
			m.setu8(time);
			SendTimeout(timeout, m);
			if(m.getu8at(3) != 0)
			{
				throw new ReaderException("时间设置失败");
			}
		}
		public override void  SetAlarmData(bool isUser, int addr, int Userlen, int alarmAddr, int alarmLen, byte[] alarmData)
		{
			
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xc2);
			// When isUser is true, a 1 is followed by the 16-bit address and the length; otherwise
			// only a 0 is sent. The alarm address, length and data bytes come next in both cases.
			if(isUser)
			{
				m.setu8(1);
				m.setu16(addr);
				m.setu8(Userlen);
				
			}
			else
			{
				m.setu8(0);
				
			}
			m.setu16(alarmAddr);
			m.setu8(alarmLen);
			m.setbytes(alarmData);
			SendTimeout(timeout, m);
			if(m.getu8at(3) != 0)
			{
				throw new ReaderException("报警数据设置失败");
			}
		}
		public override void  SetFilter(bool isFilter, int addr, int len,byte[] data)
		{
			
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xc1);
			// A disabled filter sends only 0; an enabled one sends 1, the address, the length and
			// the data.
			if(isFilter)
			{
				m.setu8(1);
				m.setu16(addr);
				m.setu8(len);
				m.setbytes(data);
			}
			else
			{
				m.setu8(0);
			}
			SendTimeout(timeout, m);
			if(m.getu8at(3) != 0)
			{
				throw new ReaderException("过滤数据设置失败");
			}
		}

		/// <summary>
		/// Uses the same 0x77 query as GetReadMode and stores the mode byte from offset 4 in
		/// readmode; when that byte is 0 it returns null without reading further.
		/// </summary>
		public override RealTimeParam GetRealTimeParam()
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x77);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("实时参数获取失败:", status);
			}

			RealTimeParam param = new RealTimeParam();

			m.readIndex = 4;
			param.ReadMode = m.getu8();
			readmode = param.ReadMode;
			if (readmode == 0)
				return null;
			param.Protocol = m.getu8();
			param.ReadPauseTime = m.getu8();
			param.FilterTime = m.getu8();
			param.Q = m.getu8();
			param.Session = m.getu8();
			int MaskBank = m.getu8();
			int MaskAdr = m.getu16();
			int MaskLen = m.getu8();
			byte[] data = new byte[MaskLen];
			m.getbytes(data, MaskLen);
			// The mask takes up a fixed 32-byte field: after a 4-byte mask, 28 padding bytes are
			// skipped to reach the TID address.
			m.readIndex += (32 - MaskLen);

			Gen2.Select s = new Gen2.Select((Gen2.Bank)MaskBank, MaskAdr, MaskLen, data);
			param.Filter = s;
			param.AdrTid = m.getu8();
			param.LenTid = m.getu8();
			// The filter and TID flags come from the lengths, and a length of zero means off.
			param.IsFilter = MaskLen > 0;
			param.IsTid = param.LenTid > 0;
			return param;
		}
		/// <summary>
		/// Always returns 16 entries. When the length byte is 5, the byte at offset 4 is copied
		/// into all entries; otherwise sixteen bytes are read from offset 4 in antenna order.
		/// </summary>
		public override int[] GetPortReadPower()
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x94);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("天线功率获取失败:", status);
			}

			int[] list = new int[16];
			m.readIndex = 4;
			int wordLen = m.getu8at(0);
			if (wordLen == 5)
			{
				list[0] = m.getu8();
				list[1] = list[0];
				list[2] = list[0];
				list[3] = list[0];
				list[4] = list[0];
				list[5] = list[0];
				list[6] = list[0];
				list[7] = list[0];
				list[8] = list[0];
				list[9] = list[0];
				list[10] = list[0];
				list[11] = list[0];
				list[12] = list[0];
				list[13] = list[0];
				list[14] = list[0];
				list[15] = list[0];
			}
			else
			{
				list[0] = m.getu8();
				list[1] = m.getu8();
				list[2] = m.getu8();
				list[3] = m.getu8();
				list[4] = m.getu8();
				list[5] = m.getu8();
				list[6] = m.getu8();
				list[7] = m.getu8();
				list[8] = m.getu8();
				list[9] = m.getu8();
				list[10] = m.getu8();
				list[11] = m.getu8();
				list[12] = m.getu8();
				list[13] = m.getu8();
				list[14] = m.getu8();
				list[15] = m.getu8();
			}
			return list;
		}
		public override int GetHeartBeatTime()
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x78);
			m.setu8(0);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("心跳包时间获取失败:", status);
			}
			m.readIndex = 4;

			return m.getu8();
		}

		public override string GetSerialNO()
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x4C);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("设备序列号获取失败:", status);
			}
			m.readIndex = 4;

			// Formats the four bytes as unsigned hex with at least four digits: 0x0000ABCD gives
			// "abcd" and 0x1234ABCD gives "1234abcd".
			return ((uint)m.getu32()).ToString("x4");
		}

		public override int GetReturnLoss()
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x6E);
			m.setu8(0);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("回波损耗获取失败:",status);
			}
			m.readIndex = 4;

			return m.getu8();
			
		}
		public override int GetCacheTagLength()
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x71);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("缓存标签长度获取失败:", status);
			}
			return m.getu8at(4);

		}
		public override int GetCacheTagNum()
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x74);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("缓存标签数量获取失败:", status);
			}
			// The tag count is a big-endian 16-bit value at offsets 4 and 5.
			return m.getu16at(4);

		}

		/// <summary>
		/// Runs even in real-time mode: it flushes, sends 0x77 and reads until a 0x77 reply
		/// arrives, then caches and returns byte 4.
		/// </summary>
		public override int GetReadMode()
		{
			
			int retry = 0;
			Message m;
			while(true)
			{
				retry ++;
				if (retry > 10)
				{
					throw new ReaderCommException("获取读取模式失败");
				}
				m = new Message();
				m.setu8(0xFF);
				m.setu8(0x77);
				_serialPort.Flush();
				SendMessage(timeout, m);
				
				bool received = true;
				do
				{
					if(ReceiveMessage(timeout, m)==-1)
					{
						received = false;
						break;
					}	
					m.readIndex = 2;
				}
				while (0x77 != m.getu8());
				if (received)
					break;
			}
			
			int status = m.getu8();
			if (status != 0)
			{
				throw new ReaderCodeException("读取模式获取失败:", status);
			}
			int mode = m.getu8at(4);
			this.readmode = mode;
			return mode;

		}
		public override int GetWritePower()
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x7A);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("写功率获取失败:", status);
			}
			return m.getu8at(4);

		}		
		public override int GetRetryTimes()
		{
			
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x7B);
			m.setu8(0);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("重写次数获取失败:", status);
			}
			return m.getu8at(4);
		}
		public override int GetDRM()
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x90);
			m.setu8(0);
			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("DRM状态获取失败:", status);
			}
			return m.getu8at(4);
		}
		/// <summary>
		/// Sends 0xB3 with two zero bytes and reads without the flush that SendTimeout does; the
		/// addresses start at offset 5, one byte after the usual start of the payload.
		/// </summary>
		public override Ip_Info  GetIp()
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xB3);
			m.setu8(0);
			m.setu8(0);
			SendMessage(timeout, m);
			ReceiveMessage(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("IP获取失败:", status);
			}
			Ip_Info info = new Ip_Info();
			m.readIndex = 5;
			
			info.Ip1 = m.getu8();
			info.Ip2 = m.getu8();
			info.Ip3 = m.getu8();
			info.Ip4 = m.getu8();
			info.Mask1 = m.getu8();
			info.Mask2 = m.getu8();
			info.Mask3 = m.getu8();
			info.Mask4 = m.getu8();
			info.Gate1 = m.getu8();
			info.Gate2 = m.getu8();
			info.Gate3 = m.getu8();
			info.Gate4 = m.getu8();
			
			return info;
			
		}
		public override string  getVersion()
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xB4);

			SendTimeout(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("版本号获取失败:", status);
			}
			m.readIndex = 4;
			int v1 = m.getu8();
			int v2 = m.getu8();
			int v3 = m.getu8();
			int v4 = m.getu8();
			return v1+"."+v2+"."+v3+"."+v4;
		}
		/// <summary>
		/// The result is the first payload byte as received; the status byte is not consulted here
		/// or in GetAlarmTime.
		/// </summary>
		public override int  GetAlarmMode()
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xD4);

			SendTimeout(timeout, m);
			return m.getu8at(4);
		}
		public override int  GetAlarmTime()
		{
			
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xD3);
			SendTimeout(timeout, m);
			return m.getu8at(4);
		}
		/// <summary>
		/// Returns null unless the status is 0. The user-area address and length are present only
		/// when the flag byte is 1.
		/// </summary>
		public override AlarmData  GetAlarmData()
		{
			
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xd2);
			SendTimeout(timeout, m);
			AlarmData data = new AlarmData();
			if(m.getu8at(3)==0)
			{
				m.readIndex = 4;
				int isUser = m.getu8();
				int Addr = 0;
				int Len = 0;
				if(isUser==1)
				{
					Addr = m.getu16();
					Len = m.getu8();
				}
				int AlarmAddr = m.getu16();
				int alarmLen = m.getu8();
				data.AlarmLen = alarmLen;
				Console.WriteLine("len:"+alarmLen);
				// alarmLen is halved and rounded up to give the byte count: 5 gives 3 bytes and 4
				// gives 2, while data.AlarmLen keeps the value before halving.
				if(alarmLen%2>=1)
				{
					alarmLen = (alarmLen/2)+1;
				}
				else
				{
					alarmLen =alarmLen/2;
				}
				byte[] alarmData = new byte[alarmLen];
				m.getbytes(alarmData,alarmLen);
				Console.WriteLine("data:"+ByteFormat.ToHex(alarmData));
				if(isUser==1)
				{
					data.IsUser=true;
					data.Addr = Addr;
					data.Len = Len;
				}
				else 
					data.IsUser=false;
				data.AlarmAddr = AlarmAddr;
				data.ALarmData = alarmData;
				return data;
			}
			else
				return null;
		}
		public override FilterData  GetFilterData()
		{
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xd1);
			SendTimeout(timeout, m);
			FilterData data = new FilterData();
			int status = m.getu8at(3);
			if(status==0)
			{
				m.readIndex = 4;
				int isFilter = m.getu8();
				int Addr = 0;
				int len = 0;
				byte[] filterData = null;
				if(isFilter==1)
				{
					Addr = m.getu16();
					len = m.getu8();
					data.Len = len;
					// Same rounding as in GetAlarmData: 7 becomes 4 bytes, while data.Len keeps 7.
					if(len%2>=1)
					{
						len = (len/2)+1;
					}
					else
					{
						len =len/2;
					}
					filterData = new byte[len];
					m.getbytes(filterData,len);
				}
				if(isFilter==1)
				{
					data.IsFilter=true;
					data.Addr = Addr;
					data.Data = filterData;
				}
				else 
					data.IsFilter=false;
				
				return data;
			}
			else
				return null;
		}

		/// <summary>
		/// Maps a one-hot antenna mask byte to the antenna number, 0x04 to 3 and 0x80 to 8; zero or
		/// a mask with several bits set gives 0.
		/// </summary>
		private int antParse(int value)
		{
			int ant=0;
			switch (value)
			{
				case 0x01:
					ant = 1;
					break;
				case 0x02:
					ant = 2;
					break;
				case 0x04:
					ant = 3;
					break;
				case 0x08:
					ant = 4;
					break;
				case 0x10:
					ant = 5;
					break;
				case 0x20:
					ant = 6;
					break;
				case 0x40:
					ant = 7;
					break;
				case 0x80:
					ant = 8;
					break;
				default:
					break;
			}
			return ant;
		}
		/// <summary>
		/// Decodes one tag frame and raises OnTagRead; a frame with command 0xEE and status 0x28 is
		/// ignored. From offset 4 come the antenna mask, an optional tag count, the EPC length, the
		/// EPC bytes and the RSSI byte.
		/// </summary>
		private void TagDataParse(Message m)
		{
			if (((m.getu8at(2) == 0xEE) && (m.getu8at(3) == 0x28)))
			{
				return;
			}
				
			int readMode = m.getu8at(3);

			int number = 1;//1表示只有一个标签，
			m.readIndex = 4;
			int ant = antParse(m.getu8());
			int antenna = 0;
				
			Console.WriteLine("antNumber:"+ant);
		
			// The count byte is read only when the frame's byte 3 is 1 or the cached mode is 0;
			// otherwise number stays 1. A count of 0 raises nothing.
			if ((readMode == 1 || readmode == 0))
			{	
				number = m.getu8();
				
				if(number==0)
					return;
			}
			Console.WriteLine("ant:"+antenna);
			int len = m.getu8();
			byte[] epc = new byte[len];
			m.getbytes(epc, len);
			int rssi = m.getu8();
			TagData t = new TagData(ant, number, len, rssi, epc);
			OnTagRead(t);
		}
		
		/// <summary>
		/// Sends an inventory command (0x01), then reads one frame per tag until a status ends it.
		/// Statuses 0xF8 and 4 are reported through OnReadException, status 2 ends without a
		/// report, and a frame with status 1 is parsed as a tag and then ends the loop.
		/// </summary>
		public override void Inventry(Gen2.InventryValue value, Gen2.Select filter)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			if (value == null)
				throw new ReaderCommException("第一个参数不能为空");
				Message m = new Message();
				m.setu8(0xFF);
				m.setu8(0x01);
				m.setu8(value.q);
				m.setu8(value.session);
				if (filter != null)
				{
					m.setu8((int)filter.bank);
					m.setu16(filter.maskAdr);
					m.setu8(filter.maskLen);
					m.setbytes(filter.maskData);
				}
				if (value.isTID)
				{
					m.setu8(value.adrTID);
					m.setu8(value.lenTID);

				}
				// Target antennas 1 to 4 are sent as 0x80 to 0x83; any other number sends 0.
				if (value.isTarget)
				{
					m.setu8(value.target);
					int antValue = 0;

					if (value.ant == 1)
					{
						antValue = 0x80;
					}
					else if (value.ant == 2)
					{
						antValue = 0x81;
					}
					else if (value.ant == 3)
					{
						antValue = 0x82;
					}
					else if (value.ant == 4)
					{
						antValue = 0x83;
					}
					m.setu8(antValue);
					m.setu8(value.scanTime);
				}
				SendMessage(timeout, m);
				int status = 0;
				do //接收每一条标签
				{
					ReceiveMessage(timeout, m);
					status = m.getu8at(3);
	
					if (status == 0xF8)
					{
						OnReadException(new ReaderCodeException("天线检测错误", status));
						return;
					}
					else if (status == 2)
					{
						
						return;//消息接收完毕
					}
					
					else if (status == 4)
					{		
						OnReadException(new ReaderCodeException("读写器存储空间已满", status));
						return;
					}
					TagDataParse(m);//有标签数据
				}
				while (status != 1);
		}

		public override void Inventry_stop()
		{
			
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x93);
			// The stop command is sent without waiting for a reply.
			SendMessage(timeout, m);
		}
				
		/// <summary>
		/// Fills t from one half of a paired record. value 0 means the EPC half, whose antenna,
		/// count, length, EPC and RSSI go into their fields; a non-zero value stores the bytes as
		/// t.Data. A frame with command 0xEE and status 0x28 changes nothing.
		/// </summary>
		private void TagDataParse_mix(Message m,int value,TagData t)
		{
			if (((m.getu8at(2) == 0xEE) && (m.getu8at(3) == 0x28)))
			{
				return;
			}
				
			m.readIndex = 4;
			int ant = antParse(m.getu8());
			int number = m.getu8();
			int readMode = m.getu8();
			int len = m.getu8();
			byte[] epc = new byte[len];
			m.getbytes(epc,len);
			int rssi = m.getu8();
			if(value==0)
			{
				t.Ant=ant;
				t.Num = number;
				t.EpcLen = len;
				t.Rssi = rssi;
				t.EpcBytes = epc;
			}
			else
				t.Data = epc;
		}
		/// <param name="embed"></param>
		/// <param name="filter"></param>
		/// <exception cref="ReaderCommException"></exception>
		public override void Inventry_mix(Gen2.EmbedTagOp embed, Gen2.Select filter)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			if (embed == null)
				throw new ReaderCommException("Gen2.EmbedTagOp不能为空");
				Message m = new Message();
				m.setu8(0xFF);
				m.setu8(0x19);
				m.setu8(embed.q);
				m.setu8(embed.session);
				if (filter != null)
				{
					m.setu8((int)filter.bank);
					m.setu16(filter.maskAdr);
					m.setu8(filter.maskLen);
					m.setbytes(filter.maskData);
				}
				// After the optional select mask come the read bank, the 16-bit word address, the
				// length and the 32-bit access password.
				m.setu8((int)embed.bank);
				m.setu16(embed.ReadAdr);
				m.setu8(embed.ReadLen);
				m.setu32(embed.PassWord);
				if (embed.isTarget)
				{
					m.setu8(embed.Target);
					int antValue = 0;

					if (embed.ant == 1)
					{
						antValue = 0x80;
					}
					else if (embed.ant == 2)
					{
						antValue = 0x81;
					}
					else if (embed.ant == 3)
					{
						antValue = 0x82;
					}
					else if (embed.ant == 4)
					{
						antValue = 0x83;
					}
					m.setu8(antValue);
					m.setu8(embed.ScanTime);
				}
				TagData t =null;
				SendMessage(timeout, m);
				int status = 0;
				while (true) //接收每一条标签
				{
					ReceiveMessage(timeout, m);
					status = m.getu8at(3);
					if (248 == status)
						
					{
						OnReadException(new ReaderCodeException("天线检测错误", status));
						return;
					}
					else if (1 == status || (2 == status))
					{
						return;//消息接收完毕
					}
					
					else if (4 == status)
					{		
						OnReadException(new ReaderCodeException("读写器存储空间已满", status));
						return;
					}
					// Records arrive in pairs told apart by bit 7 of byte 6: a clear bit starts a
					// new TagData holding the EPC, and a set bit adds the read data to the TagData
					// from the previous frame and raises OnTagRead.
					int flag = m.getu8at(6)&0x80;
					
					if(flag==0)
					{
						t = new TagData();
						TagDataParse_mix(m,flag,t);
					}
					else
					{	
						TagDataParse_mix(m,flag,t);
						OnTagRead(t);
					}
				}		
		
		
		}
		/// <summary>
		/// Worker for alarm data that polls with a 300 ms timeout while isReal holds. Every
		/// exception, timeouts included, is swallowed so the loop just tries again. In the paired
		/// format, status 1, 2 or 4 ends the loop.
		/// </summary>
		private void alarmStart()
		{
			Console.WriteLine("RealStart");
			int receiveTimeout = 300;
			
			TagData t=null;
			while (isReal == true)
			{
				try
				{
					Message m = new Message();
					ReceiveMessage(receiveTimeout, m);
					int status = m.getu8at(3);
					if(isUser==1)
					{
						if (248 ==status)
						{
							continue;
						}
						else if (1 == status || (2 == status))
						{
							
							break;//消息接收完毕
						}
						
						else if (4 == status)
						{		
							OnReadException(new ReaderCodeException("读写器存储空间已满", status));
							break;
						}
						int flag = m.getu8at(6)&0x80;
						
						if(flag==0)
						{
							t = new TagData();
							TagDataParse_mix(m,flag,t);
						}
						else
						{	
							TagDataParse_mix(m,flag,t);
							OnTagRead(t);
						}
					}
					else
					{	
						TagDataParse(m);//有标签数据
					}
				}
				catch (Exception)
				{
				}
			}
			Console.WriteLine("alarm exit");
		}
		/// <param name="value">false表示epc，true表示epc+tid/用户区</param>
		public override void AlarmDataReceiveStart(int value)
		{
			// A second start while a worker exists does nothing.
			if (this.alarm_thread != null)
			{
				return;
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xc5);
			
			// Sends 0xC5 without reading a reply, then records the format and starts the
			// background thread, which takes every incoming frame from then on.
			SendMessage(timeout, m);
			this.isUser=value;
			this.isReal = true;
			alarm_thread = new Thread(new ThreadStart(alarmStart));
			alarm_thread.IsBackground = true;
			alarm_thread.Start();

		}

		public override void AlarmDataReceiveStop()
		{
			// Sends 0xD5 and waits 800 ms, then clears isReal and aborts and joins the worker
			// before dropping the reference.
			if (this.alarm_thread != null)
			{
				Message m = new Message();
				m.setu8(0xFF);
				m.setu8(0xd5);
				SendMessage(timeout, m);
				Thread.Sleep(800);
				this.isReal = false;
				alarm_thread.Abort();
				alarm_thread.Join();
				alarm_thread = null;
			}
		}
		/// <summary>
		/// Worker for real-time reads with a 1000 ms receive timeout; a frame echoing 0xD5 or a
		/// cleared isReal ends it, and timeouts and CRC failures are swallowed.
		/// </summary>
		private void RealStart()
		{
			Console.WriteLine("RealStart");
			int receiveTimeout = 1000;
			while (isReal == true)
			{
				try
				{
					Message m = new Message();
					ReceiveMessage(receiveTimeout, m);
					if (m.getu8at(2) == 0xd5)
					{
						break;
					}
						
					TagDataParse(m);//有标签数据
				}
				catch (Exception)
				{
				}
			}
			Console.WriteLine("RealStart exit");
		}

		/// <summary>
		/// Only sets isReal and starts the worker; no command is sent to the reader here.
		/// </summary>
		public override void RealTimeReadStart()
		{
			if (this.real_thread != null)
			{
				return;
			}
			isReal = true;
			real_thread = new Thread(new ThreadStart(RealStart));
			real_thread.IsBackground = true;
			real_thread.Start();
		}

		/// <summary>
		/// Clears isReal and waits 200 ms without joining; the worker stops once its current
		/// receive returns, which can take up to its 1000 ms timeout.
		/// </summary>
		public override void RealTimeReadStop()
		{
			if (real_thread != null)
			{
				this.isReal = false;
				Thread.Sleep(200);
				real_thread = null;
			}
		}

		/// <param name="epcData"></param>
		/// <param name="readData"></param>
		/// <param name="filter"></param>
		/// <returns></returns>
		/// <exception cref="ReaderCommException"></exception>
		/// <exception cref="ReaderCodeException"></exception>
		public override byte[] ReadSingleTag(byte[] epcData, Gen2.ReadData readData, Gen2.Select filter)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}

			if (readData == null)
			{
				throw new ReaderCommException("ReadData不能为null");
			}
			if (epcData == null && filter == null)
			{
				throw new ReaderCommException("epcData与filter不能同时为null");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x02);
			// EPC addressing sends the EPC word count and bytes first, so a 12-byte EPC is sent as
			// 6. Mask addressing puts 0xFF in that place and appends the bank, address, length and
			// mask after the access password, which is always 0 here.
			if (epcData != null)
			{
				int wordLen = epcData.Length / 2;
				m.setu8(wordLen);
				m.setbytes(epcData);
				m.setu8((int)readData.bank);
				m.setu8(readData.wordPtr);
				m.setu8(readData.len);
				m.setu32(0);//AccessPassword
			}
			else
			{

				m.setu8(0xff);
				m.setu8((int)readData.bank);
				m.setu8(readData.wordPtr);
				m.setu8(readData.len);
				m.setu32(0);//AccessPassword
				m.setu8((int)filter.bank);
				m.setu16(filter.maskAdr);
				m.setu8(filter.maskLen);
				m.setbytes(filter.maskData);

			}
			SendMessage(timeout, m);
			ReceiveMessage(timeout, m);
			int status = m.getu8at(3);
			if (status == 0)
			{
				// The payload length is the length byte minus 5 (address, command, status and two
				// CRC bytes), so a length byte of 17 gives 12 data bytes from offset 4.
				int len = m.getu8at(0) - 5;
				m.readIndex = 4;
				byte[] data = new byte[len];
				m.getbytes(data, len);
				return data;

			}
			else
			{
				throw new ReaderCodeException("状态码异常", status);
			}
		}
		/// <param name="epcData"></param>
		/// <param name="writeData"></param>
		/// <param name="filter"></param>
		/// <exception cref="ReaderCommException"></exception>
		/// <exception cref="ReaderCodeException"></exception>
		public override void WriteMemory(byte[] epcData, Gen2.WriteData writeData, Gen2.Select filter)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}

			if (writeData == null)
			{
				throw new ReaderCommException("writeData不能为null");
			}
			if (epcData == null && filter == null)
			{
				throw new ReaderCommException("epcData与filter不能同时为null");
			}
			// The word count must equal half the byte count: 4 words need 8 data bytes.
			if (writeData.wordLen != writeData.data.Length / 2)
			{
				throw new ReaderCommException("传入长度与实际数据不符");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x03);
			// The count of words to write comes first, before the block that addresses the tag.
			m.setu8(writeData.wordLen);
			if (epcData != null)
			{
				int wordLen = epcData.Length / 2;
				m.setu8(wordLen);
				m.setbytes(epcData);
				m.setu8((int)writeData.bank);
				m.setu8(writeData.wordPtr);
				m.setbytes(writeData.data);
				m.setu32(writeData.accessPassword);
			}
			else
			{

				m.setu8(0xff);
				m.setu8((int)writeData.bank);
				m.setu8(writeData.wordPtr);
				m.setbytes(writeData.data);
				m.setu32(writeData.accessPassword);
				m.setu8((int)filter.bank);
				m.setu16(filter.maskAdr);
				m.setu8(filter.maskLen);
				m.setbytes(filter.maskData);

			}
			SendMessage(timeout, m);
			ReceiveMessage(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("状态码异常", status);
			}
		}
		/// <param name="writeData"></param>
		/// <exception cref="ReaderCommException"></exception>
		/// <exception cref="ReaderCodeException"></exception>
		public override void WriteEPC(Gen2.WriteData writeData)
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}

			if (writeData.wordLen != writeData.data.Length / 2)
			{
				throw new ReaderCommException("传入长度与实际数据不符");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x04);
			// The order differs from WriteMemory: word count, then access password, then the EPC
			// bytes.
			m.setu8(writeData.wordLen);
			m.setu32(writeData.accessPassword);
			m.setbytes(writeData.data);

			SendMessage(timeout, m);
			ReceiveMessage(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("状态码异常", status);
			}

		}
		/// <param name="epcData"></param>
		/// <param name="killPassword"></param>
		/// <param name="filter"></param>
		/// <exception cref="ReaderCommException"></exception>
		/// <exception cref="ReaderCodeException"></exception>
		public override void KillTag(byte[] epcData, int killPassword, Gen2.Select filter)
		{

			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}

			if (epcData == null && filter == null)
			{
				throw new ReaderCommException("epcData与filter不能同时为null");
			}
			if (killPassword == 0)
			{
				throw new ReaderCommException("销毁密码不能为0");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x05);
			// The 32-bit password follows the EPC, or follows 0xFF and comes before the mask.
			if (epcData != null)
			{
				int wordLen = epcData.Length / 2;
				m.setu8(wordLen);
				m.setbytes(epcData);
				m.setu32(killPassword);
			}
			else
			{

				m.setu8(0xff);
				m.setu32(killPassword);

				m.setu8((int)filter.bank);
				m.setu16(filter.maskAdr);
				m.setu8(filter.maskLen);
				m.setbytes(filter.maskData);

			}
			SendMessage(timeout, m);
			ReceiveMessage(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("状态码异常", status);
			}

		}
		/// <param name="bank"></param>
		/// <param name="action"></param>
		/// <param name="accessPassword"></param>
		/// <param name="epcData"></param>
		/// <param name="filter"></param>
		/// <exception cref="ReaderCommException"></exception>
		/// <exception cref="ReaderCodeException"></exception>
		public override void LockTag(Gen2.LockBank bank, int action, int accessPassword, byte[] epcData, Gen2.Select filter)
		{

			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}

			if (epcData == null && filter == null)
			{
				throw new ReaderCommException("epcData与filter不能同时为null");
			}
			if (accessPassword == 0)
			{
				throw new ReaderCommException("访问密码不能为0");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x06);

			// The lock bank and action come before the access password in both addressing forms.
			if (epcData != null)
			{
				int wordLen = epcData.Length / 2;
				m.setu8(wordLen);
				m.setbytes(epcData);
				m.setu8((int)bank);
				m.setu8(action);
				m.setu32(accessPassword);
			}
			else
			{

				m.setu8(0xff);
				m.setu8((int)bank);
				m.setu8(action);
				m.setu32(accessPassword);

				m.setu8((int)filter.bank);
				m.setu16(filter.maskAdr);
				m.setu8(filter.maskLen);
				m.setbytes(filter.maskData);

			}
			SendMessage(timeout, m);
			ReceiveMessage(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("状态码异常", status);
			}

		}
		/// <param name="block"></param>
		/// <param name="epcData"></param>
		/// <param name="filter"></param>
		/// <exception cref="ReaderCommException"></exception>
		/// <exception cref="ReaderCodeException"></exception>
		public override void BlockErase(Gen2.BlockErase block, byte[] epcData, Gen2.Select filter)
		{

			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}

			if (epcData == null && filter == null)
			{
				throw new ReaderCommException("epcData与filter不能同时为null");
			}
			if (block == null)
			{
				throw new ReaderCommException("Gen2.BlockErase参数不能为空");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x07);

			if (epcData != null)
			{
				int wordLen = epcData.Length / 2;
				m.setu8(wordLen);
				m.setbytes(epcData);
				m.setu8((int)block.bank);
				m.setu8(block.wordPtr);
				m.setu8(block.len);
				m.setu32(block.accessPassword);
			}
			else
			{

				m.setu8(0xff);
				m.setu8((int)block.bank);
				m.setu8(block.wordPtr);
				m.setu8(block.len);
				m.setu32(block.accessPassword);
				m.setu8((int)filter.bank);
				m.setu16(filter.maskAdr);
				m.setu8(filter.maskLen);
				m.setbytes(filter.maskData);

			}
			SendMessage(timeout, m);

			ReceiveMessage(timeout, m);
			int status = m.getu8at(3);
			if (status != 0)
			{
				throw new ReaderCodeException("状态码异常", status);
			}

		}

		/// <summary>
		/// Reads the antenna, count, length, EPC and RSSI from offset 4. The antenna byte is passed
		/// on as received rather than through antParse, and the status byte is not consulted.
		/// </summary>
		public override TagData ReadSingleEPC()
		{
			if (readmode == 1)
			{
				throw new ReaderCommException("当前读写器属于实时模式，不支持此命令");
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0x0F);

			SendTimeout(timeout, m);
			m.readIndex = 4;
			int ant = m.getu8();
			int num = m.getu8();
			int len = m.getu8();
			byte[] epc = new byte[len];
			m.getbytes(epc, len);
			int rssi = m.getu8();
			
			return new TagData(ant, num, len, rssi, epc);
		}

		/// <summary>
		/// Builds the frame the same way as SendMessage but sends it on the TCP side channel and
		/// reads no reply. The channel is opened when needed and closed again afterwards unless the
		/// GPI listener thread is using it.
		/// </summary>
		public override void SetGPO(int id, int high, int time)
		{
			if (this._serialPort is SerialTransportNative)
			{
				throw new ReaderCommException("串口连接不支持此功能");
			}
			if(transportTCP == null)
			{
				gpio_init();
			}
			Message m = new Message();
			m.setu8(0xFF);
			m.setu8(0xB2);
			m.setu8(id);
			m.setu8(high);
			m.setu8(time);
			// Two trailing zero bytes complete the body before the length and the CRC are
			// computed.
			m.setu8(0);
			m.setu8(0);
			m.data[0] = (byte)(m.writeIndex + 1);
			int crc = calcCrc(m.data, m.writeIndex);
			m.setu8(crc & 0xFF);
			m.setu8((crc >> 8) & 0xFF);
			transportTCP.SendBytes(m.writeIndex, m.data, 0);
	
			if(this.gpio_thread==null)
			{
				transportTCP.Shutdown();
				transportTCP =null;
			}
		}

		/// <summary>
		/// Only one listener runs at a time, and the side channel opened here stays open until
		/// Gpi_Listeners_stop.
		/// </summary>
		public override void Gpi_Listeners_start()
		{
			if (this.gpio_thread != null)
			{
				throw new ReaderCommException("线程已启动，请先关闭");
			}
			if (this._serialPort is SerialTransportNative)
			{
				throw new ReaderCommException("串口连接不支持此功能");
			}
			if(transportTCP == null)
			{
				gpio_init();
			}
			gpio_thread = new Thread(new ThreadStart(Recive));
			gpio_thread.IsBackground = true;
			gpio_thread.Start();
		}

		/// <summary>
		/// Aborts the listener, waits 100 ms and closes the side channel even when no listener was
		/// running.
		/// </summary>
		public override void Gpi_Listeners_stop()
		{
			if (this.gpio_thread != null)
			{
				this.gpio_thread.Abort();
				Thread.Sleep(100);
				gpio_thread = null;

			}
			if(transportTCP != null)
			{
				transportTCP.Shutdown();
				transportTCP = null;
			}
		}
		/// <summary>
		/// Reads fixed 7-byte events in which byte 3 is the pin id and byte 4 its level; id 0 is
		/// ignored. A read that returns 0 ends the loop, and any exception is reported once through
		/// OnReadException before the thread exits.
		/// </summary>
		private void Recive()
		{
			Gpio_Pin  gpi = null;
			try
			{

			byte[] data = new byte[256];
			while(true)
			{
				int receiveLen=transportTCP.ReceiveBytes(7,data,0);
				if(receiveLen == 0)
				{
					break;
				}
				gpi = new Gpio_Pin();
				gpi.Id = data[3];
				gpi.High = data[4];
				if(gpi.Id!=0)
				{
					OnReadGpio(gpi);
				}
			}
			}catch(Exception e)
			{
				OnReadException(new ReaderException(e.Message));
			}
			Console.WriteLine("gpi 线程退出");
			
		}

		
		/// <summary>
		/// Sends one firmware chunk framed as 0xFF, a length byte, command 0x0D and the raw bytes,
		/// with no CRC, then makes a single read of up to 256 bytes. Success needs byte 2 of the
		/// reply to be 0x0D and byte 3 to be 0; an empty read or any other reply returns -1.
		/// </summary>
		private int writeFlash(int length, byte[] data, int offset)
		{
			List<byte> bList = new List<byte>();
			int len = data.Length;
			bList.Add(0xFF);
			// The length byte is data.Length, the whole array, and not length; FirmWare_Update
			// always passes a buffer whose size equals length.
			bList.Add((byte)len);
			bList.Add(0x0D);
			byte[] byteNew = new byte[length];
			Array.Copy(data, offset, byteNew, 0, length);
			bList.AddRange(byteNew);
			byte[] receiveData = new byte[256];
			this._serialPort.SendBytes(bList.Count,bList.ToArray(),0);
			int recLen = this._serialPort.ReceiveBytes(256,receiveData,0);
			if(recLen == 0)
			{
				return -1;
			}
			for( int i = 0;i<recLen;i++ )
			{
				Console.Write(" "+ receiveData[i]);
				
			}
			Console.WriteLine("");
			
			if (receiveData[2] == 0x0D && receiveData[3] == 0)
			{
				
				return 0;//返回成功
			}
			return -1;
		}

		/// <summary>
		/// Streams the file to the reader in chunks of up to 240 bytes and stops with
		/// ArgumentException as soon as a chunk is refused or the file gives fewer bytes than its
		/// size. A 500-byte file goes out as 240, 240 and 20 bytes, and chunks already sent stay
		/// written when a later one fails.
		/// </summary>
		public override void FirmWare_Update(string firmwarePath)
		{
			
			System.IO.BinaryReader stream = new System.IO.BinaryReader(new System.IO.FileStream(firmwarePath,System.IO.FileMode.Open, System.IO.FileAccess.Read));
			long size = new System.IO.FileInfo(firmwarePath).Length;
			

			// The using statement disposes the reader, and the file stream under it, after the
			// loop or on an exception.
			using (stream)
			while (size> 0)
			{
				const int BufferSize =240;
				byte[] Buffer = stream.ReadBytes(BufferSize);
				if (Buffer.Length == 0)
				{
					throw new ArgumentException("Firmware _stream too short.  Ran out of data before reaching declared length.");
				}
				if(writeFlash(Buffer.Length,Buffer,0) < 0)
				{
					
					throw new ArgumentException("升级失败");
				}
				size -=Buffer.Length;
			}
			
		
		}
	

	}
}

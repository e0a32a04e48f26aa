/*
 * Defines the exception and event-argument types used for reader errors, and plain data holders
 * for GPIO pins, network settings, reader information, real-time inventory settings, filters and
 * alarms. ReaderCodeException and ReaderCommException both derive from ReaderException, so one
 * catch of the base type covers status-code errors and communication errors.
 * ReaderExceptionEventArgs keeps only the text of such an exception. ReaderInfo and ReaderRegion
 * share one bit layout: ReaderRegion gives the top-two-bit values for each region, and ReaderInfo
 * decodes them back into a region number or name. The other classes only store what callers set
 * and do not check it.
 */
using System;
using System.IO.Ports;
using System.Timers;

namespace SReaderAPI
{
    //------------------------------------------------------------------------------------
    #region ENUM AND STRUCTURES INTERNALLY USED

    /// <summary>
    /// 读写器问题异常
    /// </summary>
    public class ReaderCodeException : ReaderException
    {
        /// <summary>
        /// Raw status value reported by the reader. It is kept unchanged even when
        /// faultCodeToMessage has no text for it.
        /// </summary>
        private int _code;

        /// <summary>
        /// 返回读写器返回的错误码
        /// </summary>
        public int Code
        {
            // Setting Code later changes only this value. Message still carries the description
            // built from the code passed to the constructor.
            set { this._code = value; }
            get { return this._code; }
        }

        /// <summary>
        /// 初始化一个异常实例
        /// </summary>
        /// <param name="message">异常信息</param>
        /// <param name="code">读写器返回的错误码</param>
        public ReaderCodeException(string message, int code)
            : base(message + faultCodeToMessage(code))
        {
            // By this point the base constructor has already built Message by appending the code's
            // description directly after the caller's text, with no separator. For example, a
            // message and code 0xFB give the message followed at once by the no-tag text from the
            // table below.
            _code = code;
        }

        /// <summary>
        /// 错误码说明
        /// </summary>
        static string faultCodeToMessage(int status)
        {
            string msg;

            // Matches on the whole int, so only the listed values, 0x04 to 0x17 and 0xF8 to 0xFF,
            // get a specific text. Gaps such as 0x06 to 0x08 and 0x0F, as well as zero, negative
            // numbers and values like 0x1FB, all fall to the default unknown-error text.
            switch (status)
            {
                case 0x04:
                    msg = "读写器存储已满";
                    break;

                case 0x05:
                    msg = "访问密码错误";
                    break;

                case 0x09:
                    msg = "销毁标签失败";
                    break;

                case 0x0A:
                    msg = "销毁密码不能全为0";
                    break;

                case 0x0B:
                    msg = "电子标签不支持此命令";
                    break;

                case 0x0C:
                    msg = "对该命令访问密码不能全为0";
                    break;

                case 0x0D:
                    msg = "电子标签已经被设置读保护";
                    break;

                case 0x0E:
                    msg = "电子标签没有被设置读保护，不需要解锁";
                    break;

                case 0x10:
                    msg = "有字节空间被锁定，写入失败";
                    break;

                case 0x11:
                    msg = "不能锁定";
                    break;

                case 0x12:
                    msg = "已经锁定，不能再次锁定";
                    break;

                case 0x13:
                    msg = "参数保存失败";
                    break;

                case 0x14:
                    msg = "无法调整";
                    break;

                case 0x15:
                    msg = "询查时间结束前返回";
                    break;

                case 0x16:
                    msg = "指定的询查时间溢出";
                    break;

                case 0x17:
                    msg = "本条消息之后还有消息";
                    break;

                case 0xF8:
                    msg = "检测天线错误";
                    break;

                case 0xF9:
                    msg = "命令执行错误";
                    break;

                case 0xFA:
                    msg = "有电子标签，但通讯不畅，操作失败";
                    break;

                case 0xFB:
                    msg = "无电子标签可操作";
                    break;

                case 0xFC:
                    msg = "电子标签返回错误代码";
                    break;

                case 0xFD:
                    msg = "命令长度错误";
                    break;

                case 0xFE:
                    msg = "不合法的命令";
                    break;

                case 0xFF:
                    msg = "参数错误";
                    break;

                default:
                    msg = "未知错误";
                    break;
            }

            return msg;
        }
    }

    /// <summary>
    /// 读写器通讯问题异常
    /// </summary>
    public class ReaderCommException : ReaderException
    {
        /// <summary>
        /// Never null after construction. The one-argument constructor stores an empty array, and
        /// the getter hands out a fresh copy each time, so callers cannot change the stored bytes.
        /// </summary>
        private byte[] _readerMessage;

        /// <summary>
        /// 返回读写器发送的原始消息
        /// </summary>
        public Byte[] ReaderMessage
        { get { return (byte[])_readerMessage.Clone(); } }
        /// <summary>
        /// 初始化一个实例
        /// </summary>
        public ReaderCommException(string message)
            : this(message, new byte[0])
        {
        }

        /// <summary>
        /// 初始化一个实例
        /// </summary>
        /// <param name="message">异常信息</param>
        /// <param name="readerMessage">读写器返回的原始消息</param>
        public ReaderCommException(string message, byte[] readerMessage)
            : base(message)
        {
            // The array is copied here so that later changes to the caller's buffer do not reach
            // the exception. A null readerMessage throws a NullReferenceException at this Clone
            // call.
            _readerMessage = (byte[])readerMessage.Clone();
        }
    }

    /// <summary>
    /// 读写器通讯错误事件参数
    /// </summary>
    public class ReaderExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Only the text is kept, not the exception itself. Handlers of this event therefore cannot
        /// read Code, ReaderMessage or TagReads.
        /// </summary>
        private string message;
        /// <summary>
        /// 读写器异常信息
        /// </summary>
        public string Message
        {
            get { return message; }
        }

        /// <summary>
        /// 初始化一个实例
        /// </summary>
        /// <param name="e">读写器异常实例</param>
        public ReaderExceptionEventArgs(ReaderException e)
        {
            // Reads e.Message at construction, so a null exception throws a NullReferenceException
            // here.
            message = e.Message;
        }
    }

    //GPIO变化事件
    /// <summary>
    /// GPIO变化事件
    /// </summary>
    public class GpioStatusEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the same Gpio_Pin object that was passed in, not a copy. Any later change to that
        /// pin's Id or High is seen through this property.
        /// </summary>
        private Gpio_Pin _Pin;
        public Gpio_Pin Gpio_Pin
        {
            get { return _Pin; }
        }
        public GpioStatusEventArgs(Gpio_Pin pin)
        {
            // The value is stored as given, and a null pin is accepted.
            _Pin = pin;
        }
    }

    /// <summary>
    /// 读写器异常处理
    /// </summary>
    public class ReaderException : Exception
    {
        /// <summary>
        /// Stays null unless a caller sets TagReads, because neither constructor fills it.
        /// </summary>
        private TagData[] tagReads;
        public ReaderException(string message) : base(message) { }

        public ReaderException(string message, Exception innerException) : base(message, innerException) { }
        public TagData[] TagReads
        {
            get { return tagReads; }
            set { tagReads = value; }
        }
    }

    #endregion ENUM AND STRUCTURES INTERNALLY USED
    //------------------------------------------------------------------------------------

    #region CUSTOM CLASS-------------------------------------------------------

    /// <summary>
    /// GPIO管脚
    /// </summary>
    public class Gpio_Pin
    {
        //Gpio Pin ID
        private int id;
        /// <summary>
        /// No range check. Any int is accepted as a pin number.
        /// </summary>
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
        //Gpio Pin Is High 1 or Low 0
        private int high;
        /// <summary>
        /// Stores whatever int it is given. Nothing here limits it to the 1 or 0 described above.
        /// </summary>
        public int High
        {
            get { return this.high; }
            set { this.high = value; }
        }


    }

    /// <summary>
    /// IP/Mask/Gateway
    /// </summary>
    public class Ip_Info
    {
        //IP
        private int ip1;
        private int ip2;
        private int ip3;
        private int ip4;
        public int Ip1
        {
            get { return this.ip1; }
            set { this.ip1 = value; }
        }
        public int Ip2
        {
            get { return this.ip2; }
            set { this.ip2 = value; }
        }
        public int Ip3
        {
            get { return this.ip3; }
            set { this.ip3 = value; }
        }
        public int Ip4
        {
            get { return this.ip4; }
            set { this.ip4 = value; }
        }
        //Mask
        private int mask1;
        private int mask2;
        private int mask3;
        private int mask4;
        public int Mask1
        {
            get { return this.mask1; }
            set { this.mask1 = value; }
        }
        public int Mask2
        {
            get { return this.mask2; }
            set { this.mask2 = value; }
        }
        public int Mask3
        {
            get { return this.mask3; }
            set { this.mask3 = value; }
        }
        public int Mask4
        {
            get { return this.mask4; }
            set { this.mask4 = value; }
        }
        //Gateway
        private int gate1;
        private int gate2;
        private int gate3;
        private int gate4;
        public int Gate1
        {
            get { return this.gate1; }
            set { this.gate1 = value; }
        }
        public int Gate2
        {
            get { return this.gate2; }
            set { this.gate2 = value; }
        }
        public int Gate3
        {
            get { return this.gate3; }
            set { this.gate3 = value; }
        }
        public int Gate4
        {
            get { return this.gate4; }
            set { this.gate4 = value; }
        }

        /// <summary>
        /// Joins the four octet fields with dots, with no padding or range check. A field holding
        /// 300 or -1 is printed as it stands, and Mask and Gate below build their text the same
        /// way.
        /// </summary>
        public string IP()
        {
            return ip1.ToString() + "." + ip2.ToString() + "." + ip3.ToString() + "." + ip4.ToString();
        }
        public string Mask()
        {
            return mask1.ToString() + "." + mask2.ToString() + "." + mask3.ToString() + "." + mask4.ToString();
        }
        public string Gate()
        {
            return gate1.ToString() + "." + gate2.ToString() + "." + gate3.ToString() + "." + gate4.ToString();
        }
    }


    /// <summary>
    /// 读写器信息
    /// </summary>
    public class ReaderInfo
    {
        //软件版本号
        private int versionH;
        private int versionL;
        //读写器类型
        private int type;
        //标签协议
        private int tr_type;
        //最大频率
        private int maxFre;
        //最小频率
        private int minFre;
        //功率
        private int power;
        //扫描时间
        private int scntm;
        //天线个数
        private int ant;
        //保留1
        private int reserved;
        //保留2
        private int reserved_a;
        //检测天线
        private int checkAnt;
        public int VersionH
        {
            get { return this.versionH; }
            set { this.versionH = value; }
        }

        public int VersionL
        {
            get { return this.versionL; }
            set { this.versionL = value; }
        }

        public int Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public int Tr_type
        {
            get { return this.tr_type; }
            set { this.tr_type = value; }
        }


        /// <summary>
        /// getCurrentRegion and getCurrentRegionString look only at the top two bits, mask 0xC0, of
        /// this value and of MinFre. The lower six bits do not affect the region result.
        /// </summary>
        public int MaxFre
        {
            get { return this.maxFre; }
            set { this.maxFre = value; }
        }

        public int MinFre
        {
            get { return this.minFre; }
            set { this.minFre = value; }
        }

        public int Power
        {
            get { return this.power; }
            set { this.power = value; }
        }

        public int Scntm
        {
            get { return this.scntm; }
            set { this.scntm = value; }
        }

        public int Ant
        {
            get { return this.ant; }
            set { this.ant = value; }
        }

        public int Reserved
        {
            get { return this.reserved; }
            set { this.reserved = value; }
        }

        public int Reserved_a
        {
            get { return this.reserved_a; }
            set { this.reserved_a = value; }
        }

        public int CheckAnt
        {
            get { return this.checkAnt; }
            set { this.checkAnt = value; }
        }

        /// <summary>
        /// Decodes the region from the top two bits of maxFre and minFre: the outer branch picks a
        /// row from maxFre, and the inner switch picks a column from minFre. For example, maxFre
        /// 0x45 and minFre 0x83 mask to 0x40 and 0x80, which gives 5. This is the inverse of
        /// ReaderRegion.getRegionMaxFre and getRegionMinFre, so a region number from 1 to 10
        /// written through those tables decodes back to the same number.
        /// </summary>
        public int getCurrentRegion()
        {
            byte cur_region = 0x00;
            if (0x00 == (maxFre & 0xC0))
            {
                switch (minFre & 0xC0)
                {
                    case 0x40:
                        cur_region = 1;
                        break;
                    case 0x80:
                        cur_region = 2;
                        break;
                    case 0xC0:
                        cur_region = 3;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (0x40 == (maxFre & 0xC0))
                {
                    switch (minFre & 0xC0)
                    {
                        case 0x00:
                            cur_region = 4;
                            break;
                        case 0x80:
                            cur_region = 5;
                            break;
                        case 0xC0:
                            cur_region = 6;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    if (0x80 == (maxFre & 0xC0))
                    {
                        switch (minFre & 0xC0)
                        {
                            case 0x00:
                                cur_region = 7;
                                break;
                            case 0x40:
                                cur_region = 8;
                                break;
                            case 0x80:
                                cur_region = 10;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        if (0xC0 == (maxFre & 0xC0))
                        {
                            switch (minFre & 0xC0)
                            {
                                case 0x00:
                                    cur_region = 9;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            // Returns 0 when the pair has no entry. Examples are both masks being 0x00, maxFre
            // masking to 0xC0 with minFre not 0x00, or maxFre masking to 0x80 with minFre masking
            // to 0xC0.
            return cur_region;
        }

        /// <summary>
        /// Uses the same decision table as getCurrentRegion, so each number has a matching name.
        /// For example, 1 matches "China 2", 5 matches "UKraine" and 9 matches "US 3".
        /// </summary>
        public string getCurrentRegionString()
        {
            string cur_region = null;
            if (0x00 == (maxFre & 0xC0))
            {
                switch (minFre & 0xC0)
                {
                    case 0x40:
                        cur_region = "China 2";
                        break;
                    case 0x80:
                        cur_region = "US";
                        break;
                    case 0xC0:
                        cur_region = "Korean";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (0x40 == (maxFre & 0xC0))
                {
                    switch (minFre & 0xC0)
                    {
                        case 0x00:
                            cur_region = "EU";
                            break;
                        case 0x80:
                            cur_region = "UKraine";
                            break;
                        case 0xC0:
                            cur_region = "Peru";
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    if (0x80 == (maxFre & 0xC0))
                    {
                        switch (minFre & 0xC0)
                        {
                            case 0x00:
                                cur_region = "China 1";
                                break;
                            case 0x40:
                                cur_region = "EU3";
                                break;
                            case 0x80:
                                cur_region = "Taiwan";
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        if (0xC0 == (maxFre & 0xC0))
                        {
                            switch (minFre & 0xC0)
                            {
                                case 0x00:
                                    cur_region = "US 3";
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            // Null, not an empty string, when the bit pair matches no region, so callers must
            // check before using the text.
            return cur_region;
        }

    }

    /// <summary>
    /// 实时参数
    /// </summary>
    public class RealTimeParam
    {
        /// <summary>
        /// Leaves every field at its default: all ints 0, both flags false, and Filter at its
        /// type's default.
        /// </summary>
        public RealTimeParam()
        {

        }

        /// <summary>
        /// Sets both flags to false explicitly. adrTID and lenTID stay 0, and filter keeps its
        /// default. Apart from the parameterless constructor, no constructor sets readMode, so it
        /// stays 0 until the ReadMode setter is used.
        /// </summary>
        public RealTimeParam(int protocol, int ReadPauseTime, int FilterTime, int q, int session)
        {
            this.protocol = protocol;
            this.ReadPauseTime = ReadPauseTime;
            this.FilterTime = FilterTime;
            this.q = q;
            this.session = session;
            this.isTID = false;
            this.isFilter = false;
        }

        /// <summary>
        /// TID address and length are stored as given, without regard to isTID. isFilter is forced
        /// to false, and filter keeps its default.
        /// </summary>
        public RealTimeParam(int protocol, int ReadPauseTime, int FilterTime, int q, int session, bool isTID, int adrTID, int lenTID)
        {
            this.protocol = protocol;
            this.ReadPauseTime = ReadPauseTime;
            this.FilterTime = FilterTime;
            this.q = q;
            this.session = session;
            this.isTID = isTID;
            this.adrTID = adrTID;
            this.lenTID = lenTID;
            this.isFilter = false;
        }

        /// <summary>
        /// The filter is stored as passed, even when isFilter is false. The TID fields stay 0.
        /// </summary>
        public RealTimeParam(int protocol, int ReadPauseTime, int FilterTime, int q, int session, bool isFilter, Gen2.Select filter)
        {
            this.protocol = protocol;
            this.ReadPauseTime = ReadPauseTime;
            this.FilterTime = FilterTime;
            this.q = q;
            this.session = session;
            this.isTID = false;
            this.isFilter = isFilter;
            this.filter = filter;
        }

        /// <summary>
        /// The only constructor that sets both the TID and filter settings at once. Each value is
        /// copied as given, with no validation.
        /// </summary>
        public RealTimeParam(int protocol, int ReadPauseTime, int FilterTime, int q, int session, bool isTID, int adrTID, int lenTID, bool isFilter, Gen2.Select filter)
        {
            this.protocol = protocol;
            this.ReadPauseTime = ReadPauseTime;
            this.FilterTime = FilterTime;
            this.q = q;
            this.session = session;
            this.isTID = isTID;
            this.adrTID = adrTID;
            this.lenTID = lenTID;
            this.isFilter = isFilter;
            this.filter = filter;
        }

        //是否过滤
        private bool isFilter;
        public bool IsFilter
        {
            set { this.isFilter = value; }
            get { return this.isFilter; }
        }

        //过滤条件
        private Gen2.Select filter;
        public Gen2.Select Filter
        {
            set { this.filter = value; }
            get { return this.filter; }
        }

        //是否有TID
        private bool isTID;
        public bool IsTid
        {
            set { this.isTID = value; }
            get { return this.isTID; }
        }

        //工作模式
        private int readMode;
        /// <summary>
        /// Only the setter can change this field. No constructor touches it.
        /// </summary>
        public int ReadMode
        {
            get { return this.readMode; }
            set { this.readMode = value; }
        }

        //读取的协议(ISO18000-6C/EPC-1GEN2)
        private int protocol;
        public int Protocol
        {
            get { return this.protocol; }
            set { this.protocol = value; }
        }

        //读取间隔时间
        private int readPauseTime;
        public int ReadPauseTime
        {
            get { return this.readPauseTime; }
            set { this.readPauseTime = value; }
        }

        //过滤时间
        private int filterTime;
        public int FilterTime
        {
            get { return this.filterTime; }
            set { this.filterTime = value; }
        }

        //Q值
        private int q;
        public int Q
        {
            get { return this.q; }
            set { this.q = value; }
        }

        //Session
        private int session;
        public int Session
        {
            get { return this.session; }
            set { this.session = value; }
        }

        //TID地址
        private int adrTID;
        public int AdrTid
        {
            get { return this.adrTID; }
            set { this.adrTID = value; }
        }

        //TID长度
        private int lenTID;
        public int LenTid
        {
            get { return this.lenTID; }
            set { this.lenTID = value; }
        }
    }

    /// <summary>
    /// Three static lookup tables keyed on the numeric value of SReader.Region. Each method casts
    /// the region to int and switches on values 1 to 10. The max and min tables produce the bit
    /// pair that ReaderInfo.getCurrentRegion decodes back.
    /// </summary>
    public class ReaderRegion
    {
        //射频频点数
        public static int getRegion(SReader.Region region)
        {
            // Any value outside 1 to 10 reaches default and returns 0. Some regions share a value:
            // 1 and 7 both give 19, and 6 and 10 both give 11.
            int number = (int)region;
            int fre = 0;
            switch(number) {
                case 1:
                    fre = 19;
                    break;
                case 2:
                    fre = 49;
                    break;
                case 3:
                    fre = 31;
                    break;
                case 4:
                    fre = 14;
                    break;
                case 5:
                    fre = 6;
                    break;
                case 6:
                    fre = 11;
                    break;
                case 7:
                    fre = 19;
                    break;
                case 8:
                    fre = 3;
                    break;
                case 9:
                    fre = 52;
                    break;
                case 10:
                    fre = 11;
                    break;
                default:
                    break;
            }
            return fre;
        }
        //获取频段最大频率
        public static int getRegionMaxFre(SReader.Region region)
        {
            // Only the top two bits are ever set here. Regions 1 to 3 give 0x00, 4 to 6 give 0x40,
            // 7, 8 and 10 give 0x80, and 9 gives 0xC0. Together with getRegionMinFre, region 8
            // gives 0x80 and 0x40, which getCurrentRegion maps back to 8.
            int number = (int)region;
            int fre = 0;
            switch(number) {
                case 1:
                    fre = 0;
                    break;
                case 2:
                    fre = 0;
                    break;
                case 3:
                    fre = 0;
                    break;
                case 4:
                    fre = 0x40;
                    break;
                case 5:
                    fre = 0x40;
                    break;
                case 6:
                    fre = 0x40;
                    break;
                case 7:
                    fre = 0x80;
                    break;
                case 8:
                    fre = 0x80;
                    break;
                case 9:
                    fre = 0xC0;
                    break;
                case 10:
                    fre = 0x80;
                    break;
                default:
                    break;
            }
            return  fre;
        }
        //获取频段最小频率
        public static int getRegionMinFre(SReader.Region region)
        {
            // Gives the minFre half of the bit pair; unknown values return 0. Region 10 gives
            // 0x80, and getCurrentRegion pairs it with max 0x80 to return 10, which is why 10 sits
            // in the 0x80 row rather than after 9.
            int number = (int)region;
            int fre = 0;
            switch(number) {
                case 1:
                    fre = 0x40;
                    break;
                case 2:
                    fre = 0x80;
                    break;
                case 3:
                    fre = 0xC0;
                    break;
                case 4:
                    fre = 0;
                    break;
                case 5:
                    fre = 0x80;
                    break;
                case 6:
                    fre = 0xC0;
                    break;
                case 7:
                    fre = 0;
                    break;
                case 8:
                    fre = 0x40;
                    break;
                case 9:
                    fre = 0;
                    break;
                case 10:
                    fre = 0x80;
                    break;
                default:
                    break;
            }
            return fre;
        }
    }

    /// <summary>
    /// Plain holder of a filter setting. Nothing checks that Addr and Len agree with the length of
    /// Data.
    /// </summary>
    public class FilterData
    {
        // 是否过滤
        private bool isFilter;        
        public bool IsFilter
        {
            set { this.isFilter = value;}
            get { return this.isFilter;}
        }

        // 过滤起始地址
        private int addr;        
        public int Addr
        {
            set { this.addr = value;}
            get { return this.addr;}
        }


        //数据
        private byte[] data;        
        /// <summary>
        /// The setter stores the caller's array itself, not a copy. Later changes to that array
        /// show through Data.
        /// </summary>
        public byte[] Data
        {
            set { this.data = value;}
            get { return this.data;}
        }

        //过滤长度
        private int len;
        public int Len
        {
            get { return this.len; }
            set { this.len = value; }
        }            
    }


    /// <summary>
    /// Plain holder of alarm settings; the backing fields are declared after the properties. No
    /// property validates its value or checks it against the others.
    /// </summary>
    public class AlarmData
    {
        //是否报警
        private bool isUser;        
        public bool IsUser
        {
            set { this.isUser = value;}
            get { return this.isUser;}
        }

        public int Addr
        {
            set { this.addr = value;}
            get { return this.addr;}
        }
            
        public int Len
        {
            set { this.len = value;}
            get { return this.len;}
        }
            
        public int AlarmAddr
        {
            set { this.alarmAddr = value;}
            get { return this.alarmAddr;}
        }
            
        /// <summary>
        /// Stores and returns the caller's array by reference. Nothing checks AlarmLen against the
        /// array's length.
        /// </summary>
        public byte[] ALarmData
        {
            set { this.alarmData = value;}
            get { return this.alarmData;}
        }
        
        public int AlarmLen
        {
            get { return this.alarmLen; }
            set { this.alarmLen = value; }
        }
        
        //数据
        private byte[] alarmData;
        //过滤开始地址
        private int addr;
        //过滤长度
        private int len;
        //EPC过滤地址
        private int alarmAddr;
        //EPC过滤长度
        private int alarmLen;
    }

    #endregion CUSTOM CLASS
}

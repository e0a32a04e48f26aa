/*
 * Holds a flat set of string and int values, each exposed through a get/set property over a
 * private field, with no logic linking one value to another. Nothing here computes, validates or
 * stores a value elsewhere, and no order of calls is required, so any property may be set or read
 * at any time. A property read before it is set yields 0 for an int or null for a string.
 */
using System.Net.NetworkInformation;
using System.Management;
using System.Net.Sockets;


namespace AlarmWPF
{
    class load
    {
        /// <summary>
        /// This is the backing field for Ip; it is declared apart from the grouped fields below,
        /// but Ip reads and writes it directly.
        /// </summary>
        string ip;
        /// <summary>
        /// Like every int property here, IsFilter accepts any int, including zero and negatives,
        /// because no range or meaning is enforced.
        /// </summary>
        public int IsFilter
        {
            get { return isFilter; }
            set { isFilter = value; }
        }
        public int FilterAddr
        {
            get { return filterAddr; }
            set { filterAddr = value; }
        }
        public string FilterData
        {
            get { return filterData; }
            set { filterData = value; }
        }
        public int Master
        {
            get { return master; }
            set { master = value; }
        }
        public string MasterIP
        {
            get { return masterIP; }
            set { masterIP = value; }
        }
        public int Day
        {
            get { return day; }
            set { day = value; }
        }
        public string UpgradeServerIP
        {
            get { return upgradeServerIP; }
            set { upgradeServerIP = value; }
        }
        public int UpgradeServerPort
        {
            get { return upgradeServerPort; }
            set { upgradeServerPort = value; }
        }
        public string UpgradeUser
        {
            get { return upgradeUser; }
            set { upgradeUser = value; }
        }
        /// <summary>
        /// UpgradePass is stored and returned unchanged as a plain string, just like the other
        /// string values.
        /// </summary>
        public string UpgradePass
        {
            get { return upgradePass; }
            set { upgradePass = value; }
        }
        public string ServerUri
        {
            get { return serverUri; }
            set { serverUri = value; }
        }
        public string Keys
        {
            get { return keys; }
            set { keys = value; }
        }
        public int PostTime
        {
            get { return postTime; }
            set { postTime = value; }
        }
        public int AlarmTime
        {
            get { return alarmTime; }
            set { alarmTime = value; }
        }
        public string DeviceNo
        {
            get { return deviceNo; }
            set { deviceNo = value; }
        }
        public string HouseCode
        {
            get { return houseCode; }
            set { houseCode = value; }
        }
        public string Ip
        {
            get { return ip; }
            set { ip = value; }
        }
        /// <summary>
        /// Gate reads and writes this field, so when tracing where Gate's value lives, look for
        /// gateway rather than a field named gate.
        /// </summary>
        string gateway;
        public string Gate
        {
            get { return gateway; }
            set { gateway = value; }
        }
        string mask;
        public string Mask
        {
            get { return mask; }
            set { mask = value; }
        }
        /// <summary>
        /// These are the backing fields for the properties above, and C# allows fields to be
        /// declared after the properties that use them. Until a setter runs, each int here reads 0
        /// and each string reads null.
        /// </summary>
        int isFilter;
        int filterAddr;
        string filterData;
        int master;
        string masterIP;
        int day;
        string upgradeServerIP;
        int upgradeServerPort;
        string upgradeUser;
        string upgradePass;
        string serverUri;
        string keys;
        int postTime;
        int alarmTime;
        string deviceNo;
        string houseCode;


        int startRead;
        public int StartRead
        {
            get { return startRead; }
            set { startRead = value; }
        }
        int stopRead;
        public int StopRead
        {
            get { return stopRead; }
            set { stopRead = value; }
        }
        /// <summary>
        /// StudentTime, like the other int values, carries no unit or bound here, so callers alone
        /// decide what the number means.
        /// </summary>
        int studentTime;
        public int StudentTime
        {
            get { return studentTime; }
            set { studentTime = value; }
        }
        string wifiname;
        public string WifiName
        {
            get { return wifiname; }
            set { wifiname = value; }
        }

        string wifipass;
        public string WifiPass
        {
            get { return wifipass; }
            set { wifipass = value; }
        }
        /// <summary>
        /// ClearTime defaults to 0 until set, and no minimum is applied if 0 or a negative number
        /// is assigned.
        /// </summary>
        int clearTime;

        public int ClearTime
        {
            get { return clearTime; }
            set { clearTime = value; }
        }

        /// <summary>
        /// NtpAddr is kept as raw text with no address parsing, so an empty string or null is
        /// stored exactly as given.
        /// </summary>
        string ntpAddr;
        public string NtpAddr
        {
            get { return ntpAddr; }
            set { ntpAddr = value; }
        }

    }
}

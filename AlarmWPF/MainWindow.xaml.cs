/*
 * Drives a tag reader from a WPF window: it connects over TCP or a serial port, reads and writes
 * alarm, filter, antenna, power, network and general parameters, and lists the tags the reader
 * streams back. btnConnect_Click creates the reader, subscribes TagRead and connects, then calls
 * btnGetParam_Click to set the shared 'type' field, initReaderParamControl to lay out the antenna
 * controls for that type, and initReader to fill the alarm controls. Most settings travel through
 * typed SReader calls, while the general and network parameters go as JSON commands through
 * sendMessage, serialized and parsed with Newtonsoft.Json. Tag events arrive off the UI thread and
 * are queued onto the dispatcher, where tagNumber, epcIndex and tagdata are kept in step. Save and
 * load copy a subset of the form to and from a single-line JSON file without touching the reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Management;

using System.Text.RegularExpressions;
using SReaderAPI;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace AlarmWPF
{
    public partial class MainWindow : Window
    {
       
        /// <summary>
        /// Null before the first connect and again after btnDisconnect_Click. Handlers that call
        /// into it are wrapped in try/catch, so when no reader is connected the
        /// NullReferenceException surfaces as the error message box.
        /// </summary>
        private SReader reader= null;
        /// <summary>
        /// Read only by TagRead, where it decides whether the Data column is filled for new rows
        /// and refreshed for repeated tags. It starts false.
        /// </summary>
        private bool isMixRead = false;
        /// <summary>
        /// The Id of the most recently added row. It is changed only inside the dispatched block in
        /// TagRead and by btnClear_Click, so both changes happen on the UI thread.
        /// </summary>
        private int tagNumber = 0;
        /// <summary>
        /// The reader type code from the parameter reply. It stays 0 until btnGetParam_Click
        /// succeeds, and 0 matches none of the listed codes, so it falls into the eight-antenna
        /// branch of every type check.
        /// </summary>
        int type = 0;
        /// <summary>
        /// Rows shown in dgTagResult. There is one row per distinct EPC, as guarded by epcIndex.
        /// </summary>
        private ObservableCollection<Tag> tagdata = new ObservableCollection<Tag>();
        /// <summary>
        /// Keys are EPC strings and each value is the TagData from that tag's first read. Only the
        /// keys are consulted, to tell new tags from repeats.
        /// </summary>
        Dictionary<string, TagData> epcIndex = new Dictionary<string, TagData>();
        /// <summary>
        /// Builds the port list, baud choices and power lists before any reader is connected.
        /// Connecting later calls initReaderParamControl, which may replace the power lists for the
        /// reader type.
        /// </summary>
        public MainWindow()
        {
            // Must run before anything else here, because the named controls below do not exist
            // until the XAML has been loaded.
            InitializeComponent();
            // Holds friendly device names such as "USB Serial Port (COM3)". btnConnect_Click pulls
            // the port name out of the parentheses.
            List<string> list = GetComPortNames();
            cbCom.ItemsSource = list;
            if (list.Count > 0)
            {
                cbCom.Text = list[0];
            }

            // The order matters, because btnConnect_Click maps the selected index to a baud rate
            // and never reads the item text.
            List<string> speed = new List<string>();
            speed.Add("57600");
            speed.Add("115200");
            cbRate.ItemsSource = speed ;
            // Index 1 is 115200. btnConnect_Click maps index 0 to 57600 and any other index to
            // 115200.
            cbRate.SelectedIndex = 1;
            // The values run 0..33 and start at 0, so a combo's SelectedIndex equals the power
            // value. The set and get handlers depend on this when they pass SelectedIndex straight
            // to the reader.
            List<int> power = new List<int>();
            // Builds 34 entries, 0 through 33.
            for (int i = 0; i <34; i++)
                power.Add(i)  ;
            // All nine combos share one list instance. Each keeps its own selection, so choosing a
            // value in one combo does not change the others.
            cbAnt1Power.ItemsSource = power;
            cbAnt2Power.ItemsSource = power;
            cbAnt3Power.ItemsSource = power;
            cbAnt4Power.ItemsSource = power;
            cbAnt5Power.ItemsSource = power;
            cbAnt6Power.ItemsSource = power;
            cbAnt7Power.ItemsSource = power;
            cbAnt8Power.ItemsSource = power;
            cbReadPower.ItemsSource = power;

            // The grid binds to tagdata. Tags must be added to this same collection, and only on
            // the UI thread.
            this.dgTagResult.ItemsSource = tagdata;
        }

        /// <summary>
        /// 获取串口号
        /// </summary>
        List<string> GetComPortNames()
        {
            List<string> str = new List<string>();
            // Asks WMI for Plug and Play devices whose ConfigManagerErrorCode is 0, which means
            // working devices only. Disabled or faulty ports do not appear. The using block
            // disposes the searcher when the scan ends.
            using ( ManagementObjectSearcher mos = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0")  ) 
            {
                foreach ( ManagementObject mo in mos.Get() )
                {
                    if ( mo != null )
                    {
                        if(mo["Name"] != null )
                        {
                            // Keeps only names containing "(COM", such as "USB Serial Port
                            // (COM3)". Other devices are skipped.
                            if(mo["Name"].ToString().Contains("(COM"))
                                 str.Add(mo["Name"].ToString());
                        }
                    }
                }
            }
            // May be empty. Entries come in the order WMI returns them.
            return str;
        }

        private void btnRefreshCOM_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the whole list and selects the first entry, so any earlier choice is lost
            // even if that port is still present.
            List<string> list = GetComPortNames();
            cbCom.ItemsSource = list;
            if (list.Count > 0)
            {
                cbCom.Text = list[0];
            }
        }

        /// <summary>
        /// Shows or enables the antenna controls according to the reader type. 'type' comes from
        /// btnGetParam_Click, so that must run first. The parameter is not read.
        /// </summary>
        private void initReaderParamControl(bool val)
        {
            // These types show four antennas: antennas 1 to 4 are enabled and visible, and 5 to 8
            // are hidden.
            if (32==type||53==type||85==type||117==type)
            {
                // Four-antenna layout: the group and antennas 2 to 4 are enabled and shown.
                gbAntSetting.IsEnabled = true;
                tbant2.IsEnabled       = true;
                tbant3.IsEnabled = true;
                tbant4.IsEnabled = true;
                cbAnt2Power.IsEnabled    = true;
                cbAnt3Power.IsEnabled    = true;
                cbAnt4Power.IsEnabled    = true;

                // Antennas 5 to 8 are enabled here and then hidden below, so they are usable again
                // as soon as another layout makes them visible.
                tbant5.IsEnabled = true;
                tbant6.IsEnabled = true;
                tbant7.IsEnabled = true;
                tbant8.IsEnabled = true;
                cbAnt5Power.IsEnabled    = true;
                cbAnt6Power.IsEnabled    = true;
                cbAnt7Power.IsEnabled    = true;
                cbAnt8Power.IsEnabled    = true;
                gbAntSetting.Visibility = Visibility.Visible;
                tbant2.Visibility = Visibility.Visible;
                tbant3.Visibility = Visibility.Visible;
                tbant4.Visibility = Visibility.Visible;
                cbAnt2Power.Visibility = Visibility.Visible;
                cbAnt3Power.Visibility = Visibility.Visible;
                cbAnt4Power.Visibility = Visibility.Visible;
                cbAnt5.Visibility = Visibility.Hidden;
                cbAnt6.Visibility = Visibility.Hidden;
                cbAnt7.Visibility = Visibility.Hidden;
                cbAnt8.Visibility = Visibility.Hidden;
                tbant5.Visibility = Visibility.Hidden;
                tbant6.Visibility = Visibility.Hidden;
                tbant7.Visibility = Visibility.Hidden;
                tbant8.Visibility = Visibility.Hidden;
                cbAnt5Power.Visibility = Visibility.Hidden;
                cbAnt6Power.Visibility = Visibility.Hidden;
                cbAnt7Power.Visibility = Visibility.Hidden;
                cbAnt8Power.Visibility = Visibility.Hidden;
                // A fresh 0..33 list for every combo. It undoes the shorter list the type-16
                // branch may have left on cbAnt1Power.
                List<int> power = new List<int>();
                for (int i = 0; i < 34; i++)
                    power.Add(i);
                cbAnt1Power.ItemsSource = power;
                cbAnt2Power.ItemsSource = power;
                cbAnt3Power.ItemsSource = power;
                cbAnt4Power.ItemsSource = power;
                cbAnt5Power.ItemsSource = power;
                cbAnt6Power.ItemsSource = power;
                cbAnt7Power.ItemsSource = power;
                cbAnt8Power.ItemsSource = power;
                cbReadPower.ItemsSource = power;

            }
            else if(16 == type)
            {
                // Type 16 disables every antenna control except antenna 1's power. No Visibility
                // is set, so controls keep whatever visibility the previous layout gave them.
                gbAntSetting.IsEnabled = false;
                tbant2.IsEnabled = false;
                tbant3.IsEnabled = false;
                tbant4.IsEnabled = false;
                cbAnt2Power.IsEnabled = false;
                cbAnt3Power.IsEnabled = false;
                cbAnt4Power.IsEnabled = false;
                tbant5.IsEnabled = false;
                tbant6.IsEnabled = false;
                tbant7.IsEnabled = false;
                tbant8.IsEnabled = false;
                cbAnt5Power.IsEnabled = false;
                cbAnt6Power.IsEnabled = false;
                cbAnt7Power.IsEnabled = false;
                cbAnt8Power.IsEnabled = false;
                List<int> power = new List<int>();
                // 27 entries, 0 through 26, and only for antenna 1. cbReadPower and the other
                // combos keep their previous lists.
                for (int i = 0; i < 27; i++)
                    power.Add(i);
                cbAnt1Power.ItemsSource = power;
                
            }
            else if (49 == type || 112==type||113 == type)
            {
                // Types 49, 112 and 113 get the same disabling as type 16, but antenna 1 keeps the
                // full 0..33 range.
                gbAntSetting.IsEnabled = false;
                tbant2.IsEnabled = false;
                tbant3.IsEnabled = false;
                tbant4.IsEnabled = false;
                cbAnt2Power.IsEnabled = false;
                cbAnt3Power.IsEnabled = false;
                cbAnt4Power.IsEnabled = false;
                tbant5.IsEnabled = false;
                tbant6.IsEnabled = false;
                tbant7.IsEnabled = false;
                tbant8.IsEnabled = false;
                cbAnt5Power.IsEnabled = false;
                cbAnt6Power.IsEnabled = false;
                cbAnt7Power.IsEnabled = false;
                cbAnt8Power.IsEnabled = false;
               
                List<int> power = new List<int>();
                for (int i = 0; i < 34; i++)
                    power.Add(i);
                cbAnt1Power.ItemsSource = power;


            }
          
            else
            {
                // Every other code, including 0 before any parameters are read, gets all eight
                // antennas enabled and visible.
                gbAntSetting.IsEnabled = true;
                tbant2.IsEnabled = true;
                tbant3.IsEnabled = true;
                tbant4.IsEnabled = true;
                cbAnt2Power.IsEnabled = true;
                cbAnt3Power.IsEnabled = true;
                cbAnt4Power.IsEnabled = true;

                tbant5.IsEnabled = true;
                tbant6.IsEnabled = true;
                tbant7.IsEnabled = true;
                tbant8.IsEnabled = true;
                cbAnt5Power.IsEnabled = true;
                cbAnt6Power.IsEnabled = true;
                cbAnt7Power.IsEnabled = true;
                cbAnt8Power.IsEnabled = true;
                gbAntSetting.Visibility = Visibility.Visible;
                tbant2.Visibility = Visibility.Visible;
                tbant3.Visibility = Visibility.Visible;
                tbant4.Visibility = Visibility.Visible;
                cbAnt2Power.Visibility = Visibility.Visible;
                cbAnt3Power.Visibility = Visibility.Visible;
                cbAnt4Power.Visibility = Visibility.Visible;
                cbAnt5.Visibility = Visibility.Visible;
                cbAnt6.Visibility = Visibility.Visible;
                cbAnt7.Visibility = Visibility.Visible;
                cbAnt8.Visibility = Visibility.Visible;
                tbant5.Visibility = Visibility.Visible;
                tbant6.Visibility = Visibility.Visible;
                tbant7.Visibility = Visibility.Visible;
                tbant8.Visibility = Visibility.Visible;
                cbAnt5Power.Visibility = Visibility.Visible;
                cbAnt6Power.Visibility = Visibility.Visible;
                cbAnt7Power.Visibility = Visibility.Visible;
                cbAnt8Power.Visibility = Visibility.Visible;
                List<int> power = new List<int>();
                for (int i = 0; i < 34; i++)
                    power.Add(i);
                cbAnt1Power.ItemsSource = power;
                cbAnt2Power.ItemsSource = power;
                cbAnt3Power.ItemsSource = power;
                cbAnt4Power.ItemsSource = power;
                cbAnt5Power.ItemsSource = power;
                cbAnt6Power.ItemsSource = power;
                cbAnt7Power.ItemsSource = power;
                cbAnt8Power.ItemsSource = power;
                cbReadPower.ItemsSource = power;
            }


        }
        /// <summary>
        /// Fills the alarm, filter, alarm-data and alarm-time controls from the reader.
        /// </summary>
        private void initReader()
        {
            // Only 1 counts as on. Any other value shows the alarm as closed.
            int alarmStatus = reader.GetAlarmMode();
            if (1 == alarmStatus)
                rbOpenAlarm.IsChecked = true;
            else
                rbCloseAlarm.IsChecked = true;

            // A null result leaves the filter controls as they were.
            FilterData filter = reader.GetFilterData();
            if (filter!= null)
            {
                if (filter.IsFilter)
                {
                    rbOpenFilter.IsChecked = true;
                    tbFilterAddr.Text = filter.Addr + "";
                    string hex = ByteFormat.ToHex(filter.Data, "", "");
                    // filter.Len counts hex digits, not bytes. It trims the zero nibble added on
                    // write: a Len of 3 with data bytes AB C0 shows "ABC".
                    tbFilterData.Text = hex.Substring(0, filter.Len);
                    tbFilterAddr.IsEnabled = true;
                    tbFilterData.IsEnabled = true;
                }
                else
                {
                    rbCloseFilter.IsChecked = true;
                    tbFilterAddr.IsEnabled = false;
                    tbFilterData.IsEnabled = false;
                }
            }

           // A null result leaves the alarm-data controls unchanged.
           AlarmData alarm = reader.GetAlarmData();
            if (alarm!= null)
            {
                // The user-bank address and length are written only in User mode. In EPC mode
                // those boxes keep their earlier text.
                if(alarm.IsUser)
                {
                    rbUser.IsChecked = true;
                    tbUserAddr.Text = alarm.Addr+"";
                    tbUserLength.Text = alarm.Len + "";
                }
                else
                    rbEpc.IsChecked = true;

                tbAlarmAddr.Text = alarm.AlarmAddr+"";
                // Writes the first alarm-data byte to the console as a decimal number.
                Console.WriteLine(alarm.ALarmData[0]);
                string hex = ByteFormat.ToHex(alarm.ALarmData, "", "");
                // AlarmLen also counts hex digits, matching the length sent by
                // btnAlarmDataSet_Click.
                tbAlarmData.Text = hex.Substring(0, alarm.AlarmLen);

            }

            // Shown as plain decimal text, the same format btnTimeSet_Click parses back.
            int alarmtime = reader.GetAlarmTime();
            tbTime.Text = alarmtime + "";

        }
        private int geCurrentAlarmStatus()
        {
            // Asks the reader again, rather than reading the radio buttons. 1 means the alarm is
            // on.
            int alarmStatus = reader.GetAlarmMode();
            return alarmStatus;
        }
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {

            String url = null;
         
            // Stays at 115200 for a network link. SetRate is still called with it below.
            int baud=115200;
            // Compared with true because IsChecked is a nullable bool.
            if ( rbNetwork.IsChecked == true )
            {
                string ip = tbIP.Text;
                url = "tcp://" + ip ; 
            }
            else
            {
                string com = cbCom.Text;
                // Takes the text inside each pair of parentheses, and the last match wins. "USB
                // Serial Port (COM3)" gives "COM3".
                MatchCollection matches = Regex.Matches(com, @"(?<=\().+?(?=\))");
                foreach (Match match in matches)
                {
                    com = match.ToString();
                }
                Console.WriteLine("com:"+com);
                url = "sld:///" + com;
                int index = cbRate.SelectedIndex;
                if (index == 0)
                    baud = 57600;
                else
                    baud = 115200;
            }
            // The connection controls are locked only after Connect returns. If Connect throws,
            // the window stays in its disconnected state.
            try
            {
                // The URL scheme chosen above, tcp or sld, decides the kind of link Create builds.
                reader = SReaderAPI.SReader.Create(url);
                // Subscribed before Connect, so the handler is already in place when the link
                // comes up.
                reader.TagRead += new EventHandler<TagReadDataEventArgs>((object sender1, TagReadDataEventArgs e1) => { TagRead(sender1, e1); });
                // The rate is applied before Connect. On a network link baud keeps its default of
                // 115200.
                reader.SetRate(baud);
                reader.Connect();
                // From here the window is in its connected state. Connect-time controls are
                // locked, and the parameter groups are opened.
                btnConnect.IsEnabled = false;
                btnDisconnect.IsEnabled = true;
                gbType.IsEnabled = false;
                gbNetwork.IsEnabled = false;
                gbRS232.IsEnabled = false;

                gbAlarmParm.IsEnabled = true;
                gbReaderParam.IsEnabled = true;
                gbSetIP.IsEnabled = true;
                
                // Must run before initReaderParamControl, because it sets 'type' from the reader's
                // parameters.
                btnGetParam_Click(this, null);
                // Lays out the antenna controls for the 'type' just read. If btnGetParam_Click
                // failed, its own catch showed the error and 'type' keeps its earlier value, which
                // is 0 on a first connect.
                initReaderParamControl(false);
                // initReader also runs inside this try. An exception from it is reported by the
                // catch below after the controls have already switched to connected.
                initReader();
                // While alarm mode is on, the antenna, per-antenna power and read power groups
                // stay disabled.
                if (geCurrentAlarmStatus() == 1)
                {
                    rbOpenAlarm.IsChecked = true;
                    gbAntSetting.IsEnabled = false;
                    gbSignalAnt.IsEnabled = false;
                    gbReadPower.IsEnabled = false;
                }
                else
                {
                    rbCloseAlarm.IsChecked = true;
                    // Single-antenna types never get the antenna selection group.
                    if(type!=16 && 49!=type && 112!=type && type!=113)
                        gbAntSetting.IsEnabled = true;
                    gbSignalAnt.IsEnabled = true;
                    gbReadPower.IsEnabled = true;
                }
            }
            catch(Exception ex)
            {
                // Only the message is shown. The window keeps whatever state the steps above
                // reached.
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnSetReadPower_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Relies on the 0-based power list, so the index is the power value.
                int readPower = cbReadPower.SelectedIndex;
                // If nothing is selected, SelectedIndex is -1 and that is the value passed.
                reader.SetReaderPower(readPower);
                MessageBox.Show("读功率设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btnGetReadPower_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // The read power comes from the general reader info, the same call btnGetAnt_Click
                // uses for the antenna mask.
                ReaderInfo rInfo = reader.GetReaderInfo();
                int readPower = rInfo.Power;
                // If the reader reports a value outside the list, no item is selected.
                cbReadPower.SelectedIndex = readPower;
                Console.WriteLine("readpower："+readPower);
                MessageBox.Show("读功率获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Does nothing when no reader is connected. After ShutDown the field is set to null, so
        /// later handlers need a new connection.
        /// </summary>
        private void btnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            
            if (reader != null)
            {
                // ShutDown runs before the field is cleared, so the reader object is still
                // reachable while it closes.
                reader.ShutDown();
                btnConnect.IsEnabled = true;
                btnDisconnect.IsEnabled = false;
                gbType.IsEnabled = true;
                gbNetwork.IsEnabled = true;
                gbRS232.IsEnabled = true;
                // Clearing the field makes the null checks in btnDisconnect_Click and
                // BtnReboot_Click treat the window as disconnected.
                reader = null;
                gbAlarmParm.IsEnabled = false;
                gbReaderParam.IsEnabled = false;
                gbSetIP.IsEnabled = false;
                MessageBox.Show("读写器断开连接", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Sends the alarm mode first, then updates the UI. If the call throws, the groups keep
        /// their previous state.
        /// </summary>
        private void btnAlarmSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast assumes the radio button reports true or false, never null.
                if ((bool)rbOpenAlarm.IsChecked)
                    reader.SetAlarmMode(true);
                else
                    reader.SetAlarmMode(false);
                // Turning the alarm on locks the antenna and power settings. Turning it off
                // unlocks them and re-applies the per-type layout.
                if ((bool)rbOpenAlarm.IsChecked)
                {
                    gbAntSetting.IsEnabled = false;
                    gbSignalAnt.IsEnabled = false;
                    gbReadPower.IsEnabled = false;
                }
                else
                {
                    // initReaderParamControl runs just below and sets gbAntSetting again for every
                    // type, so for types 49, 112 and 113 the group still ends up disabled.
                    if(type != 16)
                        gbAntSetting.IsEnabled = true;
                    gbSignalAnt.IsEnabled = true;
                    gbReadPower.IsEnabled = true;
                    initReaderParamControl(true);
                }
                MessageBox.Show("设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK,MessageBoxImage.Error);
            }
        }
        private void btnAlarmGet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same rule as initReader: only 1 checks the open button.
                int alarmStatus = reader.GetAlarmMode();
                if (1 == alarmStatus)
                    rbOpenAlarm.IsChecked = true;
                else
                    rbCloseAlarm.IsChecked = true;
                MessageBox.Show("获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //设置过滤
        private void btnFilterSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Turning the filter off sends zero address and length with no data.
                if ((bool)rbCloseFilter.IsChecked)
                {
                    // Sends a null data array along with the zero address and length.
                    reader.SetFilter(false, 0, 0, null);
                }
                else  
                {
                    // Int32.Parse throws FormatException on empty or non-numeric text. The catch
                    // reports it, and nothing is sent.
                    int addr = Int32.Parse(tbFilterAddr.Text);
                    string filterdata = tbFilterData.Text;
                    // len is the hex-digit count before padding. An odd count gets a trailing '0'
                    // so FromHex gets whole bytes: "ABC" becomes "ABC0", sent as 2 bytes with len
                    // 3.
                    int len = filterdata.Length;
                    if (len % 2 == 1)
                        filterdata += "0";
                    // FromHex receives an even number of digits because of the padding above.
                    byte[] data = ByteFormat.FromHex(filterdata);
                    // addr is passed as typed. len is the unpadded digit count, while data carries
                    // the padded bytes.
                    reader.SetFilter(true, addr, len, data);
                }
                MessageBox.Show("设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
  

        private void btnFilterGet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does the same work as the filter part of initReader, plus a success message. The
                // success message is shown even when the reader returns null.
                FilterData filter = reader.GetFilterData();
                if (filter != null)
                {
                    if (filter.IsFilter)
                    {
                        rbOpenFilter.IsChecked = true;
                        tbFilterAddr.Text = filter.Addr + "";
                        string data = ByteFormat.ToHex(filter.Data, "", "");
                        // Trims the bytes back to Len hex digits, dropping the zero nibble added
                        // when an odd length was written.
                        tbFilterData.Text = data.Substring(0, filter.Len);
                        tbFilterAddr.IsEnabled = true;
                        tbFilterData.IsEnabled = true;
                    }
                    else
                    {
                        rbCloseFilter.IsChecked = true;
                        tbFilterAddr.IsEnabled = false;
                        tbFilterData.IsEnabled = false;
                    }
                }
                MessageBox.Show("获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnAlarmDataSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Parsed before any reader call, so bad text aborts without sending.
                int alarmAddr = Int32.Parse(tbAlarmAddr.Text);
                string alarmdata = tbAlarmData.Text;
                // Same hex-digit length rule as the filter: the count is taken before the '0' pad.
                int alarmLen = alarmdata.Length;
                if (alarmLen % 2 == 1)
                    alarmdata += "0";
                byte[] data = ByteFormat.FromHex(alarmdata);
                // EPC mode sends zero for the user-bank address and length. Only User mode reads
                // those two fields.
                if ((bool)rbEpc.IsChecked)
                {
                    // The two zeros stand for the user-bank address and length, which the reader
                    // does not need in EPC mode.
                    reader.SetAlarmData(false, 0, 0, alarmAddr, alarmLen,data);
                }
                else
                {
                    int userAddr = Int32.Parse(tbUserAddr.Text);
                    int userLength = Int32.Parse(tbUserLength.Text);
                    // User mode needs both user-bank boxes to hold integers, or Int32.Parse throws
                    // and nothing is sent.
                    reader.SetAlarmData(true,userAddr,userLength, alarmAddr, alarmLen, data);
                }
                MessageBox.Show("设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private void btnAlarmDataGet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirrors the alarm-data part of initReader, and it also shows a success message
                // when the reader returns null.
                AlarmData alarm = reader.GetAlarmData();
                if (alarm != null)
                {
                    if (alarm.IsUser)
                    {
                        rbUser.IsChecked = true;
                        tbUserAddr.Text = alarm.Addr + "";
                        tbUserLength.Text = alarm.Len + "";
                    }
                    else
                        rbEpc.IsChecked = true;
                    tbAlarmAddr.Text = alarm.AlarmAddr + "";
                    // Console output of the raw data in ByteFormat's default hex layout. The text
                    // box below uses the version with no separators.
                    Console.WriteLine(ByteFormat.ToHex(alarm.ALarmData));
                    string hex = ByteFormat.ToHex(alarm.ALarmData, "", "");
                    // AlarmLen hex digits are shown. Stored bytes AB C0 with AlarmLen 3 display
                    // "ABC".
                    tbAlarmData.Text = hex.Substring(0, alarm.AlarmLen);

                }
                MessageBox.Show("获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        private void btnTimeSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToInt32 throws on empty or non-numeric text. That case goes to the
                // catch, not to the range message.
                int time = Convert.ToInt32(tbTime.Text);
                // The reader takes an alarm time from 1 to 255. Values outside that range are rejected
                // before anything is sent.
                if (time > 255 || time < 1)
                {
                    MessageBox.Show("时间值超出范围", "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Only values from 1 to 255 reach this call.
                reader.SetAlarmTime(time);
                MessageBox.Show("时间设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void btnTimeGet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Overwrites tbTime, which btnSetParam_Click and btnSave_Click also read for the
                // alarm time.
                int time = reader.GetAlarmTime();
                tbTime.Text = time + "";
                MessageBox.Show("时间获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Packs the checked antenna numbers (1..8) into the front of an 8-slot array. The
        /// remaining slots stay 0: antennas 1 and 3 give {1,3,0,0,0,0,0,0}.
        /// </summary>
        private void btnSetAnt_Click(object sender, RoutedEventArgs e)
        {
            // Unused slots stay 0. len counts the filled slots and is never above 8.
            int[] ant = new int[8];
            int len = 0;
            if ((bool)cbAnt1.IsChecked)
            {
                ant[len] = 1;
                len++;
            }
            if ((bool)cbAnt2.IsChecked)
            {
                ant[len] = 2;
                len++;
            }
            if ((bool)cbAnt3.IsChecked)
            {
                ant[len] = 3;
                len++;
            } 
            if ((bool)cbAnt4.IsChecked)
            {
                // Same as the two-step form above: store at len, then move len on.
                ant[len++] = 4;
            }
            if ((bool)cbAnt5.IsChecked)
            {
                ant[len++] = 5;
            }
            if ((bool)cbAnt6.IsChecked)
            {
                ant[len++] = 6;
            }
            if ((bool)cbAnt7.IsChecked)
            {
                ant[len++] = 7;
            }
            if ((bool)cbAnt8.IsChecked)
            {
                ant[len++] = 8;
            }
            Console.WriteLine("ant length:"+ant);
            // At least one antenna must be selected.
            if (len == 0)
            {
                MessageBox.Show("天线不能为空", "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Prints all eight slots, zeros included.
            for (int i = 0; i < ant.Length; i++)
                Console.WriteLine("ant :" + ant[i]);
            try
            {
                // Passes 'type' so the reader call can match the reader's antenna count.
                reader.SetAntenna(ant,type);
                MessageBox.Show("天线设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Decodes the antenna bitmask: bit n means antenna n+1. For example, 0x05 checks antennas
        /// 1 and 3, and 0x80 checks antenna 8.
        /// </summary>
        private void antControlInit(int ant)
        {
            // Each bit is tested on its own, so bits above 0x80 are ignored and an input of 0
            // unchecks every antenna.
            if( (ant & 0x01)!=0 )
                cbAnt1.IsChecked = true;
            else
                cbAnt1.IsChecked = false;

            if ((ant & 0x02) != 0)
                cbAnt2.IsChecked = true;
            else
                cbAnt2.IsChecked = false;
   
            if ((ant & 0x04) != 0)
                cbAnt3.IsChecked = true;
            else
                cbAnt3.IsChecked = false;


            if ((ant & 0x08) != 0)
                cbAnt4.IsChecked = true;
            else
                cbAnt4.IsChecked = false;


            if ((ant & 0x10) != 0)
                cbAnt5.IsChecked = true;
            else
                cbAnt5.IsChecked = false;
    
            if ((ant & 0x20) != 0)
                cbAnt6.IsChecked = true;
            else
                cbAnt6.IsChecked = false;
  
            if ((ant & 0x40) != 0)
                cbAnt7.IsChecked = true;
            else
                cbAnt7.IsChecked = false;


            if ((ant & 0x80) != 0)
                cbAnt8.IsChecked =  true;
            else
                cbAnt8.IsChecked = false;

        }
        private void btnGetAnt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The antenna mask comes from ReaderInfo.Ant and is decoded by antControlInit.
                ReaderInfo rInfo = reader.GetReaderInfo();
                int ant = rInfo.Ant;
                antControlInit(ant);
                MessageBox.Show("天线获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnSetSiglePower_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Four-antenna types send four powers, and single-antenna types send only antenna
                // 1's power as the reader power. All other types send eight.
                if (32 == type || 53 == type || 85 == type || 117 == type)
                {
                    // Each SelectedIndex equals the power value because the combo lists start at
                    // 0. An empty selection sends -1.
                    int ant0 = cbAnt1Power.SelectedIndex;
                    int ant1 = cbAnt2Power.SelectedIndex;
                    int ant2 = cbAnt3Power.SelectedIndex;
                    int ant3 = cbAnt4Power.SelectedIndex;
                    int[] power = { ant0,ant1,ant2,ant3};
                    reader.SetPortReadPower(power, type);
                }
                else if (16 == type || 49 == type || 112 == type || type == 113)
                {
                    // Single-antenna types go through the general reader power, the same call
                    // btnSetReadPower_Click makes.
                    int ant0 = cbAnt1Power.SelectedIndex;
                    reader.SetReaderPower(ant0);
                }
                else
                {
                    // The default branch, which includes type 0, sends eight values in antenna
                    // order.
                    int ant0 = cbAnt1Power.SelectedIndex;
                    int ant1 = cbAnt2Power.SelectedIndex;
                    int ant2 = cbAnt3Power.SelectedIndex;
                    int ant3 = cbAnt4Power.SelectedIndex;
                    int ant4 = cbAnt5Power.SelectedIndex;
                    int ant5 = cbAnt6Power.SelectedIndex;
                    int ant6 = cbAnt7Power.SelectedIndex;
                    int ant7 = cbAnt8Power.SelectedIndex;
                    int[] power = { ant0,ant1,ant2,ant3,ant4,ant5,ant6,ant7};
                    reader.SetPortReadPower(power, type);
                }
                MessageBox.Show("单天线读功率设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnGetSiglePower_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Single-antenna types read the power from ReaderInfo. The other branch expects at
                // least eight entries from GetPortReadPower.
                if (16 == type || 49 == type || 112 == type||type == 113)
                {
                    // Mirrors the set path: for these types the power is the general reader power.
                    ReaderInfo rInfo = reader.GetReaderInfo();
                    cbAnt1Power.SelectedIndex = rInfo.Power;
                }
                else
                {
                    // Four-antenna types also take this branch, so entries 4 to 7 land in the
                    // hidden combos for antennas 5 to 8.
                    int[] power = reader.GetPortReadPower();
                    cbAnt1Power.SelectedIndex = power[0];
                    cbAnt2Power.SelectedIndex = power[1];
                    cbAnt3Power.SelectedIndex = power[2];
                    cbAnt4Power.SelectedIndex = power[3];
                    cbAnt5Power.SelectedIndex = power[4];
                    cbAnt6Power.SelectedIndex = power[5];
                    cbAnt7Power.SelectedIndex = power[6];
                    cbAnt8Power.SelectedIndex = power[7];
                }
                MessageBox.Show("单天线读功率获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Clears the index and the grid together, so the numbering and duplicate checks start
        /// again from 1.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Resetting the counter means the next new tag gets Id 1.
            tagNumber = 0;
            epcIndex.Clear();

            // Runs on the UI thread like the dispatched updates in TagRead, so it cannot
            // interleave with a half-done row change.
            tagdata.Clear();
            
        }

        private void rbOpenFilter_Click(object sender, RoutedEventArgs e)
        {
            // Enables the filter address and data boxes only while the filter is selected as on.
            if((bool)rbOpenFilter.IsChecked)
            {
                tbFilterAddr.IsEnabled = true;
                tbFilterData.IsEnabled = true;
            }
            else
            {
                tbFilterAddr.IsEnabled = false;
                tbFilterData.IsEnabled = false;
            }
        }

        /// <summary>
        /// Handles both rbEpc and rbUser. The user address and length fields are editable only in
        /// User mode.
        /// </summary>
        private void rbEpc_Checked(object sender, RoutedEventArgs e)
        {
            if((bool)rbEpc.IsChecked)
            {
                tbUserAddr.IsEnabled = false;
                tbUserLength.IsEnabled = false;
            }
            else
            {
                tbUserAddr.IsEnabled = true;
                tbUserLength.IsEnabled = true;
            }
        }

        /// <summary>
        /// Raised on the reader's thread. The tag values are copied out here, then the grid update
        /// is marshalled to the UI thread, because the bound ObservableCollection must only change
        /// there.
        /// </summary>
        public void TagRead(Object sender, TagReadDataEventArgs e)
        {
           
            string epc = e.TagData.EpcString;
            int ant = e.TagData.Ant;
            int rssi = e.TagData.Rssi;
            string data = e.TagData.DataString;
            // BeginInvoke queues the block and returns at once. Queued blocks run on the UI thread
            // in the order the events arrived.
            this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(delegate()
            {
                // epcIndex holds one entry per EPC. A new EPC adds a row with the next Id, and a
                // repeat updates the existing row's RSSI, antenna and count.
                if (!epcIndex.ContainsKey(epc))
                {
                    // The key goes in before the row is added, so a repeat of this EPC queued
                    // behind it takes the update branch.
                    epcIndex.Add(epc, e.TagData);
                    // Ids follow first-seen order. The third distinct EPC since the last clear
                    // gets Id 3.
                    tagNumber = tagNumber + 1;
                    // The Data column is filled only when isMixRead is set.
                    if(isMixRead)
                        tagdata.Add(new Tag() { Id = tagNumber, Epc = epc, Ant = ant, Data = data, Rssi = rssi, Count = 1 });
                    else
                        tagdata.Add(new Tag() { Id = tagNumber, Epc = epc, Ant = ant,Rssi=rssi, Count = 1 });
                }
                else
                {
                    // A linear scan of the grid rows. Because epcIndex admits each EPC once, at
                    // most one row matches.
                    for (int i = 0; i < tagdata.Count; i++)
                    {
                        // Object.Equals compares the strings by value and copes with a null EPC on
                        // either side.
                        if (Object.Equals(tagdata[i].Epc, epc))
                        {
                            tagdata[i].Rssi = rssi;
                            tagdata[i].Count = tagdata[i].Count + 1;
                            tagdata[i].Ant = ant;
                            if (isMixRead)
                                tagdata[i].Data = data;
                        }
                    }

                }
            }));
        }

        private void btnRead_Click(object sender, RoutedEventArgs e)
        {
           
            try
            {
               
                // The button's caption shows the current state: "读取" means idle, so this branch
                // starts receiving.
                if (btnRead.Content.Equals("读取"))
                {
                    
                    // Starts the stream that raises TagRead. The button text is changed only after
                    // this call returns without throwing.
                    reader.AlarmDataReceiveStart(0);
                    btnRead.Content = "停止";
                    // Settings, disconnect and load/save are locked while tags are being received.
                    gbAlarmParm.IsEnabled = false;
                    btnDisconnect.IsEnabled = false;
                    gbReaderParam.IsEnabled = false;
                    gbSetIP.IsEnabled = false;
                    gbLoad.IsEnabled = false;
                }
                else
                {
                    // Stops the stream before the locked groups are unlocked.
                    reader.AlarmDataReceiveStop();
                    btnRead.Content = "读取";
                    gbAlarmParm.IsEnabled = true;
                    btnDisconnect.IsEnabled = true;
                    gbReaderParam.IsEnabled = true;
                    gbSetIP.IsEnabled = true;
                    gbLoad.IsEnabled = true;

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        /// <summary>
        /// Command 10002 returns the reader's parameters as JSON under "Parm". This handler also
        /// sets 'type', which the antenna and power handlers rely on.
        /// </summary>
        private void btnGetParam_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                //读取参数
                string readParamStr = "{\"Cmd\":\"10002\"}";
                // sendMessage returns the reader's reply as a JSON string.
                string buf = reader.sendMessage(readParamStr);
                Console.WriteLine(buf);
                Console.WriteLine("buf:\n" + buf);

                // If the reply does not deserialize, or has no Parm object, an exception reaches
                // the catch before 'type' is assigned, so 'type' keeps its previous value.
                Reader_Param readParam = JsonConvert.DeserializeObject<Reader_Param>(buf);
                Console.WriteLine(readParam.Cmd);
                reader_json readRecv = readParam.Parm;

                // 0 means off, and any other value shows the filter as on.
                if (readRecv.IsFilter == 0)
                {
                    rbCloseFilter.IsChecked = true;
                    tbFilterAddr.IsEnabled = false;
                    tbFilterData.IsEnabled = false;
                }
                else
                {
                    rbOpenFilter.IsChecked = true;
                    tbFilterAddr.IsEnabled = true;
                    tbFilterData.IsEnabled = true;
                    tbFilterAddr.Text = readRecv.FilterAddr.ToString();
                    // FilterData is shown as the JSON string, with no length trimming, unlike
                    // initReader.
                    tbFilterData.Text = readRecv.FilterData;
                }

                // 0 selects rbLxMode, and any other value selects rbTrigerMode.
                if (readRecv.Mode == 0)
                    rbLxMode.IsChecked = true;
                else
                    rbTrigerMode.IsChecked = true;
                // 0 selects rbg1, and anything else selects rbg2.
                if(readRecv.IsDirection == 0)
                    rbg1.IsChecked = true;
                  else
                    rbg2.IsChecked = true;

                // 0 shows the SQLite option as closed, and any other value as open.
                if (readRecv.IsSqlite == 0)
                    rbSqliteClose.IsChecked = true;
                else
                    rbSqliteOpen.IsChecked = true;
                tbPostTime.Text = readRecv.PostTime.ToString();
                tbclearTime.Text = readRecv.ClearTime.ToString();
                tbServerURI.Text = readRecv.ServerUri;
                tbopenDoor.Text = readRecv.OpenUri;
                tbTime.Text = readRecv.AlarmTime.ToString();
                tbDeviceNo.Text = readRecv.DeviceNo.ToString();
                tbreadTime.Text = readRecv.ReadTime.ToString();
                tbVersion.Text = readRecv.Version;
                // Later calls to initReaderParamControl, SetAntenna and the power handlers read
                // this value.
                type = readRecv.Type;

                // Here only 1 means on, while the flags above treat any nonzero value as on.
                if (1 == readRecv.IsLog)
                    rbopenLog.IsChecked = true;
                else
                    rbcloseLog.IsChecked = true;
                // 0 selects rbGen1, and anything else selects rbGne2.
                if (readRecv.Gen2Mode == 0)
                    rbGen1.IsChecked = true;
                else
                    rbGne2.IsChecked = true;
                tbheartTime.Text = readRecv.HeartTime.ToString();
                MessageBox.Show("获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Gathers every parameter from the UI and sends it as command 10001.
        /// </summary>
        private void btnSetParam_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every field is filled from the form, so settings not shown in the window are not
                // part of this message.
                Reader_Param param = new Reader_Param();
                reader_json writeparm = new reader_json();
                //设置过滤
                if (rbOpenFilter.IsChecked == true)
                    writeparm.IsFilter = 1;
                else
                    writeparm.IsFilter = 0;
                // Parsed even when the filter is off, so the address box must still hold an
                // integer or the whole send is aborted.
                writeparm.FilterAddr = Int32.Parse(tbFilterAddr.Text);
                writeparm.FilterData = tbFilterData.Text;
                writeparm.ServerUri = tbServerURI.Text;

                writeparm.OpenUri = tbopenDoor.Text;

                // The same text is parsed again for the zero check below. A non-numeric value
                // throws here first.
                writeparm.AlarmTime = Int32.Parse(tbTime.Text);
                if (rbLxMode.IsChecked == true)
                    writeparm.Mode = 0;
                else
                    writeparm.Mode = 1;

                // DeviceNo is copied as text, with no parsing.
                writeparm.DeviceNo = tbDeviceNo.Text;
                
                //方向
                if (rbg1.IsChecked == true)
                    writeparm.IsDirection = 0;
                else
                    writeparm.IsDirection = 1;
                if (rbSqliteOpen.IsChecked == true)
                    writeparm.IsSqlite = 1;
                else
                    writeparm.IsSqlite = 0;
                // tbPostTime feeds this message. btnSave_Click stores its PostTime from
                // tbAlarmServerTime instead.
                writeparm.PostTime = Int32.Parse(tbPostTime.Text);
                // A data retention value of 0 is sent as 10.
                if (writeparm.PostTime == 0)
                    writeparm.PostTime = 10;
                // An alarm time of 0 aborts before anything is sent. This parses the same text as
                // AlarmTime above.
                if (Int32.Parse(tbTime.Text) == 0)
                {
                    MessageBox.Show("报警时长不能为0", "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Parsed before the check, so non-numeric text reaches the catch rather than the
                // message below.
                writeparm.ReadTime = Int32.Parse(tbreadTime.Text);
                // A zero or negative read time aborts before sending.
                if(writeparm.ReadTime <= 0)
                {
                    MessageBox.Show("读取时长不能为0", "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }             
                // The clear time is sent as parsed, with no range check.
                writeparm.ClearTime = Int32.Parse(tbclearTime.Text);

                if (rbopenLog.IsChecked == true)
                    writeparm.IsLog = 1;
                else
                    writeparm.IsLog = 0;

                if (rbGen1.IsChecked == true)
                    writeparm.Gen2Mode = 0;
                else
                    writeparm.Gen2Mode = 1;
                writeparm.HeartTime = Int32.Parse(tbheartTime.Text);

                // The command code that tells the reader to write the parameters in Parm.
                param.Cmd = "10001";
                param.Parm = writeparm;
                string jsonstring = JsonConvert.SerializeObject(param);
                // The reply is not read. The success message means only that no exception was
                // thrown.
                reader.sendMessage(jsonstring);
                Console.WriteLine(jsonstring);
               MessageBox.Show("设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            { 
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The master IP is used only in slave mode. The interval fields are used only in master
        /// mode.
        /// </summary>
        private void rbMaster_Click(object sender, RoutedEventArgs e)
        {
            //主机从机的选择
            if (rbMaster.IsChecked == true)
            {
                // Master mode uses the local interval fields, so only the master IP box is
                // disabled.
                tbMaserIP.IsEnabled = false;
                tbDay.IsEnabled = true;
                tbStudengTime.IsEnabled = true;
                tbAlarmServerTime.IsEnabled = true;
            }
            else
            {
                tbMaserIP.IsEnabled = true;
                tbDay.IsEnabled = false;
                tbStudengTime.IsEnabled = false;
                tbAlarmServerTime.IsEnabled = false;
            }
        }

        /// <summary>
        /// Command 10003 returns the network settings under "Data".
        /// </summary>
        private void btnGetIp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //读取IP
                string readIpStr = "{\"Cmd\":\"10003\"}";
                // The reply JSON carries the network settings under Data.
                string buf = reader.sendMessage(readIpStr);
                Console.WriteLine("buf:\n" + buf);
                // A reply without Data leaves readRecv null, and the next line throws into the
                // catch.
                IPJson read = JsonConvert.DeserializeObject<IPJson>(buf);
                IPAddr readRecv = read.Data;
                tbNewIP.Text = readRecv.Ip;
                tbGateWay.Text = readRecv.Gate;
                tbMask.Text = readRecv.Mask;
                tbdns0.Text = readRecv.Dns0;
                tbdns1.Text = readRecv.Dns1;
                MessageBox.Show("获取成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        private void btnSetIp_Click(object sender, RoutedEventArgs e)
        {
            // The text is read once here, and these same strings are both checked and sent.
            string ip = tbNewIP.Text;
            string gateway = tbGateWay.Text;
            string mask = tbMask.Text;
            string dns0 = tbdns0.Text;
            string dns1 = tbdns1.Text;
            try
            {
                // Each parse throws on malformed text, so nothing is sent unless all five
                // addresses parse.
                System.Net.IPAddress address = System.Net.IPAddress.Parse(ip);
                System.Net.IPAddress gate = System.Net.IPAddress.Parse(gateway);
                System.Net.IPAddress gatemask = System.Net.IPAddress.Parse(mask);
                System.Net.IPAddress dnsaddress0 = System.Net.IPAddress.Parse(dns0);
                System.Net.IPAddress dnsaddress1 = System.Net.IPAddress.Parse(dns1);
                // The strings as typed, not the parsed addresses, are copied into the message.
                IPAddr sendIP = new IPAddr();
                sendIP.Ip = ip;
                sendIP.Gate = gateway;
                sendIP.Mask = mask;
                sendIP.Dns0 = dns0;
                sendIP.Dns1 = dns1;
                IPJson send = new IPJson();
                // Command 10004 writes the new network settings to the reader.
                send.Cmd = "10004";//设置
                send.Data = sendIP;

                // Serialized as Cmd plus a Data object holding the five address strings.
                string jsonstring = JsonConvert.SerializeObject(send);
                reader.sendMessage(jsonstring);
                Console.WriteLine(jsonstring);
                
                MessageBox.Show("设置成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Starts as the suggested file name and is replaced by the path the user picks.
            string path = string.Empty;
            try
            {
                // Uses the Win32 dialog from the WPF framework, which returns a nullable bool.
                var sfd = new Microsoft.Win32.SaveFileDialog();
                // The default file name carries a timestamp, for example
                // "SReader2024-01-31-08-05-09.txt".
                path = "SReader" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".txt";
                sfd.FileName = path;
                // Show save file dialog box
                if (sfd.ShowDialog().Value)
                {
                    // The dialog's full path replaces the default name.
                    path = sfd.FileName;

                    // The load object holds a subset of the form, and btnLoad_Click restores
                    // exactly those fields.
                    load writejson = new load();
                    writejson.Ip = tbNewIP.Text;
                    writejson.Gate = tbGateWay.Text;
                    writejson.Mask = tbMask.Text;
                    if (rbOpenFilter.IsChecked == true)
                        writejson.IsFilter = 1;
                    else writejson.IsFilter = 0;
                    // Every Int32.Parse here runs before the file is opened, so one bad number
                    // shows an error and no file is created.
                    writejson.FilterAddr = Int32.Parse(tbFilterAddr.Text);
                    writejson.FilterData = tbFilterData.Text;
                    if (rbMaster.IsChecked == true)
                        writejson.Master = 1;
                    else writejson.Master = 0;
                    writejson.MasterIP = tbMaserIP.Text;
                    // Day and the other interval fields are saved even in slave mode, when their
                    // boxes are disabled.
                    writejson.Day = Int32.Parse(tbDay.Text);
                    writejson.UpgradeServerIP = tbUpgradeServerIp.Text;
                    Console.WriteLine("up ip :" + writejson.UpgradeServerIP);
                    writejson.UpgradeServerPort = Int32.Parse(tbUpgradeServerPort.Text);
                    writejson.UpgradeUser = tbUpgradeServerUser.Text;
                    Console.WriteLine("user :" + writejson.UpgradeUser);

                    writejson.UpgradePass = tbUpgradeServerPass.Text;
                    writejson.ServerUri = tbServerURI.Text;
                    writejson.Keys = tbAlarmServerKey.Text;
                    // The saved PostTime comes from tbAlarmServerTime, and btnLoad_Click writes it
                    // back there.
                    writejson.PostTime = Int32.Parse(tbAlarmServerTime.Text);

                    writejson.AlarmTime = Int32.Parse(tbTime.Text);

                    writejson.DeviceNo = tbDeviceNo.Text;
                    writejson.HouseCode = tbWarehouseCode.Text;
                    writejson.StartRead = Int32.Parse(tbStartRead.Text);
                    writejson.StopRead = Int32.Parse(tbStopRead.Text);
                   
                    // Serialized as a single line. btnLoad_Click reads only the first line, so the
                    // two must stay in step.
                    string jsonstring = JsonConvert.SerializeObject(writejson);
                    // 输出转换的结果
                    System.IO.TextWriter tw = new System.IO.StreamWriter(path);
                    // The text is written with no line break, so btnLoad_Click's single ReadLine
                    // gets the whole object.
                    tw.Write(jsonstring);
                    tw.Close();
                    MessageBox.Show("保存成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No file filter is set, so any file can be chosen, and a file that is not JSON
                // fails in DeserializeObject and reaches the catch.
                var ofd = new Microsoft.Win32.OpenFileDialog();
                // Cancelling the dialog returns false, and nothing is changed.
                if (ofd.ShowDialog().Value)
                {
                    string filepath = ofd.FileName.ToString();
                    // ToString on a string returns the same reference, so this test and FileName
                    // agree.
                    if (filepath == null)
                        return;
                    //文件流
                    System.IO.StreamReader file = new System.IO.StreamReader(filepath, System.Text.Encoding.Default);

                    // Only the first line is read, which matches the single-line JSON that
                    // btnSave_Click writes.
                    string buf = file.ReadLine();
                    file.Close();
                    //JSON字符串反序列化
                    Console.WriteLine(buf.ToString());
                    // With an empty file ReadLine returns null, and the earlier buf.ToString()
                    // throws into the catch before this line.
                    load read = JsonConvert.DeserializeObject<load>(buf);
                    tbNewIP.Text = read.Ip;
                    tbGateWay.Text = read.Gate;
                    tbMask.Text = read.Mask;
                    // Only 1 selects the open filter. Anything else selects closed.
                    if (read.IsFilter == 1)
                        rbOpenFilter.IsChecked = true;
                    else
                        rbCloseFilter.IsChecked = true;
                    tbFilterAddr.Text = read.FilterAddr.ToString();
                    // If the file has no FilterData value, ToString on null throws and the boxes
                    // filled so far keep their new text.
                    tbFilterData.Text = read.FilterData.ToString();
                    if (read.Master == 1)
                        rbMaster.IsChecked = true;
                    else
                        rbFollow.IsChecked = true;
                    tbMaserIP.Text = read.MasterIP;
                    tbDay.Text = read.Day.ToString();
                    tbUpgradeServerIp.Text = read.UpgradeServerIP;
                    tbUpgradeServerPort.Text = read.UpgradeServerPort.ToString();
                    tbUpgradeServerUser.Text = read.UpgradeUser;
                    tbUpgradeServerPass.Text = read.UpgradePass;
                    tbServerURI.Text = read.ServerUri;
                    tbAlarmServerKey.Text = read.Keys;
                    tbAlarmServerTime.Text = read.PostTime.ToString();
                    tbTime.Text = read.AlarmTime.ToString();

                    tbDeviceNo.Text = read.DeviceNo;
                    tbWarehouseCode.Text = read.HouseCode;
                    tbStartRead.Text = read.StartRead.ToString();
                    tbStopRead.Text = read.StopRead.ToString();
                    MessageBox.Show("加载成功", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Rbg1_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Sends reboot command 40008, then disconnects locally, because the connection does not
        /// survive the reboot.
        /// </summary>
        private void BtnReboot_Click(object sender, RoutedEventArgs e)
        {
            // Checked before the confirmation, so no question is asked when there is nothing to
            // reboot.
            if (reader == null)
            {
                MessageBox.Show("读写器未连接！", "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Only OK continues. Cancel or closing the box does nothing.
            var Result = MessageBox.Show("确定重启读写器吗？", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (Result == MessageBoxResult.OK)
            {
                try
                {//重启
                    string jsonstring = "{\"Cmd\":\"40008\"}";
                    // The reply is only logged. Reaching the next line means sendMessage did not
                    // throw.
                    string buf = reader.sendMessage(jsonstring);
                    Console.WriteLine("buf:\n" + buf);
                    MessageBox.Show("重启成功，请稍等片刻再操作读写器", "SReader", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Called with null arguments, which that handler never reads. It shuts the
                    // reader down, resets the connection controls and shows its own disconnect
                    // message.
                    this.btnDisconnect_Click(null,null);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "SReader", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}

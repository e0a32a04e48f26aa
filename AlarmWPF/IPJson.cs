/*
 * Pairs a Cmd string with an IPAddr exposed as Data, both plain get/set properties that read null
 * until set.
 */
namespace AlarmWPF
{
   class IPJson
    {
        string cmd;
        public string Cmd
        {
            get { return cmd; }
            set { cmd = value; }
        }
        IPAddr iPAddr;
        public IPAddr Data
        {
            get { return iPAddr; }
            set { iPAddr = value; }
        }
    }
}

/*
 * Holds five string values, named Ip, Gate, Mask, Dns0 and Dns1, each as a get/set property over
 * its own private field, with no parsing or format checking.
 */
namespace AlarmWPF
{
    class IPAddr
    {
        /// <summary>
        /// Stays null until assigned, as do the other four fields, because nothing here supplies a
        /// default.
        /// </summary>
        string ip;
        public string Ip
        {
            get { return ip; }
            set { ip = value; }
        }
        string gate;
        public string Gate
        {
            get { return gate; }
            set { gate = value; }
        }
        string mask;
        public string Mask
        {
            get { return mask; }
            set { mask = value; }
        }
        string dns0;
        public string Dns0
        {
            get { return dns0; }
            set { dns0 = value; }
        }
        string dns1;
        public string Dns1
        {
            get { return dns1; }
            set { dns1 = value; }
        }
    }
}

/*
 * Pairs a Cmd string with a reader_json value exposed as Parm, both plain get/set properties
 * holding their defaults until set.
 */
namespace AlarmWPF
{
    class Reader_Param
    {
        string cmd;
        public string Cmd
        {
            get { return cmd; }
            set { cmd = value; }
        }
        reader_json parm;
        public reader_json Parm
        {
            get { return parm; }
            set { parm = value; }
        }
    }
}

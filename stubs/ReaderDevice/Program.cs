// A plain stand-in for the UHF RFID alarm gate reader (see ReaderDevice.cs), started by hand:
//   dotnet run --project stubs/ReaderDevice -- [--type N] [--serial PORT] EPC:ANT:RSSI EPC:ANT:RSSI ...
using System;
using System.Collections.Generic;
using System.Threading;

namespace Stubs
{
    static class Program
    {
        static void Main(string[] args)
        {
            List<string> tags = new List<string>();
            int type = 32;
            string serial = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--type")
                    type = int.Parse(args[++i]);
                else if (args[i] == "--serial")
                    serial = args[++i];
                else
                    tags.Add(args[i]);
            }
            ReaderDevice device = new ReaderDevice(tags);
            device.Type = type;
            device.SerialPortName = serial;
            device.Start();
            Console.WriteLine("reader stand-in: type " + type + ", " + tags.Count + " tags, on "
                + (serial ?? "127.0.0.1:" + ReaderDevice.CommandPort) + " and 127.0.0.1:" + ReaderDevice.GpioPort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

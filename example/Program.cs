// The library's example: dotnet run --project example -- tcp://127.0.0.1
using System;
using SReaderAPI;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            SReader reader = SReader.Create(args[0]);
            reader.Connect();
            ReaderInfo info = reader.GetReaderInfo();
            Console.WriteLine("reader: version " + info.VersionH + "." + info.VersionL + ", type " + info.Type
                + ", power " + info.Power + ", region " + info.getCurrentRegionString() + ", antennas 0x" + info.Ant.ToString("X2"));
            reader.TagRead += (sender, e) =>
                Console.WriteLine("tag: " + e.TagData.EpcString + " antenna " + e.TagData.Ant + " rssi " + e.TagData.Rssi);
            reader.Inventry(new Gen2.InventryValue(4, 0), null);
            reader.ShutDown();
        }
    }
}

using System;
using SReaderAPI;
using Stubs;
using Xunit;

namespace AlarmGate.Tests
{
    [CollectionDefinition("reader", DisableParallelization = true)]
    public class ReaderCollection
    {
    }

    /// <summary>
    /// Starts the reader stand-in in-process with two tags and connects to it as the window does.
    /// </summary>
    [Collection("reader")]
    public abstract class ReaderTest : IDisposable
    {
        protected const string Epc1 = "E20000000000000000000001";
        protected const string Epc2 = "E20000000000000000000002";
        protected ReaderDevice device;
        protected SReader reader;

        protected ReaderTest()
        {
            device = new ReaderDevice(new[] { Epc1 + ":1:60", Epc2 + ":2:55" });
            device.Start();
            reader = SReader.Create("tcp://127.0.0.1");
            reader.Connect();
        }

        public void Dispose()
        {
            reader.ShutDown();
            device.Stop();
        }
    }
}

/*
 * Checks that SReader.Create picks the reader from the URI scheme: tcp and sld both give a
 * SerialReader and udp gives null. It also checks that connecting to a serial port that doesn't
 * exist throws.
 */
using System;
using SReaderAPI;
using Xunit;

namespace AlarmGate.Tests
{
    public class CreateTests
    {
        [Fact]
        public void CreatePicksTheReaderByScheme()
        {
            Assert.IsType<SerialReader>(SReader.Create("tcp://127.0.0.1"));
            Assert.IsType<SerialReader>(SReader.Create("sld:///COM3"));
            Assert.Null(SReader.Create("udp://127.0.0.1"));
        }

        [Fact]
        public void ConnectToAMissingSerialPortThrows()
        {
            SReader reader = SReader.Create("sld:///dev/ttyNoSuchPort9");
            Assert.ThrowsAny<Exception>(() => reader.Connect());
        }
    }
}

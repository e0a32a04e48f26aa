/*
 * Exercises reader settings end to end against the shared `reader` inherited from ReaderTest: each
 * setter is followed by a getter, so a pass shows the value was stored and reported back. The
 * first test fixes the identity values the other assertions rely on: type 32, two cached tags and
 * an eight-character serial. The second test also checks that out-of-range values are refused
 * without disturbing earlier settings. The last test goes through the JSON command channel and
 * finally replaces `reader` with a new connection.
 */
using System;
using AlarmWPF;
using Newtonsoft.Json;
using SReaderAPI;
using Xunit;

namespace AlarmGate.Tests
{
    public class SettingsTests : ReaderTest
    {
        [Fact]
        public void ConnectsAndReadsTheReaderInfo()
        {
            ReaderInfo info = reader.GetReaderInfo();
            Assert.Equal(32, info.Type);
            Assert.Equal(0x0F, info.Ant);
            // The version string must begin with the three characters "VersionH.VersionL", so
            // single-digit parts are assumed.
            Assert.Equal(info.VersionH + "." + info.VersionL, reader.getVersion().Substring(0, 3));
            Assert.Equal(2, reader.GetCacheTagNum());
            Assert.Equal(8, reader.GetSerialNO().Length);
        }

        [Fact]
        public void RfSettingsReadBackAsSet()
        {
            reader.SetReaderPower(25);
            Assert.Equal(25, reader.GetReaderInfo().Power);
            reader.SetPortReadPower(new[] { 10, 11, 12, 13 }, 32);
            // Only the first four entries are compared, so the returned array may be longer than
            // the number of ports set.
            Assert.Equal(new[] { 10, 11, 12, 13 }, new ArraySegment<int>(reader.GetPortReadPower(), 0, 4));
            reader.SetAntenna(new[] { 1, 3 }, 32);
            // Antenna numbers map to bits: antenna 1 is bit 0 and antenna 3 is bit 2, so 0x01 |
            // 0x04 = 0x05.
            Assert.Equal(0x05, reader.GetReaderInfo().Ant);
            reader.SetRegion(SReader.Region.US3);
            Assert.Equal(9, reader.GetReaderInfo().getCurrentRegion());
            reader.SetRegion(SReader.Region.Taiwan);
            Assert.Equal(10, reader.GetReaderInfo().getCurrentRegion());
            Assert.Equal("Taiwan", reader.GetReaderInfo().getCurrentRegionString());
            reader.SetHeartBeatTime(20);
            Assert.Equal(20, reader.GetHeartBeatTime());
            reader.SetRetryTimes(5);
            Assert.Equal(5, reader.GetRetryTimes());
            reader.SetReturnLoss(12);
            Assert.Equal(12, reader.GetReturnLoss());
            reader.SetDRM(true);
            Assert.Equal(1, reader.GetDRM());
            reader.SetWritePower(1, 20);
            // The first argument shows up as the high bit of the stored byte, so 0x80 | 20 = 148
            // is read back.
            Assert.Equal(0x80 | 20, reader.GetWritePower());
            reader.SetScanTime(30);
            Assert.Equal(30, reader.GetReaderInfo().Scntm);
            reader.SetTagLength(1);
            Assert.Equal(1, reader.GetCacheTagLength());
            Ip_Info ip = new Ip_Info() { Ip1 = 10, Ip2 = 1, Ip3 = 2, Ip4 = 3, Mask1 = 255, Mask2 = 255, Mask3 = 255, Gate1 = 10, Gate2 = 1, Gate3 = 2, Gate4 = 1 };
            reader.SetIP(ip);
            Ip_Info back = reader.GetIp();
            // The three addresses are compared through their formatted forms rather than field by
            // field.
            Assert.Equal(new[] { ip.IP(), ip.Mask(), ip.Gate() }, new[] { back.IP(), back.Mask(), back.Gate() });

            // Each rejected call throws ReaderCommException, and the reads below show that 5 and
            // 12 survive the failed attempts.
            Assert.Throws<ReaderCommException>(() => reader.SetRetryTimes(8));
            Assert.Throws<ReaderCommException>(() => reader.SetReturnLoss(21));
            Assert.Throws<ReaderCommException>(() => reader.SetProfile(4));
            Assert.Equal(5, reader.GetRetryTimes());
            Assert.Equal(12, reader.GetReturnLoss());
        }

        [Fact]
        public void JsonParametersNetworkAndReboot()
        {
            reader_json json = new reader_json() { IsFilter = 1, FilterAddr = 2, FilterData = "ABC", ServerUri = "http://localhost/alarm", DeviceNo = "D7", AlarmTime = 9, ReadTime = 4, HeartTime = 15, Version = "9.9", Type = 1 };
            // The parameter block is written with Cmd "10001" and read back with "10002".
            reader.sendMessage(JsonConvert.SerializeObject(new Reader_Param() { Cmd = "10001", Parm = json }));
            reader_json back = JsonConvert.DeserializeObject<Reader_Param>(reader.sendMessage("{\"Cmd\":\"10002\"}")).Parm;
            Assert.Equal(new object[] { 1, 2, "ABC", "http://localhost/alarm", "D7", 9, 4, 15 },
                new object[] { back.IsFilter, back.FilterAddr, back.FilterData, back.ServerUri, back.DeviceNo, back.AlarmTime, back.ReadTime, back.HeartTime });
            // Type and Version in the reply come from the reader itself, not from the values sent:
            // 32 and "VersionH.VersionL" replace the 1 and "9.9" that were written.
            Assert.Equal(32, back.Type);
            Assert.Equal(reader.GetReaderInfo().VersionH + "." + reader.GetReaderInfo().VersionL, back.Version);

            IPAddr addr = new IPAddr() { Ip = "10.0.0.7", Gate = "10.0.0.1", Mask = "255.255.255.0", Dns0 = "10.0.0.2", Dns1 = "10.0.0.3" };
            reader.sendMessage(JsonConvert.SerializeObject(new IPJson() { Cmd = "10004", Data = addr }));
            IPAddr read = JsonConvert.DeserializeObject<IPJson>(reader.sendMessage("{\"Cmd\":\"10003\"}")).Data;
            // Comparing the serialized JSON checks all five address fields and their names at
            // once.
            Assert.Equal(JsonConvert.SerializeObject(addr), JsonConvert.SerializeObject(read));

            Assert.NotNull(reader.sendMessage("{\"Cmd\":\"40008\"}"));
            // After command "40008" the old connection is shut down and `reader` is replaced, so
            // any later use of the field goes to the new connection.
            reader.ShutDown();
            reader = SReader.Create("tcp://127.0.0.1");
            reader.Connect();
            Assert.Equal(32, reader.GetReaderInfo().Type);
        }
    }
}

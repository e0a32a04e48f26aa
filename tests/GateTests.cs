/*
 * Runs reader operations against the device from ReaderTest: alarm and filter settings are read
 * back, alarm and real-time reads stream tags through TagRead, GPO changes reach GpioStatus, and
 * firmware bytes are compared. Handlers run beside the test thread, so results are gathered under
 * a lock and polled with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SReaderAPI;
using Xunit;

namespace AlarmGate.Tests
{
    public class GateTests : ReaderTest
    {
        /// <summary>
        /// Polls up to 50 times, 100 ms apart (about five seconds). On timeout it returns quietly,
        /// so the assertions that follow report the failure.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 50 && !done(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void AlarmSettingsReadBackInBothForms()
        {
            reader.SetAlarmMode(true);
            Assert.Equal(1, reader.GetAlarmMode());
            reader.SetAlarmTime(7);
            Assert.Equal(7, reader.GetAlarmTime());

            reader.SetAlarmData(false, 0, 0, 2, 3, ByteFormat.FromHex("ABC0"));
            AlarmData epcForm = reader.GetAlarmData();
            Assert.False(epcForm.IsUser);
            Assert.Equal(2, epcForm.AlarmAddr);
            // The length counts hex digits: with length 3, only ABC, the first three digits of
            // ABC0, is compared.
            Assert.Equal("ABC", ByteFormat.ToHex(epcForm.ALarmData, "", "").Substring(0, epcForm.AlarmLen));

            // User form: the arguments map in order to IsUser, Addr, Len, AlarmAddr, AlarmLen and
            // the data, as the read-back below confirms.
            reader.SetAlarmData(true, 4, 2, 1, 4, ByteFormat.FromHex("1234"));
            AlarmData userForm = reader.GetAlarmData();
            Assert.Equal(new object[] { true, 4, 2, 1, 4, "1234" },
                new object[] { userForm.IsUser, userForm.Addr, userForm.Len, userForm.AlarmAddr, userForm.AlarmLen, ByteFormat.ToHex(userForm.ALarmData, "", "") });

            reader.SetFilter(true, 2, 3, ByteFormat.FromHex("ABC0"));
            FilterData filter = reader.GetFilterData();
            Assert.Equal(new object[] { true, 2, "ABC" }, new object[] { filter.IsFilter, filter.Addr, ByteFormat.ToHex(filter.Data, "", "").Substring(0, filter.Len) });
            reader.SetFilter(false, 0, 0, null);
            Assert.False(reader.GetFilterData().IsFilter);
        }

        [Fact]
        public void AlarmReceiveStreamsTheTagsUntilStopped()
        {
            Dictionary<string, string> read = new Dictionary<string, string>();
            reader.TagRead += (s, e) => { lock (read) read[e.TagData.EpcString] = e.TagData.DataString; };
            reader.AlarmDataReceiveStart(0);
            WaitFor(() => read.Count == 2);
            reader.AlarmDataReceiveStop();
            // Mode 0 reports each of the two tags with a DataString of null, so only their EPCs
            // carry information.
            Assert.Equal(new[] { "null", "null" }, new List<string>(read.Values));

            // Puts 5A5A in word 1 of Epc2's user bank so the mode 1 run can tell the tags apart,
            // while Epc1 still reports 0000.
            reader.WriteMemory(ByteFormat.FromHex(Epc2), new Gen2.WriteData(Gen2.Bank.USER, 1, 1, ByteFormat.FromHex("5A5A"), 0), null);
            reader.SetAlarmData(true, 1, 1, 0, 4, ByteFormat.FromHex("E200"));
            read.Clear();
            reader.AlarmDataReceiveStart(1);
            WaitFor(() => read.Count == 2);
            reader.AlarmDataReceiveStop();
            Assert.Equal("5A5A", read[Epc2]);
            Assert.Equal("0000", read[Epc1]);
            Assert.Equal(0, reader.GetAlarmMode());
        }

        [Fact]
        public void RealTimeReading()
        {
            reader.SetRealTimeParam(new RealTimeParam(0, 20, 2, 4, 1), new Gen2.Select(Gen2.Bank.EPC, 2, 2, ByteFormat.FromHex("E200")));
            reader.SetReadMode(1);
            Assert.Equal(1, reader.GetReadMode());
            Assert.Equal(1, reader.getCurReadMode());
            // While read mode 1 is active, SetReaderPower throws ReaderCommException. The same
            // call succeeds at the end, after mode 0 is restored.
            Assert.Throws<ReaderCommException>(() => reader.SetReaderPower(20));
            RealTimeParam param = reader.GetRealTimeParam();
            Assert.Equal(new object[] { 20, 2, 4, 1, true, "E200" },
                new object[] { param.ReadPauseTime, param.FilterTime, param.Q, param.Session, param.IsFilter, ByteFormat.ToHex(param.Filter.maskData, "", "") });

            HashSet<string> read = new HashSet<string>();
            reader.TagRead += (s, e) => { lock (read) read.Add(e.TagData.EpcString + "/" + e.TagData.Ant); };
            reader.RealTimeReadStart();
            WaitFor(() => read.Count == 2);
            reader.RealTimeReadStop();
            reader.SetReadMode(0);
            // Each key joins EPC and antenna, so this also checks that Epc1 is seen on antenna 1
            // and Epc2 on antenna 2.
            Assert.Equal(new HashSet<string>() { Epc1 + "/1", Epc2 + "/2" }, read);
            Assert.Null(reader.GetRealTimeParam());
            reader.SetReaderPower(20);
        }

        [Fact]
        public void GpoOutputsReachTheListener()
        {
            // Pin 1 is set before the listener starts; the assertion only looks for pin 2 going
            // high after listening begins.
            reader.SetGPO(1, 1, 0);
            List<string> seen = new List<string>();
            reader.GpioStatus += (s, e) => { lock (seen) seen.Add(e.Gpio_Pin.Id + "=" + e.Gpio_Pin.High); };
            reader.Gpi_Listeners_start();
            reader.SetGPO(2, 1, 0);
            WaitFor(() => seen.Contains("2=1"));
            reader.Gpi_Listeners_stop();
            Assert.Contains("2=1", seen);
        }

        [Fact]
        public void FirmwareUpdateSendsTheWholeFile()
        {
            byte[] image = new byte[600];
            // A fixed seed makes the 600-byte image the same on every run, and the device must end
            // up holding exactly these bytes.
            new Random(5).NextBytes(image);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            reader.FirmWare_Update(path);
            Assert.Equal(image, device.Firmware);
        }
    }
}

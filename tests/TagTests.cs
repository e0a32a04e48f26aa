/*
 * Tag operations are tested against the two tags the inherited reader sees, whose EPCs are Epc1
 * and Epc2. Reads, writes, kill, erase and lock are each checked by reading the tags back
 * afterwards. The tests tell two failure types apart: argument checks throw ReaderCommException,
 * while errors reported by the tag throw ReaderCodeException carrying a numeric Code.
 */
using System;
using System.Collections.Generic;
using SReaderAPI;
using Xunit;

namespace AlarmGate.Tests
{
    public class TagTests : ReaderTest
    {
        private static byte[] Hex(string hex)
        {
            return ByteFormat.FromHex(hex);
        }

        /// <summary>
        /// Collects tags through the TagRead event during one Inventry call. The handler is never
        /// detached, so each further call in the same test adds another handler to the reader.
        /// </summary>
        private List<TagData> Inventory()
        {
            List<TagData> read = new List<TagData>();
            reader.TagRead += (s, e) => read.Add(e.TagData);
            reader.Inventry(new Gen2.InventryValue(4, 0), null);
            return read;
        }

        [Fact]
        public void InventryReportsEveryTagOnceWithAntennaAndRssi()
        {
            List<TagData> read = Inventory();
            Assert.Equal(2, read.Count);
            Assert.Equal(new object[] { Epc1, 1, 60 }, new object[] { read[0].EpcString, read[0].Ant, read[0].Rssi });
            Assert.Equal(new object[] { Epc2, 2, 55 }, new object[] { read[1].EpcString, read[1].Ant, read[1].Rssi });
        }

        [Fact]
        public void InventryMixGivesEachTagWithItsData()
        {
            reader.WriteMemory(Hex(Epc2), new Gen2.WriteData(Gen2.Bank.USER, 0, 1, Hex("BEEF"), 0), null);
            Dictionary<string, string> read = new Dictionary<string, string>();
            // Dictionary.Add throws on a repeated EPC, so this line also checks that each tag is
            // reported only once.
            reader.TagRead += (s, e) => read.Add(e.TagData.EpcString, e.TagData.DataString);
            reader.Inventry_mix(new Gen2.EmbedTagOp(4, 0, Gen2.Bank.USER, 0, 1, 0), null);
            // Epc1's USER word was never written, so "0000" is what an unwritten word reads as.
            Assert.Equal(new Dictionary<string, string>() { { Epc1, "0000" }, { Epc2, "BEEF" } }, read);
        }

        [Fact]
        public void ReadSingleEpcGivesATag()
        {
            TagData tag = reader.ReadSingleEPC();
            Assert.Equal(Epc1, tag.EpcString);
            Assert.Equal(60, tag.Rssi);
        }

        [Fact]
        public void WriteMemoryThenReadSingleTagByEpcAndByFilter()
        {
            reader.WriteMemory(Hex(Epc1), new Gen2.WriteData(Gen2.Bank.USER, 2, 2, Hex("12345678"), 0), null);
            // Four bytes with a length of 2 show that lengths and addresses count 16-bit words.
            Assert.Equal("12345678", ByteFormat.ToHex(reader.ReadSingleTag(Hex(Epc1), new Gen2.ReadData(Gen2.Bank.USER, 2, 2), null), "", ""));

            Gen2.Select second = new Gen2.Select(Gen2.Bank.EPC, 2, 12, Hex(Epc2));
            // With a null EPC, the Select alone picks which tag is written and read.
            reader.WriteMemory(null, new Gen2.WriteData(Gen2.Bank.USER, 0, 1, Hex("CAFE"), 0), second);
            Assert.Equal("CAFE", ByteFormat.ToHex(reader.ReadSingleTag(null, new Gen2.ReadData(Gen2.Bank.USER, 0, 1), second), "", ""));
            // Epc1 still reads "0000", which shows the filtered write reached only the second tag.
            Assert.Equal("0000", ByteFormat.ToHex(reader.ReadSingleTag(Hex(Epc1), new Gen2.ReadData(Gen2.Bank.USER, 0, 1), null), "", ""));
        }

        [Fact]
        public void WriteEpcChangesTheNextInventory()
        {
            // No target is given, and the following inventory shows only the first tag's EPC
            // changed.
            reader.WriteEPC(new Gen2.WriteData(4, Hex("3000AABBCCDDEEFF"), 0));
            List<TagData> read = Inventory();
            Assert.Equal(new[] { "3000AABBCCDDEEFF", Epc2 }, read.ConvertAll(t => t.EpcString));
        }

        [Fact]
        public void KillLockAndBlockErase()
        {
            reader.WriteMemory(Hex(Epc2), new Gen2.WriteData(Gen2.Bank.RESERVED, 0, 2, Hex("11223344"), 0), null);
            // The kill password equals the RESERVED words 0–1 written just above; afterwards only
            // Epc1 answers the inventory.
            reader.KillTag(Hex(Epc2), 0x11223344, null);
            Assert.Equal(new[] { Epc1 }, Inventory().ConvertAll(t => t.EpcString));

            reader.WriteMemory(Hex(Epc1), new Gen2.WriteData(Gen2.Bank.USER, 0, 2, Hex("ABCDABCD"), 0), null);
            reader.BlockErase(new Gen2.BlockErase(Gen2.Bank.USER, 0, 1, 0), Hex(Epc1), null);
            // Erasing one word from address 0 clears only the first half of "ABCDABCD", giving
            // "0000ABCD".
            Assert.Equal("0000ABCD", ByteFormat.ToHex(reader.ReadSingleTag(Hex(Epc1), new Gen2.ReadData(Gen2.Bank.USER, 0, 2), null), "", ""));

            reader.LockTag(Gen2.LockBank.USER_LOCK, 2, 0x55, Hex(Epc1), null);
            ReaderCodeException locked = Assert.Throws<ReaderCodeException>(() =>
                reader.WriteMemory(Hex(Epc1), new Gen2.WriteData(Gen2.Bank.USER, 0, 1, Hex("FFFF"), 0), null));
            // A write to the locked bank is refused by the tag with code 0x10.
            Assert.Equal(0x10, locked.Code);
        }

        [Fact]
        public void ChecksBeforeSendingAndTheWrongPassword()
        {
            // These four calls are refused with ReaderCommException: a zero kill password, a lock
            // with 0, a two-word length given two bytes, and a read with neither EPC nor filter.
            Assert.Throws<ReaderCommException>(() => reader.KillTag(Hex(Epc1), 0, null));
            Assert.Throws<ReaderCommException>(() => reader.LockTag(Gen2.LockBank.EPC_LOCK, 2, 0, Hex(Epc1), null));
            Assert.Throws<ReaderCommException>(() => reader.WriteMemory(Hex(Epc1), new Gen2.WriteData(Gen2.Bank.USER, 0, 2, Hex("FFFF"), 0), null));
            Assert.Throws<ReaderCommException>(() => reader.ReadSingleTag(null, new Gen2.ReadData(Gen2.Bank.USER, 0, 1), null));

            // RESERVED words 2–3 are set to 0x00000777, which then acts as the access password.
            reader.WriteMemory(Hex(Epc1), new Gen2.WriteData(Gen2.Bank.RESERVED, 2, 2, Hex("00000777"), 0), null);
            ReaderCodeException wrong = Assert.Throws<ReaderCodeException>(() =>
                reader.WriteMemory(Hex(Epc1), new Gen2.WriteData(Gen2.Bank.USER, 0, 1, Hex("FFFF"), 0x776), null));
            // Password 0x776 is off by one and fails with code 5; the exact value 0x777 on the
            // next line succeeds.
            Assert.Equal(5, wrong.Code);
            reader.WriteMemory(Hex(Epc1), new Gen2.WriteData(Gen2.Bank.USER, 0, 1, Hex("FFFF"), 0x777), null);
        }
    }
}

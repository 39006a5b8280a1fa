/*
 * xUnit tests for the telegram builders, AssemblyData and ByteArray. Each test writes a firmware
 * file with a known byte pattern and checks the telegram list: an optional 3-byte start telegram,
 * then 131-byte data telegrams of instruction, little-endian target sector and the 128 file bytes
 * of one sector, then the closing telegram. They also check the rejection of missing and too-short
 * files and the text of the assembly and hex dump helpers. Tests run one at a time across the
 * assembly, so the tests that write the shared log and rangelog files in the System Center folder
 * cannot interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlroVo;
using AlroVo.LegacyFileFormats;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    public class AlroVoTests
    {
        /// <summary>
        /// Writes a firmware file into a temp folder. Byte i of the file is (i / 128 + i) & 0xff, so
        /// every sector differs and the data of each telegram shows where it was read.
        /// </summary>
        internal static string Firmware(int length, Action<byte[]> edit = null)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = (byte)(i / 128 + i);
            if (edit != null)
                edit(data);
            // A fresh folder per call keeps files of different tests apart; the folders are not
            // removed afterwards.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "firmware.bin");
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// The target's low byte comes first, so target 0x01C5 is stored as 0xC5, 0x01; the data
        /// must equal 128 file bytes from offset.
        /// </summary>
        private static void AssertDataTelegram(byte[] telegram, byte instruction, int target, string file, int offset)
        {
            Assert.Equal(131, telegram.Length);
            Assert.Equal(instruction, telegram[0]);
            Assert.Equal((byte)(target & 0xff), telegram[1]);
            Assert.Equal((byte)(target >> 8), telegram[2]);
            Assert.Equal(File.ReadAllBytes(file).Skip(offset).Take(128), telegram.Skip(3));
        }

        [Fact]
        public void Omb2_BuildsTelegramsFromTheHeader()
        {
            // header: start sector 2, 3 sectors, target 0x01C5
            string file = Firmware(5 * 128, d => { d[8] = 2; d[9] = 0; d[10] = 3; d[11] = 0; d[12] = 0xC5; d[13] = 0x01; });

            // The header's little-endian 16-bit fields sit at bytes 8, 10 and 12; the start
            // telegram is 0x80 0x55 0xAA, and the reboot block adds {0}, giving 1 + 3 + 1 = 5.
            List<byte[]> withReboot = Omb2Update.getWriteFlashTelegrams(file, true).ToList();
            Assert.Equal(5, withReboot.Count);
            Assert.Equal(new byte[] { 0x80, 0x55, 0xAA }, withReboot[0]);
            // Sector 2 + i, read from offset (2 + i) * 128, goes to target 0x01C5 + i.
            for (int i = 0; i < 3; i++)
                AssertDataTelegram(withReboot[1 + i], 0x80, 0x01C5 + i, file, (2 + i) * 128);
            Assert.Equal(new byte[] { 0 }, withReboot[4]);

            List<byte[]> withoutReboot = Omb2Update.getWriteFlashTelegrams(file, false).ToList();
            // Without the reboot block the list ends with the last 131-byte data telegram.
            Assert.Equal(4, withoutReboot.Count);
            Assert.Equal(131, withoutReboot[3].Length);

            // a header naming more sectors than the file holds gives an empty sector, no copy of the last one
            string shortFile = Firmware(3 * 128, d => { d[8] = 1; d[9] = 0; d[10] = 3; d[11] = 0; });
            // The file holds sectors 0 to 2, so the third sector sent, sector 3 at offset 384,
            // lies wholly past the end and is sent as 128 zeros.
            Assert.Equal(new byte[128], Omb2Update.getWriteFlashTelegrams(shortFile, false).Last().Skip(3));
        }

        [Fact]
        public void Omb2_TellsTheTD145Slash5ByTheStartOfData()
        {
            // Start sector 1 puts the data at offset 128, so bytes 128 and 129 decide the result.
            Func<byte, byte, string> file = (a, b) => Firmware(3 * 128, d => { d[8] = 1; d[9] = 0; d[128] = a; d[129] = b; });

            Assert.True(Omb2Update.getIfForTD145Slash5(file(0x22, 0x10)));
            // Only the order 0x22 then 0x10 counts; the reversed pair gives false.
            Assert.False(Omb2Update.getIfForTD145Slash5(file(0x10, 0x22)));
        }

        [Fact]
        public void Omb3_ReadsItsValuesAtOffset1190()
        {
            // start sector 10, 2 sectors, target 0x0140
            string file = Firmware(12 * 128, d => { d[1190] = 10; d[1191] = 0; d[1192] = 2; d[1193] = 0; d[1194] = 0x40; d[1195] = 0x01; });

            // The same six header fields are read at 1190 to 1195 instead of 8 to 13, and the
            // start telegram is 0x80 0x54 0xAA.
            List<byte[]> telegrams = Omb3Update.getWriteFlashTelegrams(file, true).ToList();

            Assert.Equal(4, telegrams.Count);
            Assert.Equal(new byte[] { 0x80, 0x54, 0xAA }, telegrams[0]);
            AssertDataTelegram(telegrams[1], 0x80, 0x0140, file, 10 * 128);
            AssertDataTelegram(telegrams[2], 0x80, 0x0141, file, 11 * 128);
            Assert.Equal(new byte[] { 0 }, telegrams[3]);

            string shortFile = Firmware(12 * 128, d => { d[1190] = 10; d[1191] = 0; d[1192] = 3; d[1193] = 0; });
            // Twelve sectors with start 10 and count 3 make the third sector 12, at offset 1536,
            // equal to the file length, so it is sent as zeros.
            Assert.Equal(new byte[128], Omb3Update.getWriteFlashTelegrams(shortFile, false).Last().Skip(3));
        }

        [Fact]
        public void Omr2_SendsTheWholeFileFrom0xC0()
        {
            // 300 bytes: two full sectors and 44 bytes of a third.
            string file = Firmware(2 * 128 + 44);

            // No header is read; every sector of the file goes out from offset 0 to targets
            // starting at 0xC0, with start telegram 0x80 0xAA 0x56.
            List<byte[]> withReboot = Omr2Update.getWriteFlashTelegrams(file, true).ToList();
            Assert.Equal(5, withReboot.Count);
            Assert.Equal(new byte[] { 0x80, 0xAA, 0x56 }, withReboot[0]);
            AssertDataTelegram(withReboot[1], 0x80, 0xC0, file, 0);
            AssertDataTelegram(withReboot[2], 0x80, 0xC1, file, 128);
            Assert.Equal(131, withReboot[3].Length);
            Assert.Equal(0xC2, withReboot[3][1]);
            // The partial sector is filled up with 84 zeros to the full 128 bytes.
            Assert.Equal(File.ReadAllBytes(file).Skip(256).Concat(new byte[84]), withReboot[3].Skip(3));
            Assert.Equal(new byte[] { 0 }, withReboot[4]);

            // Without the reboot block the OMR2 list ends with {0x81}, not with a data telegram.
            Assert.Equal(new byte[] { 0x81 }, Omr2Update.getWriteFlashTelegrams(file, false).Last());
        }

        [Fact]
        public void RouterVer_UsesTheFixedSectorsOfEachDeviceType()
        {
            // 0x280 sectors, enough for the highest sector 0x27F that any device type sends.
            string file = Firmware(0x280 * 128);

            // OMB sends sectors 0xC0 to 0x27F, each to its own number as target, with no start
            // telegram: 0x1C0 data telegrams plus the reboot block {0}.
            List<byte[]> omb = new FileFormatROUTERVER(file, DeviceType.OMB).getUpdateTelegrams(true, false).ToList();
            Assert.Equal(0x1C0 + 1, omb.Count);
            AssertDataTelegram(omb[0], 0x80, 0xC0, file, 0xC0 * 128);
            AssertDataTelegram(omb[0x1BF], 0x80, 0x27F, file, 0x27F * 128);
            Assert.Equal(new byte[] { 0 }, omb.Last());

            // a second call on the same instance addresses the same sectors again
            FileFormatROUTERVER twice = new FileFormatROUTERVER(file, DeviceType.OMB);
            twice.getUpdateTelegrams(false, false);
            AssertDataTelegram(twice.getUpdateTelegrams(false, false).First(), 0x80, 0xC0, file, 0xC0 * 128);

            // ROUTER uses the same sector range as OMB; true as second argument gives instruction
            // 0x8D.
            List<byte[]> router = new FileFormatROUTERVER(file, DeviceType.ROUTER).getUpdateTelegrams(false, true).ToList();
            Assert.Equal(0x1C0, router.Count);
            AssertDataTelegram(router[0], 0x8D, 0xC0, file, 0xC0 * 128);

            List<byte[]> omt = new FileFormatROUTERVER(file, DeviceType.OMT).getUpdateTelegrams(false, true).ToList();
            // OMT starts lower, at sector 0x40, giving 0x27F - 0x40 + 1 = 0x240 telegrams.
            Assert.Equal(0x240, omt.Count);
            AssertDataTelegram(omt[0], 0x8D, 0x40, file, 0x40 * 128);
            AssertDataTelegram(omt[0x23F], 0x8D, 0x27F, file, 0x27F * 128);
        }

        [Fact]
        public void Builders_RejectAMissingFile()
        {
            // The random folder is never created, so the file cannot exist.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "none.bin");

            Assert.Throws<ArgumentException>(() => Omb2Update.getWriteFlashTelegrams(missing, true));
            Assert.Throws<ArgumentException>(() => Omb2Update.getIfForTD145Slash5(missing));
            Assert.Throws<ArgumentException>(() => Omb3Update.getWriteFlashTelegrams(missing, true));
            Assert.Throws<ArgumentException>(() => Omr2Update.getWriteFlashTelegrams(missing, true));
            // FileFormatROUTERVER checks the file in its constructor, before any telegrams are
            // requested.
            Assert.Throws<ArgumentException>(() => new FileFormatROUTERVER(missing, DeviceType.OMT));
        }

        [Fact]
        public void Builders_RejectAFileTooShortForItsHeader()
        {
            // A 15-byte file is too short for the OMB2 and ROUTERVER headers, and 1195 bytes end
            // just before the OMB3 header byte at 1195.
            Assert.Throws<InvalidDataException>(() => Omb2Update.getWriteFlashTelegrams(Firmware(15), true));
            Assert.Throws<InvalidDataException>(() => Omb3Update.getWriteFlashTelegrams(Firmware(1195), true));
            Assert.Throws<InvalidDataException>(() => new FileFormatROUTERVER(Firmware(15), DeviceType.OMB));
        }

        [Fact]
        public void RouterVer_RejectsAnUnsupportedDeviceType()
        {
            // The value 3 lies outside the three defined members of DeviceType.
            ArgumentException ex = Assert.Throws<ArgumentException>(() => new FileFormatROUTERVER(Firmware(0x280 * 128), (DeviceType)3));

            Assert.Equal("deviceType", ex.ParamName);
            Assert.Contains("OMB, ROUTER, OMT", ex.Message);
        }

        [Fact]
        public void AssemblyData_ReportsTheAttributesAndTheDriverVersion()
        {
            string title, version, copyright, driver, company;

            // With no driver assembly the given string becomes the driver version, "2.1" giving
            // "ZalmetroDrv: V2.1"; the assembly version also gets a "V" prefix.
            AssemblyData.GetData(typeof(Support).Assembly, null, "2.1", out title, out version, out copyright, out driver, out company);
            Assert.Equal("AlroVo", title);
            Assert.Equal("V1.0.0.0", version);
            Assert.Equal("Copyright © AlroVo authors", copyright);
            Assert.Equal("AlroVo", company);
            Assert.Equal("ZalmetroDrv: V2.1", driver);

            AssemblyData.GetData(typeof(Support).Assembly, typeof(object).Assembly, "2.1", out title, out version, out copyright, out driver, out company);
            // With a driver assembly its own version replaces the given string.
            Assert.Equal("ZalmetroDrv: V" + typeof(object).Assembly.GetName().Version, driver);
        }

        [Fact]
        public void ByteArray_DumpsInHexAndToTheLog()
        {
            // The prefix comes first, then each byte in hex without leading zeros, each followed
            // by "|".
            Assert.Equal("tA|FF|0|", ByteArray.getDebugStringFromByteArray("t", new byte[] { 0x0A, 0xFF, 0x00 }));

            // The log is appended across runs, so a unique marker finds this test's entry.
            string marker = Guid.NewGuid().ToString();
            LinkedList<byte[]> list = new LinkedList<byte[]>();
            list.AddLast(new byte[] { 0x80, 0x55 });
            list.AddLast(new byte[] { 0x01 });
            ByteArray.DebugFromLinkedList(marker, list);

            string log = File.ReadAllText(Path.Combine(Support.SystemCenterInMyDocuments, "ZalmetroLog.txt"));
            string tail = log.Substring(log.IndexOf(marker));
            // The space comes from the log's time stamp separator; the line of the first telegram
            // starts with its index 0.
            Assert.Contains(" 0|80|55|" + Environment.NewLine, tail);
            Assert.Contains(" 1|1|" + Environment.NewLine, tail);
        }
    }
}

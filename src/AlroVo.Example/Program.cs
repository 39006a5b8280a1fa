using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AlroVo.LegacyFileFormats;

namespace AlroVo.Example
{
    /// <summary>
    /// Example caller of AlroVo: builds the update telegrams of a firmware file, prints them and
    /// writes them to the log.
    /// Usage: AlroVo.Example.exe omb2|omb3|omr2|omb|router|omt firmware-file [reboot]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: AlroVo.Example.exe omb2|omb3|omr2|omb|router|omt firmware-file [reboot]");
                return 2;
            }
            string format = args[0].ToLowerInvariant();
            string file = Path.GetFullPath(args[1]);
            // The format is lowered, but the reboot switch is compared case-sensitively, so only
            // the exact word "reboot" adds the reboot block.
            bool appendRebootBlock = args.Length > 2 && args[2] == "reboot";

            // without a separate driver assembly, AlroVo's own version is reported as the driver's
            Assembly alroVo = typeof(ZalmetroLog).Assembly;
            string title, version, copyright, driverVersion, company;
            AssemblyData.GetData(alroVo, null, alroVo.GetName().Version.ToString(), out title, out version, out copyright, out driverVersion, out company);
            Console.WriteLine(title + " " + version + ", " + copyright + ", " + company + ", " + driverVersion);

            try
            {
                LinkedList<byte[]> telegrams;
                switch (format)
                {
                    case "omb2":
                        Console.WriteLine("for TD145/5: " + Omb2Update.getIfForTD145Slash5(file));
                        telegrams = Omb2Update.getWriteFlashTelegrams(file, appendRebootBlock);
                        break;
                    case "omb3":
                        telegrams = Omb3Update.getWriteFlashTelegrams(file, appendRebootBlock);
                        break;
                    case "omr2":
                        telegrams = Omr2Update.getWriteFlashTelegrams(file, appendRebootBlock);
                        break;
                    case "omb":
                    case "router":
                    case "omt":
                        // Enum.Parse ignores case, so the lowered "router" maps to
                        // DeviceType.ROUTER; only the three names matching enum members reach this
                        // line.
                        DeviceType deviceType = (DeviceType)Enum.Parse(typeof(DeviceType), format, true);
                        // The second argument is true for ROUTER and OMT and false for OMB; the
                        // tests show that true gives data telegrams instruction 0x8D instead of
                        // 0x80.
                        telegrams = new FileFormatROUTERVER(file, deviceType).getUpdateTelegrams(appendRebootBlock, deviceType != DeviceType.OMB);
                        break;
                    default:
                        throw new ArgumentException("Unknown format: " + args[0]);
                }

                Console.WriteLine(telegrams.Count + " telegrams");
                int i = 0;
                foreach (byte[] telegram in telegrams)
                    Console.WriteLine(ByteArray.getDebugStringFromByteArray((i++).ToString("X") + "|", telegram));
                ByteArray.DebugFromLinkedList(format + " telegrams of " + file, telegrams);
                return 0;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidDataException)
            {
                // Both builders and the unknown-format default throw these types:
                // ArgumentException for a missing file or unknown format, InvalidDataException for
                // a file shorter than its header.
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace AlroVo.LegacyFileFormats
{
    /// <summary>
    /// Builds 131-byte update telegrams for OMB, ROUTER and OMT. Start sector and length are fixed
    /// per device type, not read from the file's header.
    /// </summary>
    internal class FileFormatROUTERVER
    {
        private string _absoluteFirmwareFilename;
        private FileStream _fs;

        public static List<DeviceType> supportedDeviceTypes()
        {
            List<DeviceType> result = new List<DeviceType>();
            result.Add(DeviceType.OMB);
            result.Add(DeviceType.ROUTER);
            result.Add(DeviceType.OMT);
            return result;
        }


        private int _startsector = 0;
        private int _sectorlength = 0;
        private int _targetsector = 0;


        /// <summary>
        /// The constructor throws, after logging, for an unsupported type, a missing file, or a
        /// file shorter than 16 bytes.
        /// </summary>
        public FileFormatROUTERVER(string absoluteFirmwareFilename, DeviceType deviceType)
        {
            // save values chosen by the user (for later use in getUpdateTelegrams)
            _absoluteFirmwareFilename = absoluteFirmwareFilename;


            // according to the given device-type, the parameters will be set 

            // first some checks
            // this instance expects some specific device-types
            bool okay = false;
            StringBuilder sb = new StringBuilder();
            // The names are collected only for the error message. The loop stops at the first
            // match.
            foreach (DeviceType dt in supportedDeviceTypes())
            {
                sb.Append(dt.ToString() + ", ");
                if (dt == deviceType)
                {
                    okay = true;
                    break;
                }
            }
            if (!okay)
            {
                // Drops the trailing ", " left by the last appended name.
                sb.Remove(sb.Length - 2, 2);
                sb.Insert(0, "FileFormatROUTERVER expects one of the following device-types: ");
                ZalmetroLog.WriteLine(sb.ToString());
                throw new ArgumentException(sb.ToString(), "deviceType");
            }


            // check if the firmwarefile exist
            if (!File.Exists(absoluteFirmwareFilename))
            {
                string message = "Firmware-file does not exist: " + absoluteFirmwareFilename;
                ZalmetroLog.WriteLine(message);
                throw new ArgumentException(message, "absoluteFirmwareFilename");
            }

            // checking header info some more by just trying to read the firmware file
            _fs = File.OpenRead(absoluteFirmwareFilename);

            // read the 16 header bytes of the firmware file
            byte[] headerBuffer = new byte[16];
            if (_fs.Read(headerBuffer, 0, 16) != 16)
            {
                _fs.Close();
                string message = "Could not read the first 16 header bytes of firmware-file: " + absoluteFirmwareFilename;
                ZalmetroLog.WriteLine(message);
                throw new System.IO.InvalidDataException(message);
            }
            _fs.Close();


            // inserting target specific values
            // these values are eeprom specific, but they differ depending on the terminal-type (omb, omt, etc...)
            if (deviceType == DeviceType.OMB || deviceType == DeviceType.ROUTER)
            {
                // For OMB and ROUTER, data starts at byte 0xc0*128 = 24576 and spans 0x1C0 = 448
                // sectors of 128 bytes, 57344 bytes.
                _startsector = 0xc0;
                _sectorlength = 0x1C0;
            }
            if (deviceType == DeviceType.OMT)
            {
                // For OMT, data starts at byte 0x40*128 = 8192 and spans 0x240 = 576 sectors,
                // 73728 bytes.
                _startsector = 0x40;
                _sectorlength = 0x240;
            }


            // we may give out the other functions now
            _initialized = true;
        }


        /// <summary>
        /// Returns an empty list unless a constructor has completed. Layout is instruction byte,
        /// target sector low byte, then high byte, then 128 data bytes. The instruction is 0x80, or
        /// 0x8d when useOMTRouterInstr is set.
        /// </summary>
        public LinkedList<byte[]> getUpdateTelegrams(bool appendRebootBlock, bool useOMTRouterInstr)
        {
            LinkedList<byte[]> result = new LinkedList<byte[]>();

            if (_initialized == true)
            {
                // open firmware file
                _fs = File.OpenRead(_absoluteFirmwareFilename);

                // jump to start of data
                long addr = _startsector * 128L;
                _fs.Seek(addr, SeekOrigin.Begin);

                // create data telegrams from firmware file
                byte telInstr = 0x80;
                if (useOMTRouterInstr)
                    telInstr = 0x8d;

                // every call addresses the sectors from the first target sector again
                _targetsector = _startsector;

                for (int i = 0; i < _sectorlength; i++)
                {
                    // A fresh array per sector gives each list entry its own buffer.
                    byte[] block = new byte[131];

                    // read data
                    _fs.Read(block, 3, 128);

                    // insert target sector
                    block[0] = telInstr;
                    block[2] = (byte) (_targetsector >> 8);
                    block[1] = (byte) (_targetsector & 0xff);

                    _targetsector++;

                    result.AddLast(block);
                }
                
                // append an empty block, which will trigger the reboot of OMBv2
                if (appendRebootBlock)
                {
                    // The reboot trigger is a single zero byte.
                    byte[] rebootBlock = new byte[1];
                    result.AddLast(rebootBlock);
                }

                // close firmware file
                _fs.Close();
            }

            // return the list of telegrams
            return result;
        }

        private static bool _initialized = false;
    }
}

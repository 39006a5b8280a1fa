using System;
using System.Collections.Generic;
using System.IO;

namespace AlroVo
{
    /// <summary>
    /// Same telegram train as OMB2, but the three values come from 6 bytes at file offset 1190. The
    /// opening telegram has 0x54 as its second byte.
    /// </summary>
    internal class Omb3Update
    {
        /// <summary>
        /// Reads the 6 info bytes at address 1190 of firmware file into local variables for returns and into FileStream for further reading.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="startsector"></param>
        /// <param name="sectorlength"></param>
        /// <param name="targetsector"></param>
        /// <returns></returns>
        private static FileStream GetHeaderData(string path, out int startsector, out int sectorlength, out int targetsector)
        {
            FileStream fs = null;

            if (!File.Exists(path))
            {
                string message = "File does not exist: " + path;
                ZalmetroLog.WriteLine(message);
                throw new ArgumentException(message);
            }

            fs = File.OpenRead(path);
            // The values are little-endian 16-bit. For example, 0x40 0x00 0x80 0x01 0x40 0x00
            // gives start 64 (byte 8192), length 384 sectors (49152 bytes) and target 64.
            fs.Seek(1190, SeekOrigin.Begin);

            // Only the first 6 of the 16 bytes are filled.
            byte[] headerBuffer = new byte[16];
            if (fs.Read(headerBuffer, 0, 6) != 6)
            {
                fs.Close();
                string message = "Could not read the 6 info bytes at address 1190 of firmware-file: " + path;
                ZalmetroLog.WriteLine(message);
                throw new System.IO.InvalidDataException(message);
            }

            // firmware file info: three values with two bytes each
            // 0: program start [sectors]
            // 1: program length [sectors]
            // 2: program target destination sector
            startsector = ((headerBuffer[1] << 8) | headerBuffer[0]);
            sectorlength = ((headerBuffer[3] << 8) | headerBuffer[2]);
            targetsector = ((headerBuffer[5] << 8) | headerBuffer[4]);

            return fs;
        }

        /// <summary>
        /// Generates the required firmware update telegrams. The returned list will contain all telegrams, 
        /// optionally including a final reboot telegram.
        /// </summary>
        /// <param name="absoluteFirmwareFilename">Absolute path to firmware file</param>
        /// <param name="appendRebootBlock">Flag that indicates whether to append reboot telegram</param>
        /// <returns></returns>
        public static LinkedList<byte[]> getWriteFlashTelegrams( string absoluteFirmwareFilename, bool appendRebootBlock )
        {
            // this is just a buffer for the telegrams
            LinkedList<byte[]> result = new LinkedList<byte[]>();

            // some variables for values from the firmware file header
            Int32 startsector, sectorlength, targetsector;

            // getting to the data from the HeaderData method
            FileStream fs = GetHeaderData(absoluteFirmwareFilename, out startsector, out sectorlength, out targetsector);

            // the first telegram is the telegram that opens the WriteFlash for this driver-mac-address
            byte[] startWriteFlashBytes = new byte[] { 0x80, 0x54, 0xaa };
            result.AddLast(startWriteFlashBytes);


            // now: writing all the telegrams including the startup block into the LinkedList object
            int targSector = targetsector;
            // The buffer is reused across sectors, and the copy below keeps the telegrams
            // independent.
            byte[] block = new byte[131];

            // data is read beginning at startsector * 128 and containing sectorlength blocks
            int seekTo = startsector * 128;

            // jump to start of data
            fs.Seek(seekTo, SeekOrigin.Begin);

            // now filling all the remaining telegrams into the LinkedList object
            for (int i = 0; i < sectorlength; i++)
            {
                // read data into byte buffers, cleared first so that a sector past the end of the
                // file holds no bytes of the one before
                Array.Clear(block, 3, 128);
                fs.Read(block, 3, 128);

                // set telegram-instruction-code
                block[0] = 0x80;

                // manipulate data target sector into telegram
                block[2] = (byte)( targSector >> 8 );
                // Low byte goes first, then high byte, as in the OMB2 telegrams.
                block[1] = (byte)( targSector & 0xff );

                // hardcoded target sector increment 
                targSector++;

                // copy the block, so every telegram has its own buffer
                byte[] telegram = new byte[block.Length];
                System.Buffer.BlockCopy(block, 0, telegram, 0, block.Length);
                
                // add new telegram to existing telegram-list
                result.AddLast(telegram);
            }

            // that's it with target specific file information (all telegrams with reading of memory addresses for writing are ready)
            fs.Close();


            // appending reboot block for writing the data into the terminal
            if (appendRebootBlock)
            {
                // closing the writing of flash telegram train and reboot now
                byte[] rebootBlock = new byte[1];
                // The reboot trigger is a single zero byte.
                result.AddLast(rebootBlock);
            }

            // return result as read in this method to the outside world
            return result;
        }
    }
}

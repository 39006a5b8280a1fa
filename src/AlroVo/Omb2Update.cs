using System;
using System.Collections.Generic;
using System.IO;

namespace AlroVo
{
    /// <summary>
    /// OMB2 telegrams, with data location and target taken from the file's 16-byte header.
    /// </summary>
    internal class Omb2Update
    {
        /// <summary>
        /// Reads the first 16 (header) bytes of firmware file into local variables for returns and into FileStream for further reading.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="startsector"></param>
        /// <param name="sectorlength"></param>
        /// <param name="targetsector"></param>
        /// <returns></returns>
        private static FileStream GetHeaderData( string path,out int startsector, out int sectorlength, out int targetsector )
        {
            FileStream fs = null;

            if (!File.Exists(path))
            {
                string message = "File does not exist: " + path;
                ZalmetroLog.WriteLine( message );
                throw new ArgumentException(message);
            }

            // The stream stays open and is returned; the caller reads on from it and must close
            // it.
            fs = File.OpenRead(path);

            // read file header (16 bytes)
            byte[] headerBuffer = new byte[16];
            if ( fs.Read(headerBuffer, 0, 16) != 16 )
            {
                fs.Close();
                string message = "Could not read th first 16 header bytes of firmware-file: " + path;
                ZalmetroLog.WriteLine(message);
                throw new System.IO.InvalidDataException(message);
            }

            // Header bytes 8 to 13 hold three little-endian 16-bit values. For example, 0xC0 0x00
            // in bytes 8 and 9 gives start sector 192, that is byte 24576.
            startsector = ((headerBuffer[9] << 8) | headerBuffer[8]);
            sectorlength = ((headerBuffer[11] << 8) | headerBuffer[10]);
            targetsector = ((headerBuffer[13] << 8) | headerBuffer[12]);

            return fs;
        }

		/// <summary>
		/// Checks whether the firmware file is meant for the TD145/5 by the first two bytes of its data.
		/// </summary>
		/// <param name="absoluteFirmwareFilename">full path to firmware file</param>
		/// <returns></returns>
		public static bool getIfForTD145Slash5( string absoluteFirmwareFilename )
        {
            // True only when the two bytes at the start of data equal 0x22 0x10.
            Int32 startsector, sectorlength, targetsector;
            FileStream fs = GetHeaderData(absoluteFirmwareFilename, out startsector, out sectorlength, out targetsector);
            byte[] buffer = new byte[2];
            // With 16-bit sectors the offset is at most 0xFFFF*128 = 8388480, which fits an int.
            int seekTo = startsector * 128;

            // read 2 bytes at the start of data
            fs.Seek(seekTo, SeekOrigin.Begin);
            int count = fs.Read(buffer, 0, 2);
            fs.Close();
            if (count != 2)
                return false;

            return (buffer[0] == 0x22 && buffer[1] == 0x10);
        }


        /// <summary>
        /// Generates the required firmware update telegrams. The returned list will contain all telegrams, 
        /// optionally including a final reboot telegram.
        /// </summary>
        /// <param name="absoluteFirmwareFilename">Absolute path to firmware file</param>
        /// <param name="appendRebootBlock">Flag that indicates whether to append reboot telegram</param>
        /// <returns></returns>
        public static LinkedList<byte[]> getWriteFlashTelegrams(string absoluteFirmwareFilename, bool appendRebootBlock)
        {
            // this is just a buffer for the telegrams
            LinkedList<byte[]> result = new LinkedList<byte[]>();

            // some variables for values from the firmware file header
            int startsector, sectorlength, targetsector;

            // getting to the data from the HeaderData method
            FileStream fs = GetHeaderData(absoluteFirmwareFilename, out startsector, out sectorlength, out targetsector);

            // the first telegram is the telegram that opens the WriteFlash for this driver-mac-address
            byte[] startWriteFlashBytes = new byte[] { 0x80, 0x55, 0xaa };
            // The opening telegram differs from OMB3's only in the second byte, 0x55 against 0x54.
            result.AddLast(startWriteFlashBytes);


            // now: writing all the telegrams including the startup block into the LinkedList object
            int targSector = targetsector;
            // One buffer is reused for every sector, so each telegram must be copied out before
            // adding it.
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
                // The target sector goes in little-endian. For example, 0x01C5 gives block[1]=0xC5
                // and block[2]=0x01.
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
                // closing the writing of flash telegram train and reboot omb2 now
                byte[] rebootBlock = new byte[1];
                // The reboot trigger is a single zero byte.
                result.AddLast(rebootBlock);
            }

            // return result as read in this method to the outside world
            return result;
        }
    }
}

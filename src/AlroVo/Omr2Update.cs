using System;
using System.Collections.Generic;
using System.IO;

namespace AlroVo
{
    /// <summary>
    /// The file has no header. It is sent from offset 0, and target numbering starts at 0xc0.
    /// </summary>
    class Omr2Update
    {
        public static LinkedList<byte[]> getWriteFlashTelegrams( string absoluteFirmwareFilename, bool appendRebootBlock )
        {
            LinkedList<byte[]> result = new LinkedList<byte[]>();

            if (!File.Exists(absoluteFirmwareFilename))
            {
                string message = "File does not exist: " + absoluteFirmwareFilename;
                ZalmetroLog.WriteLine(message);
                throw new ArgumentException(message, "absoluteFirmwareFilename");
            }

            // tell the terminal to prepare itself  for the updating
            byte[] initUpdateBlock = new byte[3] { 0x80, 0xaa, 0x56 };
            // The preparation telegram's byte order differs from the OMB opening telegrams.
            result.AddLast(initUpdateBlock);

            // read the firmwarefile and split it into omr2 packages
            byte[] block = new byte[128 + 3]; // appending the first three header bytes
            // set memory start address (firmware file has no memory address info, it just has consecutive data)
            UInt16 currentTarget = 0xc0;

            FileStream fs = File.OpenRead(absoluteFirmwareFilename);
            int readBytes = 128;
            while (true)
            {
                // read up to 128 bytes into the block behind the three header bytes; cleared first,
                // so a shorter last block holds no bytes of the one before
                Array.Clear(block, 3, readBytes);
                int count = fs.Read(block, 3, readBytes);
                // An empty file yields no data telegrams, only the opening and closing telegrams.
                if (count == 0)
                    break;

                // insert the instruction code
                block[0] = 0x80;
                
                // write the higher address byte according to implementation of omr2 remote protocol 
                block[2] = (byte)( currentTarget >> 8 );

                // write the lower address byte according tom implementation of omr2 remote protocol
                block[1] = (byte)(currentTarget & 0xff);

                // The target advances one per 128-byte block, so block n goes to 0xc0 + n.
                currentTarget++;

                // sending telegram
                byte[] telegram = new byte[block.Length];
                System.Buffer.BlockCopy(block, 0, telegram, 0, block.Length);
                // A shorter last read still yields a full 131-byte telegram.
                result.AddLast(telegram);
                
                // if there were less than 128 bytes left in the file, this was the last block
                if (count < readBytes)
                    break;
            }

            fs.Close();

            if (appendRebootBlock)
            {
                // termination telegram: end instruction and reboot the terminal
                byte[] exitTel = new byte[1];
                // There is always exactly one closing byte: 0x00 to reboot, or 0x81 to end without
                // reboot.
                result.AddLast(exitTel);
            }
            else
            {
                // termination telegram without reboot instruction
                byte[] exitTel = new byte[1];
                exitTel[0] = 0x81;
                result.AddLast(exitTel);
            }

            return result;
        }
    }
}

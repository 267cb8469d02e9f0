/*
 * Reads the /i version text and /o output path into two static fields, deletes any existing output
 * file, then writes one record: the marker characters, a byte giving the record's total length,
 * and the version characters, one byte each. Main keeps this order because the later steps read
 * the fields that parsing sets.
 */
using System;
using System.IO;

namespace MFlashUpdPkgSigCreator
{
    class Program
    {
        private static string biosVerInfo;
        private static string signatureFilename;

        static void Main(string[] args)
        {
            parseArguments(args);
            removeOldFileIfExist();
            generateSignatureFile();
        }

        private static void parseArguments(string[] args)
        {
            // Unrecognized arguments are skipped, each flag takes the next argument as its value,
            // and a repeated flag keeps its last value. A missing /i stops the run before any file
            // is touched.
            for (int index = 0; index < args.Length; index++)
            {
                switch (args[index])
                {
                    case "/i":
                        biosVerInfo = args[++index];
                        break;
                    case "/o":
                        signatureFilename = args[++index];
                        break;
                    default:
                        break;
                }
            }
            ArgumentNullException.ThrowIfNull(biosVerInfo, "/i");
        }

        private static void removeOldFileIfExist()
        {
            if (File.Exists(signatureFilename))
            {
                File.Delete(signatureFilename);
            }
        }

        private static void generateSignatureFile()
        {
            string Signature = "$mFUp$";
            using (FileStream stream
                = File.Open(signatureFilename, FileMode.Create, FileAccess.ReadWrite))
            {
                // The length byte counts the whole record, not just the version: for version
                // "1.02", 6 + 1 + 4 gives 11.
                int totalByteLength = Signature.Length + 1 + biosVerInfo.Length;
                byte[] stringInBytes = new byte[totalByteLength];
                stream.Read(stringInBytes, 0, totalByteLength);

                int index = 0;
                for (int charIndex = 0; charIndex < Signature.Length; ++charIndex)
                {
                    // Convert.ToByte throws OverflowException for a character above 255, and the
                    // length byte below throws the same way for a record over 255 bytes.
                    stringInBytes[index] = Convert.ToByte(Signature[charIndex]);
                    ++index;
                }

                stringInBytes[index++] = Convert.ToByte(totalByteLength);

                for (int charIndex = 0; charIndex < biosVerInfo.Length; ++charIndex)
                {
                    stringInBytes[index] = Convert.ToByte(biosVerInfo[charIndex]);
                    ++index;
                }

                stream.Write(stringInBytes, 0, totalByteLength);
                Console.WriteLine("Create M-Flash update package signature successfully.");
            }
        }
    }
}

// Stand-in for the smart-card reader and the card on it; no reader hardware or driver is used.
// Each reader is a folder under the readers folder: the one named by the environment variable
// CCCT_READERS, else "Readers" beside the program. The card on a reader holds its files 1 to 5 as
// files named 1 to 5 in that folder.
using System;
using System.Collections;
using System.IO;
using CCCT.Properties;

namespace CCCT_CardFunctions
{
    public class SmartCard
    {
        private static string ReadersFolder
        {
            get
            {
                return Environment.GetEnvironmentVariable("CCCT_READERS")
                    ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Readers");
            }
        }

        /// <summary>
        /// Adds the name of every reader.
        /// </summary>
        public void GetReaders(ArrayList readers)
        {
            if (Directory.Exists(ReadersFolder))
            {
                foreach (string folder in Directory.GetDirectories(ReadersFolder))
                {
                    readers.Add(Path.GetFileName(folder));
                }
            }
        }

        /// <summary>
        /// Reads length bytes (0: up to the end) of a card file from offset. A file never written,
        /// or erased, reads as true with data null.
        /// </summary>
        public bool Read3CTFile(string reader, int file, int offset, int length, out byte[] data, out string error)
        {
            data = null;
            string path;
            if (!GetCardFile(reader, file, out path, out error))
            {
                return false;
            }
            if (File.Exists(path))
            {
                byte[] content = File.ReadAllBytes(path);
                data = new byte[length == 0 ? content.Length - offset : length];
                Array.Copy(content, offset, data, 0, data.Length);
            }
            return true;
        }

        /// <summary>
        /// Writes data into a card file at offset; null erases the file. With final set the file
        /// ends after data, else what stood after it stays.
        /// </summary>
        public bool Write3CTFile(string reader, int file, int offset, byte[] data, out string error, bool final)
        {
            string path;
            if (!GetCardFile(reader, file, out path, out error))
            {
                return false;
            }
            if (data == null)
            {
                File.Delete(path);
                return true;
            }
            byte[] old = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            byte[] content = new byte[final ? offset + data.Length : Math.Max(old.Length, offset + data.Length)];
            Array.Copy(old, content, Math.Min(old.Length, content.Length));
            Array.Copy(data, 0, content, offset, data.Length);
            File.WriteAllBytes(path, content);
            return true;
        }

        private static bool GetCardFile(string reader, int file, out string path, out string error)
        {
            path = null;
            error = null;
            if (string.IsNullOrEmpty(reader) || !Directory.Exists(Path.Combine(ReadersFolder, reader)))
            {
                error = Resources.SmartCard_NoCardOnReader;
                return false;
            }
            path = Path.Combine(ReadersFolder, reader, file.ToString());
            return true;
        }
    }
}

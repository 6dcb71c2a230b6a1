/*
 * Thin static wrappers over System.IO for reading and writing whole files as bytes or text, and
 * for checking and deleting them. Every method opens and closes its own stream, so no state is
 * kept between calls.
 */
using System.IO;

namespace Swrve
{
    public static class CrossPlatformFile
    {
        public static byte[] ReadAllBytes(string path)
        {
            byte[] bytes = null;
            // FileMode.Open throws FileNotFoundException when the file is absent, and Exists lets
            // a caller test for that first.
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                // The buffer is sized to the whole file, so a zero-length file yields an empty
                // array rather than null.
                bytes = new byte[fs.Length];

                using (BinaryReader br = new BinaryReader(fs))
                {
                    br.Read(bytes, 0, (int)fs.Length);
                }
            }

            return bytes;
        }

        public static void SaveBytes(string path, byte[] bytes)
        {
            // FileMode.Create makes the file or truncates an existing one, so no longer, older
            // contents remain after the write.
            using (FileStream fileStream = File.Open(path, FileMode.Create))
            {
                using(BinaryWriter bw = new BinaryWriter(fileStream))
                {
                    bw.Write(bytes);
                }
            }
        }

        public static bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public static string LoadText(string path)
        {
            string textString = null;
            using(FileStream fs = new FileStream(path, FileMode.Open))
            {
                using(StreamReader sr = new StreamReader(fs))
                {
                    textString = sr.ReadToEnd();
                }
            }                

            return textString;
        }

        public static void SaveText(string path, string data)
        {
            using(FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                using(StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    streamWriter.Write(data);
                }
            }
        }

        public static void Delete(string path)
        {
            System.IO.File.Delete(path);
        }
    }
}

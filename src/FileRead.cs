/*
 * Static byte helpers: raw char-to-byte copying, subarray extraction, and whole-file reading that
 * reports success as a bool alongside an out array.
 */
using System;
using System.IO;

namespace Controllayer
{
    public class FileRead
    {

        /// <summary>
        /// Copies the in-memory UTF-16 code units with no encoding step, two bytes per char, so
        /// "ab" gives 4 bytes.
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Array.Copy throws when index_start + length runs past the end of input; a length of 0
        /// gives an empty array.
        /// </summary>
        public static byte[] byteGetSubArray(byte[] input, int index_start, int length)
        {
            byte[] Output = new byte[length];
            Array.Copy(input, index_start, Output, 0, length);
            return Output;
        }

        /// <summary>
        /// A missing file or a read error returns false with a one-byte array, so callers must
        /// check the result first.
        /// </summary>
        public static bool ReadFile(string strFilePath, out byte[] byteReturnVal)
        {

            bool bSuccess = false;
            bSuccess = File.Exists(strFilePath);
            if (!bSuccess)
            {
                byteReturnVal = new byte[1];
                return bSuccess;
            }

            // The file is opened before the try, so an open failure throws to the caller instead
            // of returning false.
            FileStream fs = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);  //可以指定任何文件路径
            try
            {

                int File_Size = (int)fs.Length;  //获取文件长度
                byteReturnVal = new byte[File_Size];  //创建一个文件长度的byteReturnVal
                int r; int i = 0;
                // Read may return fewer bytes than requested; the loop ends when the buffer is
                // full or Read returns 0.
                while ((r = fs.Read(byteReturnVal, i, File_Size - i)) > 0)
                {
                    i += r;
                }


            }
            catch (System.Exception)
            {
                byteReturnVal = new byte[1];
                bSuccess = false;
            }
            finally
            {
                fs.Close();
            }
            return bSuccess;
        }

    }
}

/*
 * Gathers static helpers that move bytes and structures between managed and unmanaged memory, read
 * string settings from a per-user registry key, encrypt and decrypt files with fixed keys, detect
 * a WOW64 process, and translate parameter structures between a graph library and a service
 * library. The converters build on MarshalToPointer and MarshalToStruct: each writes a structure
 * into unmanaged memory and reads it back as the other library's type. The registry readers share
 * one pattern and never throw. The class holds no state, so calls need no particular order, but
 * each encrypted file must be decrypted by the matching method of the same pair.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using InfoTracker;
using System.Security.Cryptography;
using System.IO;
using Microsoft.Win32;
using RECentralServiceLib;
using GraphManagerLib;
using System.Diagnostics;

namespace Controllayer
{
    /// <summary>
    /// Holds no fields, so every helper is a stateless static call.
    /// </summary>
    class ControllayerHelp
    {
        /// <summary>
        /// IntPtr2ByteArr
        /// </summary>
        public static byte[] Intptr2ByteArr(IntPtr pnt, int nLength)
        {
            // Takes ownership of pnt: the copy reads nLength bytes and the finally block frees pnt
            // with FreeHGlobal whether or not the copy succeeds, so pnt must come from
            // AllocHGlobal (as ByteArr2Intptr returns) and must not be used or freed again after
            // this call.
            byte[] buf = new byte[nLength];

            try
            {
                //Marshal structure to byte array
                Marshal.Copy(pnt, buf, 0, nLength);
            }
            finally
            {
                //release buffer handle
                Marshal.FreeHGlobal(pnt);
            }

            return buf;
        }

        /// <summary>
        /// ByteArr2IntPtr
        /// </summary>
        public static IntPtr ByteArr2Intptr(byte[] managedArray)
        {
            // For a byte array Marshal.SizeOf of one element is 1, so size equals the length, e.g.
            // 16 bytes for a 16-element array; an empty array throws here because element 0 is
            // read.
            int size = Marshal.SizeOf(managedArray[0]) * managedArray.Length;
            // The caller owns this HGlobal block; passing it to Intptr2ByteArr copies it back and
            // frees it.
            IntPtr pnt = Marshal.AllocHGlobal(size);

            Marshal.Copy(managedArray, 0, pnt, managedArray.Length);

            return pnt;
        }

        /// <summary>
        /// Get GOP value from registry.
        /// </summary>
        public static string GetRegistGOP()
        {
            // Empty is returned when the key is missing, the value is missing, the value is not a
            // string (the as cast yields null, for example for a DWORD), or an exception is caught
            // and logged.
            string strGOP = String.Empty;
            try
            {
                // Opened read-only under HKEY_CURRENT_USER, so the setting is per user.
                RegistryKey rKeyRECentral = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteRo\RECentral 3", false);
                if (rKeyRECentral != null)
                {
                    strGOP = rKeyRECentral.GetValue("GOP") as string;
                    rKeyRECentral.Close();

                    if (strGOP == null)
                        strGOP = String.Empty;
                }
            }
            catch (Exception)
            {
                CAVerDebug.Log("GetRegistGOP is Fail.");
            }
            return strGOP;
        }

        /// <summary>
        /// Get SaveFolder property in HKEY_CURRENT_USER/SOFTWARE/DorteRo/RECentral 3.
        /// </summary>
        public static string GetRegistySaveFolder()
        {
            // Follows the same rules as GetRegistGOP: every failure path ends in an empty string
            // rather than null or an exception.
            string strSaveFolder = String.Empty;
            try
            {
                RegistryKey rKeyRECentral = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteRo\RECentral 3", false);
                if (rKeyRECentral != null)
                {
                    strSaveFolder = rKeyRECentral.GetValue("SaveFolder") as string;
                    rKeyRECentral.Close();

                    if (strSaveFolder == null)
                        strSaveFolder = String.Empty;
                }
            }
            catch (Exception)
            {
                CAVerDebug.Log("GetRegistSaveFolder is Fail.");
            }
            return strSaveFolder;
        }

        /// <summary>
        /// Get Application Path property in HKEY_CURRENT_USER/SOFTWARE/DorteRo/RECentral 3.
        /// </summary>
        public static string GetApplicationPath()
        {
            // Same pattern again, reading the value whose name contains a space.
            string strApplicationPath = String.Empty;
            try
            {
                RegistryKey rKeyRECentral = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\DorteRo\RECentral 3", false);
                if (rKeyRECentral != null)
                {
                    strApplicationPath = rKeyRECentral.GetValue("Application Path") as string;
                    rKeyRECentral.Close();

                    if (strApplicationPath == null)
                        strApplicationPath = String.Empty;
                }
            }
            catch (Exception)
            {
                CAVerDebug.Log("GetRegistSaveFolder is Fail.");
            }
            return strApplicationPath;
        }

        #region encrypt/decrypt

        /// <summary>
        /// Encrypt file with key.
        /// </summary>
        public static void EncryptFile(string inputFile, string outputFile)
        {
            try
            {
                // The UTF-16 bytes of this string serve as both key and IV, so DecryptFile must
                // build them the same way for its output to match.
                string password = @"<ENCRYPTION_KEY>";
                UnicodeEncoding UE = new UnicodeEncoding();
                byte[] key = UE.GetBytes(password);

                string cryptFile = outputFile;
                // FileMode.Create truncates an existing output file.
                FileStream fsCrypt = new FileStream(cryptFile, FileMode.Create);

                RijndaelManaged RMCrypto = new RijndaelManaged();

                // Rijndael's defaults apply, including CBC mode, 16-byte blocks and PKCS7 padding,
                // so the output is rounded up to whole blocks: a 20-byte input gives 32 bytes and
                // a 32-byte input gives 48.
                CryptoStream cs = new CryptoStream(fsCrypt,
                    RMCrypto.CreateEncryptor(key, key),
                    CryptoStreamMode.Write);

                FileStream fsIn = new FileStream(inputFile, FileMode.Open);
                int data;
                // Copies one byte at a time until ReadByte returns -1 at end of file; an empty
                // input still yields one padding block.
                while ((data = fsIn.ReadByte()) != -1)
                {
                    cs.WriteByte((byte)data);
                }

                fsIn.Close();
                // cs must be closed before fsCrypt so the final padded block is written into a
                // still-open file.
                cs.Close();
                fsCrypt.Close();
            }
            catch
            {
                // Any failure, including a missing input file, is logged and swallowed, so callers
                // cannot tell from the call whether output was produced; the output file may
                // already have been created.
                CAVerDebug.ExceptionLog("Encryption failed!", "Error");
            }
        }

        /// <summary>
        /// Decrypt file with key.
        /// </summary>
        public static void DecryptFile(string inputFile, string outputFile)
        {
            // Unlike EncryptFile this method has no catch, so a missing input or a padding error
            // caused by a different key reaches the caller.
            string password = @"<ENCRYPTION_KEY>";

            UnicodeEncoding UE = new UnicodeEncoding();
            byte[] key = UE.GetBytes(password);

            FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);

            RijndaelManaged RMCrypto = new RijndaelManaged();

            // Read mode: decryption happens as bytes are pulled, and the padding is stripped when
            // the last block is read.
            CryptoStream cs = new CryptoStream(fsCrypt,
                RMCrypto.CreateDecryptor(key, key),
                CryptoStreamMode.Read);

            FileStream fsOut = new FileStream(outputFile, FileMode.Create);

            int data;
            // For example, a 32-byte file made from 20 bytes of plaintext yields exactly those 20
            // bytes here.
            while ((data = cs.ReadByte()) != -1)
            {
                fsOut.WriteByte((byte)data);
            }

            fsOut.Close();
            cs.Close();
            fsCrypt.Close();
        }

        /// <summary>
        /// csharp des
        /// </summary>
        public static void UseCSharpDesEncryptFile(string sourceFile, string encryptFile)
        {
            // Null or empty paths and a missing source file return silently without creating any
            // output.
            if (String.IsNullOrEmpty(sourceFile) || String.IsNullOrEmpty(encryptFile))
                return;

            if (!File.Exists(sourceFile))
                return;

            DESCryptoServiceProvider desServiceProvider = new DESCryptoServiceProvider();
            // Both strings are eight ASCII characters, giving the 8-byte key and IV that DES
            // requires; UseCSharpDesDecryptFile must use identical values.
            byte[] key = System.Text.Encoding.ASCII.GetBytes("12345678");
            byte[] iv = System.Text.Encoding.ASCII.GetBytes("87654321");
            desServiceProvider.Key = key;
            desServiceProvider.IV = iv;

            using (FileStream srcFile = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
            {
                using (FileStream encrFile = new FileStream(encryptFile, FileMode.Create, FileAccess.Write))
                {
                    // The whole source is read into memory at once, so the file must fit in a
                    // single byte array.
                    byte[] source = new byte[srcFile.Length];
                    srcFile.Read(source, 0, source.Length);
                    using (CryptoStream crypto = new CryptoStream(encrFile, desServiceProvider.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(source, 0, source.Length);
                        // FlushFinalBlock writes the last block with PKCS7 padding: DES blocks are
                        // 8 bytes, so a 13-byte file becomes 16 bytes and a 16-byte file becomes
                        // 24.
                        crypto.FlushFinalBlock();
                    }
                }
            }
        }

        /// <summary>
        /// csharp des
        /// </summary>
        public static void UseCSharpDesDecryptFile(string encryptFile, string decryptFile)
        {
            // Same silent returns as the encrypt method.
            if (String.IsNullOrEmpty(encryptFile) || String.IsNullOrEmpty(decryptFile))
                return;

            if (!File.Exists(encryptFile))
                return;

            DESCryptoServiceProvider desServiceProvider = new DESCryptoServiceProvider();
            
            byte[] key = System.Text.Encoding.ASCII.GetBytes("12345678");
            byte[] iv = System.Text.Encoding.ASCII.GetBytes("87654321");
            desServiceProvider.Key = key;
            desServiceProvider.IV = iv;

            using (FileStream encrFile = new FileStream(encryptFile, FileMode.Open, FileAccess.Read))
            {
                using (FileStream decrypt = new FileStream(decryptFile, FileMode.Create, FileAccess.Write))
                {
                    byte[] source = new byte[encrFile.Length];
                    encrFile.Read(source, 0, source.Length);
                    // Ciphertext is pushed through a write-mode CryptoStream into the output file,
                    // rather than pulled through a read-mode one as DecryptFile does.
                    using (CryptoStream crypto = new CryptoStream(decrypt, desServiceProvider.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(source, 0, source.Length);
                        // FlushFinalBlock removes the padding, so 24 bytes of ciphertext from a
                        // 16-byte source give back 16 bytes; a wrong key or truncated file makes
                        // it throw.
                        crypto.FlushFinalBlock();
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// 判断是否是64位系统
        /// </summary>
        public static bool CheckIsWow64()
        {
            // The helper is only called on version 5.1 or later: 5.0 takes the else branch, while
            // 5.1, 5.2 and any 6.x or higher make the call.
            if ((Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1) || Environment.OSVersion.Version.Major >= 6)
            {
                // The using block disposes the Process object, not the running process.
                using (Process p = Process.GetCurrentProcess())
                {
                    bool isWow64 = false;

                    // A failed call and a successful call reporting no WOW64 both yield false, so
                    // false does not tell the two apart.
                    if (!CPlusHelp.IsWow64Process(p.Handle, out isWow64))
                    {
                        return false; // 如果API调用失败，直接返回False。
                    }

                    return isWow64; // 如果成功，则藉由IsWow64来提供答案。
                }
            }
            else
            {
                return false; // 在XP x64以下不会存在32位转换器等模拟机制。
            }
        }

        /// <summary>
        /// Structure to pointer
        /// </summary>
        public static IntPtr MarshalToPointer(object data)
        {
            // Allocates exactly the marshaled size of data; the caller owns the block and must
            // release it with FreeHGlobal.
            IntPtr buf = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            // fDeleteOld is false because the block is fresh and holds no earlier structure to
            // clean up.
            Marshal.StructureToPtr(data, buf, false);
            return buf;
        }

        /// <summary>
        /// Allocate buffer of structure size
        /// </summary>
        public static IntPtr MarshalToPointer2(object data)
        {
            // Only allocates the structure's size from the COM task allocator; nothing is copied,
            // so the contents are undefined until written, and the block is released with
            // FreeCoTaskMem, not FreeHGlobal.
            IntPtr buf = Marshal.AllocCoTaskMem(Marshal.SizeOf(data));
            return buf;
        }

        /// <summary>
        ///  pointer to struct
        /// </summary>
        public static object MarshalToStruct(IntPtr buf, Type t)
        {
            // Returns a new boxed object of type t read from buf; buf is not freed here.
            return Marshal.PtrToStructure(buf, t);
        }

        /// <summary>
        /// converter object from param of IAVGraph to param of IAVRECentralService.
        /// </summary>
        public static bool Graph2ServiceConverter(Object objGraphParam, ref Object objServiceParam)
        {
            bool result = false;
            // Matches on the exact runtime type, so any type other than these three leaves
            // objServiceParam untouched and returns false; a null objGraphParam throws.
            if (objGraphParam.GetType() == typeof(GraphManagerLib.AVMSBE_TSFILE_INFO))
            {
                RECentralServiceLib.AVMSBE_TSFILE_INFO newTsfileInfo = new RECentralServiceLib.AVMSBE_TSFILE_INFO();
                GraphManagerLib.AVMSBE_TSFILE_INFO oldTsfileInfo = (GraphManagerLib.AVMSBE_TSFILE_INFO)objGraphParam;

                // Round-trips through unmanaged memory: the graph library's structure is written
                // in its marshaled layout and read back as the service library's type of the same
                // name, which works only while both layouts agree field for field.
                IntPtr intPtr = MarshalToPointer(oldTsfileInfo);
                newTsfileInfo = (RECentralServiceLib.AVMSBE_TSFILE_INFO)MarshalToStruct(intPtr, typeof(RECentralServiceLib.AVMSBE_TSFILE_INFO));
                objServiceParam = newTsfileInfo;
                result = true;
            }
            else if (objGraphParam.GetType() == typeof(GraphManagerLib.SBE_MP4REC_PARAM))
            {
                RECentralServiceLib.SBE_MP4REC_PARAM newMp4Param = new RECentralServiceLib.SBE_MP4REC_PARAM();
                GraphManagerLib.SBE_MP4REC_PARAM oldMp4Param = (GraphManagerLib.SBE_MP4REC_PARAM)objGraphParam;

                IntPtr intPtr = MarshalToPointer(oldMp4Param);
                newMp4Param = (RECentralServiceLib.SBE_MP4REC_PARAM)MarshalToStruct(intPtr, typeof(RECentralServiceLib.SBE_MP4REC_PARAM));
                objServiceParam = newMp4Param;
                result = true;
            }
            else if (objGraphParam.GetType() == typeof(GraphManagerLib.SBE_CUTOFF_POSITION_NODE))
            {
                RECentralServiceLib.SBE_CUTOFF_POSITION_NODE newCutoffParam = new RECentralServiceLib.SBE_CUTOFF_POSITION_NODE();
                GraphManagerLib.SBE_CUTOFF_POSITION_NODE oldCutoffParam = (GraphManagerLib.SBE_CUTOFF_POSITION_NODE)objGraphParam;

                IntPtr intPtr = MarshalToPointer(oldCutoffParam);
                newCutoffParam = (RECentralServiceLib.SBE_CUTOFF_POSITION_NODE)MarshalToStruct(intPtr, typeof(RECentralServiceLib.SBE_CUTOFF_POSITION_NODE));
                objServiceParam = newCutoffParam;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// converter object from param of IAVRecentralService to param of IAVGraph.
        /// </summary>
        public static bool Service2GraphConverter(Object objServiceParam, ref Object objGraphParam)
        {
            bool result = false;
            // Six exact runtime types are recognised; any other leaves objGraphParam unchanged and
            // returns false.
            if (objServiceParam.GetType() == typeof(RECentralServiceLib.AVGraphParam))
            {
                GraphManagerLib.AVGraphParam newGraphParam = new GraphManagerLib.AVGraphParam();
                RECentralServiceLib.AVGraphParam oldGraphParam = (RECentralServiceLib.AVGraphParam)objServiceParam;

                // bInfTeeFilter is set to 1 before marshaling, so the resulting graph parameter
                // carries that flag whatever value the service supplied.
                oldGraphParam.prevParam.bInfTeeFilter = 1;
                IntPtr intPtr = MarshalToPointer(oldGraphParam);
                newGraphParam = (GraphManagerLib.AVGraphParam)MarshalToStruct(intPtr, typeof(GraphManagerLib.AVGraphParam));
                objGraphParam = newGraphParam;
                result = true;
            }
            else if (objServiceParam.GetType() == typeof(RECentralServiceLib.AVSbeReceiveDataInfo))
            {
                GraphManagerLib.AVSbeReceiveDataInfo newReceiveDataInfo = new GraphManagerLib.AVSbeReceiveDataInfo();
                RECentralServiceLib.AVSbeReceiveDataInfo oldReceiveDataInfo = (RECentralServiceLib.AVSbeReceiveDataInfo)objServiceParam;

                IntPtr intPtr = MarshalToPointer(oldReceiveDataInfo);
                newReceiveDataInfo = (GraphManagerLib.AVSbeReceiveDataInfo)MarshalToStruct(intPtr, typeof(GraphManagerLib.AVSbeReceiveDataInfo));
                objGraphParam = newReceiveDataInfo;
                result = true;
            }
            else if (objServiceParam.GetType() == typeof(RECentralServiceLib.AVSbeBackingInfo))
            {
                GraphManagerLib.AVSbeBackingInfo newBackingInfo = new GraphManagerLib.AVSbeBackingInfo();
                RECentralServiceLib.AVSbeBackingInfo oldBackingInfo = (RECentralServiceLib.AVSbeBackingInfo)objServiceParam;

                IntPtr intPtr = MarshalToPointer(oldBackingInfo);
                newBackingInfo = (GraphManagerLib.AVSbeBackingInfo)MarshalToStruct(intPtr, typeof(GraphManagerLib.AVSbeBackingInfo));
                objGraphParam = newBackingInfo;
                result = true;
            }
            else if (objServiceParam.GetType() == typeof(RECentralServiceLib.AVMSBE_TSFILE_INFO))
            {
                GraphManagerLib.AVMSBE_TSFILE_INFO newTsfileInfo = new GraphManagerLib.AVMSBE_TSFILE_INFO();
                RECentralServiceLib.AVMSBE_TSFILE_INFO oldTsfileInfo = (RECentralServiceLib.AVMSBE_TSFILE_INFO)objServiceParam;

                IntPtr intPtr = MarshalToPointer(oldTsfileInfo);
                newTsfileInfo = (GraphManagerLib.AVMSBE_TSFILE_INFO)MarshalToStruct(intPtr, typeof(GraphManagerLib.AVMSBE_TSFILE_INFO));
                objGraphParam = newTsfileInfo;
                result = true;
            }
            else if (objServiceParam.GetType() == typeof(RECentralServiceLib.AVSinkManagerParam))
            {
                GraphManagerLib.AVSinkManagerParam newSinkManagerParam = new GraphManagerLib.AVSinkManagerParam();
                RECentralServiceLib.AVSinkManagerParam oldSinkManagerParam = (RECentralServiceLib.AVSinkManagerParam)objServiceParam;
                
                IntPtr intPtr = MarshalToPointer(oldSinkManagerParam);
                newSinkManagerParam = (GraphManagerLib.AVSinkManagerParam)MarshalToStruct(intPtr, typeof(GraphManagerLib.AVSinkManagerParam));
                objGraphParam = newSinkManagerParam;
                result = true;
            }
            else if (objServiceParam.GetType() == typeof(RECentralServiceLib.AVER_DEVICE_CONTROL_INFO))
            {
                // This branch changes the type name as well: the service's device control
                // structure is read back as AVER_DEVICE_INFO, so the two must share a marshaled
                // layout.
                AVER_DEVICE_INFO deviceInfo = new AVER_DEVICE_INFO();
                RECentralServiceLib.AVER_DEVICE_CONTROL_INFO oldDeviceInfo = (RECentralServiceLib.AVER_DEVICE_CONTROL_INFO)objServiceParam;

                IntPtr intPtr = MarshalToPointer(oldDeviceInfo);
                deviceInfo = (AVER_DEVICE_INFO)MarshalToStruct(intPtr, typeof(AVER_DEVICE_INFO));

                objGraphParam = deviceInfo;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// converter PIP_SLAVE_INFO to AV_VIDEO_STREAM
        /// </summary>
        public static GraphManagerLib.AV_VIDEO_STREAM SlaveInfo2VideoStream(PIP_SLAVE_INFO objSlaveInfo)
        {
            GraphManagerLib.AV_VIDEO_STREAM objVideoStream = new GraphManagerLib.AV_VIDEO_STREAM();
            // The image file name is set only for image sources; otherwise it keeps its default.
            if (objSlaveInfo.bIsImage)
            {
                objVideoStream.bstrImgFileName = objSlaveInfo.strDisplayName;
            }
            objVideoStream.dwStreamID = objSlaveInfo.unStreamID;
            // Edges are copied one to one with no width or height conversion, e.g. Left 10, Top
            // 20, Right 330, Bottom 260 give the same four values.
            objVideoStream.rcMixPosition.lleft = objSlaveInfo.rcRect.Left;
            objVideoStream.rcMixPosition.ltop = objSlaveInfo.rcRect.Top;
            objVideoStream.rcMixPosition.lright = objSlaveInfo.rcRect.Right;
            objVideoStream.rcMixPosition.lbottom = objSlaveInfo.rcRect.Bottom;
            objVideoStream.dwTransparency = objSlaveInfo.unTransparency;
            // Convert.ToInt32 turns the flag into the integer field; a boolean true becomes 1 and
            // false 0.
            objVideoStream.bEnableMix = Convert.ToInt32(objSlaveInfo.bEnableMix);
            // The display name is copied in every case, so an image source carries it in both name
            // fields.
            objVideoStream.bstrDisplayName = objSlaveInfo.strDisplayName;

            return objVideoStream;
        }
    }
}

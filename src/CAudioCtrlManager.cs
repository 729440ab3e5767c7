/*
 * Wraps a native audio-control library behind one handle that is guarded by a lock on the
 * instance. Init creates the native instance once and stores it, UnInit releases it, and the
 * finalizer calls UnInit so the handle is freed even when the caller never does. Each query first
 * asks the library to enumerate wave-in lines (present ones only, or all of them), then reads the
 * line count, then fetches names by index or maps between a device name and a display name. The
 * enumeration must come before the count and name calls, because those calls read what the last
 * enumeration produced.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Controllayer
{
    /// <summary>
    /// 音訊裝置類別
    /// </summary>
    public class CAudioCtrlManager
    {
        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateInstance();

        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnInitialize(IntPtr pDLLInstance);

        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool EnumWaveLineDeviceName(IntPtr pDLLInstance);

        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool EnumAllWaveLineDeviceName(IntPtr pDLLInstance);

        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetWaveInLineDeviceNum(IntPtr pDLLInstance, ref int nDeveNum);

        /// <summary>
        /// The name getters write into a caller-supplied StringBuilder that is marshalled as a wide
        /// string, and the callers below allocate capacity 260 for it.
        /// </summary>
        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetWaveInLineDeviceName(IntPtr pDLLInstance, int nDevIndex, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strDeviceName);

        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetWaveInLineDeviceNameEx(IntPtr pDLLInstance, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strDisplayName, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strDeviceName);

        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetWaveInLineDisplayName(IntPtr pDLLInstance, int nDevIndex, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strDisplayName);

        [DllImport("AudioControlManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool GetWaveInLineDisplayNameEx(IntPtr pDLLInstance, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strDeviceName, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder strDisplayName);

        /// <summary>
        /// Holds the handle from CreateInstance. IntPtr.Zero means it was never created or has been
        /// released, and each method checks it before calling into the library.
        /// </summary>
        private IntPtr m_pDllInstance = IntPtr.Zero;

        public CAudioCtrlManager()
        {

        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected, so the lock in UnInit is
        /// taken there as well.
        /// </summary>
        ~CAudioCtrlManager()
        {
            UnInit();
        }

        /// <summary>
        /// 宣告Instance
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            bool bRes = false;

            // The lock makes the check and the creation one step, so two threads cannot both
            // create an instance. If CreateInstance returns zero, the field stays zero and the
            // next call tries again.
            lock (this)
            {
                if (IntPtr.Zero == m_pDllInstance)
                {
                   m_pDllInstance = CAudioCtrlManager.CreateInstance();
                }

                // Also returns true when an instance already existed before this call.
                if (m_pDllInstance != IntPtr.Zero)
                {
                    bRes = true;
                }
            }

            return bRes;
        }

        /// <summary>
        /// 釋放Instance
        /// </summary>
        public void UnInit()
        {
            lock (this)
            {
                // Clearing the handle after the release turns a second call (for example UnInit
                // followed by the finalizer) into a no-op, so no released pointer is passed in
                // again.
                if (IntPtr.Zero != m_pDllInstance)
                {
                    CAudioCtrlManager.UnInitialize(m_pDllInstance);
                    m_pDllInstance = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// 取得音訊輸入裝置名稱
        /// </summary>
        /// <param name="listAudioIn"></param>
        /// <param name="bWhole">顯示所有裝置(即使裝置不在線)</param>
        /// <returns>成功/失敗</returns>
        public bool GetAudioInDevice(ref List<string> listAudioIn, bool bWhole = false)
        {
            // Init takes the same lock again while this method already holds it. C# locks are
            // re-entrant for the owning thread, so this does not deadlock.
            lock (this)
            {
                if (IntPtr.Zero == m_pDllInstance)
                {
                    if (!Init())
                    {
                        return false;
                    }
                }

                bool bRes = false;

                // bWhole selects the enumeration that also includes offline devices. Otherwise
                // only online devices are listed.
                if (bWhole)
                {
                     bRes = CAudioCtrlManager.EnumAllWaveLineDeviceName(m_pDllInstance);
                }
                else
                {
                    bRes = CAudioCtrlManager.EnumWaveLineDeviceName(m_pDllInstance);
                }
                
                if (!bRes)
                {
                    return bRes;
                }

                // Filled by ref with the count from the enumeration just made.
                int nDeveNum = 0;

                bRes = CAudioCtrlManager.GetWaveInLineDeviceNum(m_pDllInstance, ref nDeveNum);

                if (!bRes)
                {
                    return bRes;
                }

                //enum audio input device
                if (nDeveNum > 0)
                {
                    // One buffer is reused for every index. ToString copies its current contents
                    // into the list before the next call overwrites them.
                    StringBuilder nAudioInDevName = new StringBuilder(260);

                    for (int i = 0; i < nDeveNum; i++)
                    {
                        try
                        {
                            // An exception from the native call is treated the same way as a false
                            // return.
                            bRes = CAudioCtrlManager.GetWaveInLineDeviceName(m_pDllInstance, i, nAudioInDevName);
                        }
                        catch (Exception ex)
                        {
                            bRes = false;
                        }                        

                        // The loop stops at the first failure, but names already added stay in
                        // listAudioIn, and the list is appended to, never cleared. For example,
                        // with a count of 3 and a failure at index 1, one name is added and false
                        // is returned.
                        if (!bRes)
                        {
                            break;
                        }
                        //到此為止所取得到的為真正輸入裝置名稱
                        listAudioIn.Add(nAudioInDevName.ToString());
                    }
                }

                // With a count of zero this returns true, from the count call, and the list is
                // unchanged.
                return bRes;
            }
        }

        /// <summary>
        /// 取得音訊輸入裝置名稱
        /// </summary>
        /// <param name="listAudioIn"></param>
        /// <param name="bWhole">顯示所有裝置(即使裝置不在線)</param>
        /// <returns>成功/失敗</returns>
        public bool GetAudioInDisplayName(ref List<string> listAudioIn, bool bWhole = false)
        {
            // Same flow as GetAudioInDevice, except that each index yields the display name
            // instead of the device name.
            lock (this)
            {
                if (IntPtr.Zero == m_pDllInstance)
                {
                    if (!Init())
                    {
                        return false;
                    }
                }

                bool bRes = false;

                if (bWhole)
                {
                    bRes = CAudioCtrlManager.EnumAllWaveLineDeviceName(m_pDllInstance);
                }
                else
                {
                    bRes = CAudioCtrlManager.EnumWaveLineDeviceName(m_pDllInstance);
                }

                if (!bRes)
                {
                    return bRes;
                }

                int nDeveNum = 0;

                bRes = CAudioCtrlManager.GetWaveInLineDeviceNum(m_pDllInstance, ref nDeveNum);

                if (!bRes)
                {
                    return bRes;
                }

                //enum audio input device
                if (nDeveNum > 0)
                {
                    StringBuilder nAudioInDevName = new StringBuilder(260);

                    for (int i = 0; i < nDeveNum; i++)
                    {
                        try
                        {
                            bRes = CAudioCtrlManager.GetWaveInLineDisplayName(m_pDllInstance, i, nAudioInDevName);
                        }
                        catch (Exception ex)
                        {
                            bRes = false;
                        }

                        if (!bRes)
                        {
                            break;
                        }

                        //到此為止所取得到的為真正輸入裝置名稱
                        listAudioIn.Add(nAudioInDevName.ToString());
                    }
                }

                return bRes;
            }
        }

        /// <summary>
        /// Maps a display name to its device name, always searching all devices, offline ones
        /// included. Unlike the list methods it never calls Init, so with no handle it returns an
        /// empty string.
        /// </summary>
        public string GetAudioInDeviceName(string strDisplayName)
        {
            lock (this)
            {
                StringBuilder name = new StringBuilder(260);
                bool bRes = false;

                if (IntPtr.Zero != m_pDllInstance)
                {
                    bRes = CAudioCtrlManager.EnumAllWaveLineDeviceName(m_pDllInstance);

                    if (bRes)
                    {
                        int nDeveNum = 0;

                        bRes = CAudioCtrlManager.GetWaveInLineDeviceNum(m_pDllInstance, ref nDeveNum);

                        if (bRes && nDeveNum > 0)
                        {
                            // The input is wrapped in a new StringBuilder only so that it is
                            // passed as a wide string.
                            bRes = CAudioCtrlManager.GetWaveInLineDeviceNameEx(m_pDllInstance, new StringBuilder(strDisplayName), name);
                        }
                    }
                }

                // Every failure path gives an empty string. A device count of zero also ends in an
                // empty string, because name is never filled.
                if (!bRes)
                {
                    return string.Empty;
                }

                return name.ToString();
            }
        }

        /// <summary>
        /// Maps a device name to its display name and polls while the lookup returns the input name
        /// unchanged. The lock is held during the sleeps, so other members of this object wait up
        /// to about 1.5 s. strDeviceName must not be null, because Equals is called on it.
        /// </summary>
        public string GetAudioInDisplayName(string strDeviceName)
        {
            lock (this)
            {
                bool bRes = false;
                int nRetryCnt = 0;

                StringBuilder displayName;
                while (true)
                {
                    // A fresh buffer on each attempt keeps an earlier attempt's result from
                    // carrying over.
                    displayName = new StringBuilder(260);
                    if (IntPtr.Zero != m_pDllInstance)
                    {
                        bRes = CAudioCtrlManager.EnumAllWaveLineDeviceName(m_pDllInstance);

                        if (bRes)
                        {
                            int nDeveNum = 0;

                            bRes = CAudioCtrlManager.GetWaveInLineDeviceNum(m_pDllInstance, ref nDeveNum);

                            if (bRes && nDeveNum > 0)
                            {
                                bRes = CAudioCtrlManager.GetWaveInLineDisplayNameEx(m_pDllInstance, new StringBuilder(strDeviceName), displayName);
                            }
                        }
                    }

                    // The loop repeats only while the result equals the input, ignoring case. For
                    // example, with input "Mic A", a result of "Mic A" polls again and "USB Mic"
                    // stops the loop. nRetryCnt runs from 0 to 30, giving at most 31 attempts and
                    // 30 sleeps of 50 ms. With no handle the buffer stays empty, so the loop exits
                    // at once for any non-empty input.
                    if (null != displayName && (!strDeviceName.Equals(displayName.ToString(), StringComparison.InvariantCultureIgnoreCase) || nRetryCnt >= 30))
                    {
                        break;
                    }
                    ++nRetryCnt;
                    Thread.Sleep(50);
                }

                // The last attempt decides the result. If it failed, an empty string is returned
                // even when an earlier attempt succeeded.
                if (!bRes)
                {
                    return string.Empty;
                }

                return displayName.ToString();
            }
        }
    }
}

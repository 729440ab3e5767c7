/*
 * Plain holder for a version, a size value and an unmanaged pointer.
 */
using System;

namespace Controllayer.GraphManagerParam
{
    public class COPPCrlData
    {
        public uint unVersion;
        public uint uncbCrlData;
        public IntPtr pCrlbData;
    }
}

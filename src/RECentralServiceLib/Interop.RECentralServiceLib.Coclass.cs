/*
 * Declares the COM interop types for the RECentral service library. Four coclass interfaces let C#
 * code write, for example, new SourceGraphCtrl(), which creates the matching GraphServer class.
 * Two interfaces with DISPID-numbered members define the LED controller and the registry manager.
 * Calls go straight to the COM object, because these declarations hold no logic of their own.
 */
namespace RECentralServiceLib
{
    using System;
    using System.Runtime.InteropServices;

    // The code names no CLSID for these: the coclass interfaces carry the IID of their main interface.
    [ComImport, Guid("93AD9DBC-2779-4CB6-BE28-3ECABF88A89D"), CoClass(typeof(GraphServer.DeviceCreater))]
    public interface DeviceCreater : IDeviceCreater
    {
    }

    [ComImport, Guid("5F2683DE-C25D-481A-8E86-EF4BB811252A"), CoClass(typeof(GraphServer.SourceGraphCtrl))]
    public interface SourceGraphCtrl : ISourceGraphCtrl
    {
    }

    [ComImport, Guid("B61B26E4-5180-447F-AFA2-8F68DC89A205"), CoClass(typeof(GraphServer.AVerLEDController))]
    public interface AVerLEDController : IAVerLEDController
    {
    }

    [ComImport, Guid("0F7EDE6A-1CF7-407D-8A77-2A03CB75FE47"), CoClass(typeof(GraphServer.AVerRegManager))]
    public interface AVerRegManager : IAVerRegManager
    {
    }

    [ComImport, Guid("B61B26E4-5180-447F-AFA2-8F68DC89A205")]
    public interface IAVerLEDController
    {
        /// <summary>
        /// Every string parameter is marshalled as a BSTR in both directions, so the service may
        /// rewrite it and the caller sees the new value after the call.
        /// </summary>
        [DispId(1)]
        void SetADeviceLEDStat([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrUnID, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrDisplayName, [In] int nStatus);
        [DispId(2)]
        void ClearHIDQueue([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrDisplayName);
        [DispId(3)]
        void UnInitialize([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrUnID);
    }

    [ComImport, Guid("0F7EDE6A-1CF7-407D-8A77-2A03CB75FE47")]
    public interface IAVerRegManager
    {
        [DispId(1)]
        void SetADeviceReg([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrDisplayName, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrKeyName, [In] int nValue);
        /// <summary>
        /// The value read comes back through pnValue. The display and key names go in by reference,
        /// as in SetADeviceReg.
        /// </summary>
        [DispId(2)]
        void GetADeviceReg([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrDisplayName, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrKeyName, out int pnValue);
        [DispId(3)]
        void UnInitialize();
    }
}

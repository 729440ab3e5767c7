/*
 * Declares a COM login interface. Login passes an ID and key by reference, so the server can
 * rewrite them, and returns a string ID and a port. FinishCreatingCommunication takes a string and
 * a port of the same types by reference. EnableUvcPooling takes an int flag.
 */
namespace RECentralServiceLib
{
    using System;
    using System.Runtime.InteropServices;

    // The code names no CLSID for AVerLogin: the coclass interface carries the IID of IAVerLogin.
    [ComImport, Guid("815AA412-CC0E-4B09-91A8-ACF36CFADC2F"), CoClass(typeof(GraphServer.AVerLogin))]
    public interface AVerLogin : IAVerLogin
    {
    }

    [ComImport, Guid("815AA412-CC0E-4B09-91A8-ACF36CFADC2F")]
    public interface IAVerLogin
    {
        [DispId(1)]
        void Login([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrID, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrKey, [MarshalAs(UnmanagedType.BStr)] out string pbstrUnID, out int pnPort);
        [DispId(2)]
        void FinishCreatingCommunication([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrUnID, [In, Out] ref int pnPort);
        [DispId(3)]
        void EnableUvcPooling([In] int bEnable);
    }
}

/*
 * Declares the interop surface for urlmon's internet session, through which a COM class factory
 * can be registered to handle a URL protocol namespace. It also declares an IProtocol contract
 * that resolves a URL to a stream, either synchronously or asynchronously.
 * NativeMethods.CoInternetGetSession yields the IInternetSession. The structs mirror native
 * layouts for marshaling.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using EvteRio.Windows.iGridLib;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// Because the interface is ComImport with InterfaceIsIUnknown, calls bind by vtable slot, so
    /// its methods must keep the native declaration order.
    /// </summary>
    [Guid("79eac9e7-baf9-11ce-8c82-00aa004ba90b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IInternetSession
    {
        /// <summary>
        /// A single ref string marshals as a pointer to one string pointer, so cPatterns should
        /// stay at 0 or 1 with this signature.
        /// </summary>
        void RegisterNameSpace(
            [MarshalAs(UnmanagedType.Interface)] IClassFactory pCF,
            [In] ref Guid rclsid,
            [MarshalAs(UnmanagedType.LPWStr)] String pwzProtocol,
            int cPatterns,
            [In, MarshalAs(UnmanagedType.LPWStr)] ref String ppwzPatterns,
            int dwReserved);

        void UnregisterNameSpace(
            IClassFactory pCF,
            [MarshalAs(UnmanagedType.LPWStr)] String pszProtocol);

        void RegisterMimeFilter(
            IntPtr pCF,
            [In] ref Guid rclsid,
            [MarshalAs(UnmanagedType.LPWStr)] String pwzType);

        void UnregisterMimeFilter(
            IntPtr pCF,
            [MarshalAs(UnmanagedType.LPWStr)] String pwzType);

        void CreateBinding(
            IntPtr pbc,
            [MarshalAs(UnmanagedType.LPWStr)] String szUrl,
            [MarshalAs(UnmanagedType.IUnknown)] Object pUnkOuter,
            [MarshalAs(UnmanagedType.IUnknown)] out Object ppunk,
            out IInternetProtocol ppOInetProt,
            int dwOption);

        void SetSessionOption(
            int dwOption,
            [MarshalAs(UnmanagedType.I4)] IntPtr pBuffer,
            int dwBufferLength,
            int dwReserved);

        /// <summary>
        /// pdwBufferLength goes in as the buffer size and comes back holding the length the session
        /// reports.
        /// </summary>
        void GetSessionOption(
            int dwOption,
            [MarshalAs(UnmanagedType.I4)] IntPtr pBuffer,
            [In, Out] ref int pdwBufferLength,
            int dwReserved);
    }

    public interface IProtocol
    {
        string Name { get; }
        Task<Stream> GetStreamAsync(string url);
        Stream GetStream(string url);
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct LARGE_INTEGER
    {
        public long QuadPart;
    }

    public static class NativeMethods
    {
        /// <summary>
        /// The HRESULT comes back as an int instead of being thrown, so callers must check it. Both
        /// dwSessionMode and dwReserved are expected to be 0.
        /// </summary>
        [DllImport("urlmon.dll")]
        internal static extern int CoInternetGetSession(
            int dwSessionMode,
            out IInternetSession ppIInternetSession,
            int dwReserved);
    }

    /// <summary>
    /// Every field is private, so values reach this struct only through marshaling.
    /// </summary>
    public struct PROTOCOLDATA
    {
        private uint grfFlags;

        private uint dwState;

        private IntPtr pData;

        /// <summary>
        /// uint makes this field 4 bytes wide regardless of process bitness.
        /// </summary>
        private uint cbData;
    }

    [ComConversionLoss]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SECURITY_ATTRIBUTES
    {
        public uint nLength;

        [ComConversionLoss]
        public IntPtr lpSecurityDescriptor;

        /// <summary>
        /// This is an int because Win32 BOOL is four bytes, and any nonzero value means true.
        /// </summary>
        public int bInheritHandle;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct STGMEDIUM
    {
        /// <summary>
        /// tymed tells which kind of handle or pointer unionmember holds.
        /// </summary>
        public uint tymed;

        public IntPtr unionmember;

        [MarshalAs(UnmanagedType.IUnknown)]
        public Object pUnkForRelease;
    }

    /// <summary>
    /// This is the unsigned counterpart of LARGE_INTEGER, using the same eight-byte packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct ULARGE_INTEGER
    {
        public ulong QuadPart;
    }
}

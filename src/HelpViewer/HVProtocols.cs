using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Web;

namespace EvteRio.HelpViewer
{
    // The COM interfaces below are called by slot position: their members are in the order of the
    // native vtables (see IInternetSession), base interface members first.

    [Guid("00000001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IClassFactory
    {
        [PreserveSig]
        int CreateInstance(
            IntPtr pUnkOuter,
            [In] ref Guid riid,
            out IntPtr ppvObject);

        [PreserveSig]
        int LockServer(bool fLock);
    }

    [Guid("79eac9e3-baf9-11ce-8c82-00aa004ba90b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IInternetProtocolRoot
    {
        [PreserveSig]
        int Start(
            [MarshalAs(UnmanagedType.LPWStr)] String szUrl,
            IInternetProtocolSink pOIProtSink,
            IInternetBindInfo pOIBindInfo,
            uint grfPI,
            IntPtr dwReserved);

        [PreserveSig]
        int Continue(ref PROTOCOLDATA pProtocolData);

        [PreserveSig]
        int Abort(int hrReason, uint dwOptions);

        [PreserveSig]
        int Terminate(uint dwOptions);

        [PreserveSig]
        int Suspend();

        [PreserveSig]
        int Resume();
    }

    [Guid("79eac9e4-baf9-11ce-8c82-00aa004ba90b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IInternetProtocol : IInternetProtocolRoot
    {
        [PreserveSig]
        new int Start(
            [MarshalAs(UnmanagedType.LPWStr)] String szUrl,
            IInternetProtocolSink pOIProtSink,
            IInternetBindInfo pOIBindInfo,
            uint grfPI,
            IntPtr dwReserved);

        [PreserveSig]
        new int Continue(ref PROTOCOLDATA pProtocolData);

        [PreserveSig]
        new int Abort(int hrReason, uint dwOptions);

        [PreserveSig]
        new int Terminate(uint dwOptions);

        [PreserveSig]
        new int Suspend();

        [PreserveSig]
        new int Resume();

        [PreserveSig]
        int Read(IntPtr pv, uint cb, out uint pcbRead);

        [PreserveSig]
        int Seek(LARGE_INTEGER dlibMove, uint dwOrigin, out ULARGE_INTEGER plibNewPosition);

        [PreserveSig]
        int LockRequest(uint dwOptions);

        [PreserveSig]
        int UnlockRequest();
    }

    [Guid("79eac9e5-baf9-11ce-8c82-00aa004ba90b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IInternetProtocolSink
    {
        void Switch(ref PROTOCOLDATA pProtocolData);

        void ReportProgress(
            uint ulStatusCode,
            [MarshalAs(UnmanagedType.LPWStr)] String szStatusText);

        void ReportData(uint grfBSCF, uint ulProgress, uint ulProgressMax);

        void ReportResult(
            int hrResult,
            uint dwError,
            [MarshalAs(UnmanagedType.LPWStr)] String szResult);
    }

    [Guid("79eac9e1-baf9-11ce-8c82-00aa004ba90b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IInternetBindInfo
    {
        void GetBindInfo(out uint grfBINDF, [In, Out] ref BINDINFO pbindinfo);

        void GetBindString(
            uint ulStringType,
            [MarshalAs(UnmanagedType.LPWStr)] ref String ppwzStr,
            uint cEl,
            ref uint pcElFetched);
    }

    /// <summary>
    /// The field order and types mirror the native bind info record; cbSize holds its size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BINDINFO
    {
        public uint cbSize;

        [MarshalAs(UnmanagedType.LPWStr)]
        public String szExtraInfo;

        public STGMEDIUM stgmedData;

        public uint grfBindInfoF;

        public uint dwBindVerb;

        [MarshalAs(UnmanagedType.LPWStr)]
        public String szCustomVerb;

        public uint cbstgmedData;

        public uint dwOptions;

        public uint dwOptionsFlags;

        public uint dwCodePage;

        public SECURITY_ATTRIBUTES securityAttributes;

        public Guid iid;

        [MarshalAs(UnmanagedType.IUnknown)]
        public Object pUnk;

        public uint dwReserved;
    }

    /// <summary>
    /// The COM object that answers the engine for one request to a registered IProtocol: Start
    /// takes the whole stream from the protocol and reports it as fully available, Read hands it
    /// out. The static part registers the protocols with urlmon's session.
    /// </summary>
    [ComVisible(true)]
    public class HVInternetProtocol : IInternetProtocol
    {
        const int S_OK = 0;
        const int S_FALSE = 1;
        const int E_NOTIMPL = unchecked((int)0x80004001);
        const int INET_E_RESOURCE_NOT_FOUND = unchecked((int)0x800C0005);
        const uint BINDSTATUS_VERIFIEDMIMETYPEAVAILABLE = 22;
        const uint BSCF_FIRSTDATANOTIFICATION = 0x1;
        const uint BSCF_LASTDATANOTIFICATION = 0x4;
        const uint BSCF_DATAFULLYAVAILABLE = 0x8;

        static readonly Dictionary<string, IClassFactory> fFactories = new Dictionary<string, IClassFactory>();
        // The files fetched after each page, by page url (see GetTopicUsedFiles).
        static readonly Dictionary<string, List<string>> fTopicUsedFiles = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        static string fLastTopicKey;

        readonly IProtocol fProtocol;
        Stream fStream;
        bool fLocked;
        bool fTerminated;

        public HVInternetProtocol(IProtocol protocol)
        {
            fProtocol = protocol;
        }

        /// <summary>
        /// Registers the protocol for its Name in urlmon's session. Where there is no session
        /// (CoInternetGetSession fails) the protocol stays unregistered.
        /// </summary>
        public static void Register(IProtocol protocol)
        {
            Unregister(protocol.Name);
            if (NativeMethods.CoInternetGetSession(0, out IInternetSession session, 0) != 0) return;
            IClassFactory factory = new HVInternetProtocolFactory(protocol);
            Guid clsid = protocol.GetType().GUID;
            string patterns = null;
            session.RegisterNameSpace(factory, ref clsid, protocol.Name, 0, ref patterns, 0);
            fFactories[protocol.Name] = factory;
        }

        public static void Unregister(string protocolName)
        {
            if (!fFactories.TryGetValue(protocolName, out IClassFactory factory)) return;
            fFactories.Remove(protocolName);
            if (NativeMethods.CoInternetGetSession(0, out IInternetSession session, 0) != 0) return;
            session.UnregisterNameSpace(factory, protocolName);
        }

        /// <summary>
        /// The urls the engine fetched after the page topicUrl (its images, style sheets and
        /// scripts), each once.
        /// </summary>
        public static List<string> GetTopicUsedFiles(string topicUrl)
        {
            lock (fTopicUsedFiles)
            {
                if (fTopicUsedFiles.TryGetValue(GetUrlKey(topicUrl), out List<string> files)) return new List<string>(files);
                return new List<string>();
            }
        }

        /// <summary>
        /// An HTML page starts a new list; any other file goes to the list of the last page.
        /// </summary>
        static void AddUsedFile(string url)
        {
            string key = GetUrlKey(url);
            lock (fTopicUsedFiles)
            {
                if (CommonUtils.IsFileTypeHtml(Path.GetExtension(key).ToLower()))
                {
                    fLastTopicKey = key;
                    if (!fTopicUsedFiles.ContainsKey(key)) fTopicUsedFiles[key] = new List<string>();
                    return;
                }
                if (fLastTopicKey == null) return;
                List<string> files = fTopicUsedFiles[fLastTopicKey];
                if (!files.Contains(url)) files.Add(url);
            }
        }

        /// <summary>
        /// The engine's url and WebBrowser.Url.ToString() differ in escaping and case, and a page
        /// is the same with any #fragment.
        /// </summary>
        static string GetUrlKey(string url)
        {
            return Uri.UnescapeDataString(HVProtocolUtils.RemoveQueryAndFragment(url, false)).TrimEnd('/');
        }

        public int Start(string szUrl, IInternetProtocolSink pOIProtSink, IInternetBindInfo pOIBindInfo, uint grfPI, IntPtr dwReserved)
        {
            fStream = fProtocol.GetStream(szUrl);
            if (fStream == null) return INET_E_RESOURCE_NOT_FOUND;
            AddUsedFile(szUrl);
            uint length = (uint)fStream.Length;
            pOIProtSink.ReportProgress(BINDSTATUS_VERIFIEDMIMETYPEAVAILABLE, MimeMapping.GetMimeMapping(GetUrlKey(szUrl)));
            pOIProtSink.ReportData(BSCF_FIRSTDATANOTIFICATION | BSCF_LASTDATANOTIFICATION | BSCF_DATAFULLYAVAILABLE, length, length);
            pOIProtSink.ReportResult(S_OK, 0, null);
            return S_OK;
        }

        public int Continue(ref PROTOCOLDATA pProtocolData)
        {
            return S_OK;
        }

        public int Abort(int hrReason, uint dwOptions)
        {
            return S_OK;
        }

        /// <summary>
        /// A locked request keeps its data for Read until UnlockRequest.
        /// </summary>
        public int Terminate(uint dwOptions)
        {
            fTerminated = true;
            if (!fLocked) CloseStream();
            return S_OK;
        }

        public int Suspend()
        {
            return E_NOTIMPL;
        }

        public int Resume()
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// S_FALSE tells the engine that all the data has been read.
        /// </summary>
        public int Read(IntPtr pv, uint cb, out uint pcbRead)
        {
            pcbRead = 0;
            if (fStream == null) return S_FALSE;
            byte[] buffer = new byte[cb];
            int count = fStream.Read(buffer, 0, (int)cb);
            Marshal.Copy(buffer, 0, pv, count);
            pcbRead = (uint)count;
            return fStream.Position < fStream.Length ? S_OK : S_FALSE;
        }

        public int Seek(LARGE_INTEGER dlibMove, uint dwOrigin, out ULARGE_INTEGER plibNewPosition)
        {
            plibNewPosition = new ULARGE_INTEGER();
            return E_NOTIMPL;
        }

        public int LockRequest(uint dwOptions)
        {
            fLocked = true;
            return S_OK;
        }

        public int UnlockRequest()
        {
            fLocked = false;
            if (fTerminated) CloseStream();
            return S_OK;
        }

        void CloseStream()
        {
            fStream?.Dispose();
            fStream = null;
        }
    }

    /// <summary>
    /// Creates an HVInternetProtocol for each request of the engine to one protocol.
    /// </summary>
    [ComVisible(true)]
    public class HVInternetProtocolFactory : IClassFactory
    {
        readonly IProtocol fProtocol;

        public HVInternetProtocolFactory(IProtocol protocol)
        {
            fProtocol = protocol;
        }

        /// <summary>
        /// The new object is not aggregated: pUnkOuter is not used.
        /// </summary>
        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            IntPtr unknown = Marshal.GetIUnknownForObject(new HVInternetProtocol(fProtocol));
            try
            {
                return Marshal.QueryInterface(unknown, ref riid, out ppvObject);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public int LockServer(bool fLock)
        {
            return 0;
        }
    }

    static class HVProtocolUtils
    {
        /// <summary>
        /// "hvarc://a/b.htm?x=1#top" gives "hvarc://a/b.htm", or with keepQuery "hvarc://a/b.htm?x=1".
        /// </summary>
        public static string RemoveQueryAndFragment(string url, bool keepQuery)
        {
            int i = url.IndexOf('#');
            if (i >= 0) url = url.Substring(0, i);
            if (keepQuery) return url;
            i = url.IndexOf('?');
            if (i >= 0) url = url.Substring(0, i);
            return url;
        }
    }

    /// <summary>
    /// hvarc://&lt;entry&gt;: the entries of the open help file. A topic (an HTML entry) is given
    /// converted for display, any other file (images, style sheets ...) as it is.
    /// </summary>
    public class HVArchiveProtocol : IProtocol
    {
        public const string cName = "hvarc";

        public string Name => cName;

        public Stream GetStream(string url)
        {
            if (HVMainForm.HelpArchive == null) return null;
            string name = CommonUtils.RemoveHVArchiveProtocolPrefix(HVProtocolUtils.RemoveQueryAndFragment(url, false));
            name = Uri.UnescapeDataString(name);
            if (CommonUtils.IsFileTypeHtml(Path.GetExtension(name).ToLower())) return HVMainForm.GetTopicAsStream(name);
            return HVMainForm.GetArchiveEntryForImage(HVMainForm.HelpArchive, name)?.Open();
        }

        public Task<Stream> GetStreamAsync(string url)
        {
            return Task.Run(() => GetStream(url));
        }

        public static void Register()
        {
            HVInternetProtocol.Register(new HVArchiveProtocol());
        }

        public static void Unregister()
        {
            HVInternetProtocol.Unregister(cName);
        }
    }

    /// <summary>
    /// rsrc://Html/&lt;page&gt;: the program's embedded pages. "?localized=true|false" chooses
    /// whether a localized page may be used instead (true when not given), and "&amp;prm=&lt;guid&gt;"
    /// fills the page's template fields with the fields given to SetParams for that guid.
    /// </summary>
    public class HVAppResProtocol : IProtocol
    {
        public const string cName = "rsrc";

        static readonly Dictionary<string, HVExtendedProperties> fParams = new Dictionary<string, HVExtendedProperties>();

        public string Name => cName;

        /// <summary>
        /// The fields are kept, so the page is filled again when it is shown again.
        /// </summary>
        public static void SetParams(string guid, HVExtendedProperties fields)
        {
            lock (fParams)
            {
                fParams[guid] = fields;
            }
        }

        public Stream GetStream(string url)
        {
            url = HVProtocolUtils.RemoveQueryAndFragment(url, true);
            string resName = HVProtocolUtils.RemoveQueryAndFragment(url, false);
            bool canUseLocalized = true;
            HVExtendedProperties fields = null;
            if (url.Length > resName.Length)
            {
                NameValueCollection args = CommonUtils.ParseQueryString(url);
                if (args["localized"] != null) canUseLocalized = bool.Parse(args["localized"]);
                string guid = args["prm"];
                if (guid != null)
                {
                    lock (fParams)
                    {
                        fParams.TryGetValue(guid, out fields);
                    }
                }
            }
            Stream result = CommonUtils.GetMyResourceStream(resName, canUseLocalized);
            if (result == null || fields == null) return result;
            return CommonUtils.StringToStream(fields.ReplaceParams(CommonUtils.StringFromStream(result)));
        }

        public Task<Stream> GetStreamAsync(string url)
        {
            return Task.Run(() => GetStream(url));
        }

        public static void Register()
        {
            HVInternetProtocol.Register(new HVAppResProtocol());
        }

        public static void Unregister()
        {
            HVInternetProtocol.Unregister(cName);
        }
    }
}

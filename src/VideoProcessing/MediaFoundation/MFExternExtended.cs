using System.Runtime.InteropServices;

namespace Ganimede.VideoProcessing.MediaFoundation;

/// <summary>
/// Typed forms of the Media Foundation factories: each object comes back as a runtime wrapper that
/// the caller releases with Marshal.ReleaseComObject.
/// </summary>
internal static class MFExternExtended
{
    [DllImport("mfplat.dll", ExactSpelling = true)]
    internal static extern int MFCreateAttributes(out IMFAttributes ppMFAttributes, uint cInitialSize);
    [DllImport("mfplat.dll", ExactSpelling = true)]
    internal static extern int MFCreateMediaType(out IMFMediaType ppMFType);

    [DllImport("mfreadwrite.dll", ExactSpelling = true)]
    internal static extern int MFCreateSourceReaderFromURL(
        [MarshalAs(UnmanagedType.LPWStr)] string pwszURL,
        IMFAttributes pAttributes,
        out IMFSourceReader ppSourceReader);
}

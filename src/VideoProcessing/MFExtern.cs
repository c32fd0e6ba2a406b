/*
 * Binds the Media Foundation startup, shutdown and source-reader factory; MFStartup must succeed
 * before a reader is created, and each successful startup pairs with one MFShutdown.
 */
using System.Runtime.InteropServices;

namespace Ganimede.VideoProcessing;

internal static class MFExtern
{
    const uint MF_SDK_VERSION = 0x0002;
    const uint MF_API_VERSION = 0x0070;
    /// <summary>
    /// The SDK version fills the high 16 bits: 0x0002 &lt;&lt; 16 | 0x0070 gives 0x00020070.
    /// </summary>
    internal const uint MF_VERSION = (MF_SDK_VERSION << 16 | MF_API_VERSION);

    [DllImport("mfplat.dll", ExactSpelling = true)]
    internal static extern int MFStartup(uint Version, uint dwFlags = 0);
    [DllImport("mfplat.dll", ExactSpelling = true)]
    internal static extern int MFShutdown();

    [DllImport("mfreadwrite.dll", ExactSpelling = true)]
    internal static extern int MFCreateSourceReaderFromURL(
        [MarshalAs(UnmanagedType.LPWStr)] string pwszURL,
        nint pAttributes,
        out nint ppSourceReader);
}

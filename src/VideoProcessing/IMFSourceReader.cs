/*
 * Lets COM interop call the Media Foundation source reader, which delivers samples from a media
 * source stream by stream, with methods in native vtable order. Media types and samples come back
 * as raw interface pointers, each carrying a reference the caller must release.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ganimede.VideoProcessing;

[ComImport, Guid("70ae66f2-c809-4e4f-8915-bdcb406b7993"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IMFSourceReader
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetStreamSelection(int dwStreamIndex, out bool pfSelected);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetStreamSelection(int dwStreamIndex, bool fSelected);
    /// <summary>
    /// Rising dwMediaTypeIndex values enumerate the stream's native formats; past the last one the
    /// call fails with MF_E_NO_MORE_TYPES.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetNativeMediaType(int dwStreamIndex, int dwMediaTypeIndex, out nint ppMediaType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetCurrentMediaType(int dwStreamIndex, out nint ppMediaType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetCurrentMediaType(int dwStreamIndex, nint pdwReserved, nint pMediaType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetCurrentPosition(Guid guidTimeFormat, nint varPosition);
    /// <summary>
    /// The timestamp is in 100-nanosecond units, and a successful call can still leave ppSample
    /// zero, so check the stream flags before using it.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int ReadSample(int dwStreamIndex, int dwControlFlags, out int pdwActualStreamIndex, out int pdwStreamFlags, out long pllTimestamp, out nint ppSample);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Flush(int dwStreamIndex);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetServiceForStream(int dwStreamIndex, Guid guidService, Guid riid, out nint ppvObject);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetPresentationAttribute(int dwStreamIndex, Guid guidAttribute, nint pvarAttribute);
}

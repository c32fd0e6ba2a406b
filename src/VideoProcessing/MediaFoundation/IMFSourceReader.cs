using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ganimede.VideoProcessing.MediaFoundation;

/// <summary>
/// Typed form of the source reader that MFVideoReader uses: media types and samples come back as
/// runtime wrappers. Slots must keep the native order.
/// </summary>
[ComImport, Guid("70ae66f2-c809-4e4f-8915-bdcb406b7993"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IMFSourceReader
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetStreamSelection(int dwStreamIndex, out bool pfSelected);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetStreamSelection(int dwStreamIndex, bool fSelected);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetNativeMediaType(int dwStreamIndex, int dwMediaTypeIndex, out IMFMediaType ppMediaType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetCurrentMediaType(int dwStreamIndex, out IMFMediaType ppMediaType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetCurrentMediaType(int dwStreamIndex, nint pdwReserved, IMFMediaType pMediaType);
    /// <summary>
    /// With Guid.Empty the position is in 100-nanosecond units.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetCurrentPosition(Guid guidTimeFormat, nint varPosition);
    /// <summary>
    /// At the end of the stream the call succeeds with EndOfStream set and no sample.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int ReadSample(int dwStreamIndex, int dwControlFlags, out int pdwActualStreamIndex, out MF_SOURCE_READER_FLAG pdwStreamFlags, out long pllTimestamp, out IMFSample ppSample);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Flush(int dwStreamIndex);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetServiceForStream(int dwStreamIndex, Guid guidService, Guid riid, out nint ppvObject);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetPresentationAttribute(int dwStreamIndex, Guid guidAttribute, nint pvarAttribute);
};

[Flags]
internal enum MF_SOURCE_READER_FLAG
{
    EndOfStream = 0x00000002
}

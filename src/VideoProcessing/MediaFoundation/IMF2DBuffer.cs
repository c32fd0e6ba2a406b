/*
 * Lets COM interop reach Media Foundation image buffers row by row, in native vtable order. Lock2D
 * and Unlock2D bracket access, and the scanline pointer and pitch stay valid only between them.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ganimede.VideoProcessing.MediaFoundation;

[ComImport, Guid("7DC9D5F9-9ED9-44ec-9BBF-0600BB589FBB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IMF2DBuffer
{
    /// <summary>
    /// Row n starts at pbScanline0 plus n times the pitch, which can exceed the row's byte width or
    /// be negative for bottom-up images: with pitch -1920, row 2 starts 3840 bytes before scanline
    /// 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Lock2D(out nint pbScanline0, out int plPitch);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Unlock2D();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetScanline0AndPitch(out nint pbScanline0, out int plPitch);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int IsContiguousFormat(out bool pfIsContiguous);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetContiguousLength(out int pcbLength);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int ContiguousCopyTo(nint pbDestBuffer, int cbDestBuffer);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int ContiguousCopyFrom(nint pbSrcBuffer, int cbSrcBuffer);
};

/*
 * Lets COM interop use a Media Foundation linear memory buffer; Lock returns its start, capacity
 * and count of valid bytes, which stay usable only until the matching Unlock.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ganimede.VideoProcessing.MediaFoundation;

[ComImport, Guid("045FA593-8799-42b8-BC8D-8968C6453507"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IMFMediaBuffer
{
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Lock(out nint ppbBuffer, out int pcbMaxLength, out int pcbCurrentLength);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Unlock();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetCurrentLength(out int pcbCurrentLength);
    /// <summary>
    /// The new length must not exceed the value from GetMaxLength.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetCurrentLength(int cbCurrentLength);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetMaxLength(out int pcbMaxLength);
};

/*
 * Lets .NET COM interop call the Media Foundation attribute store, a set of typed values keyed by
 * GUID, through a raw IUnknown pointer. The runtime dispatches each call by its position in the
 * declaration, so the order of methods here must match the native vtable slot for slot.
 * PreserveSig makes every call return its HRESULT as an int instead of throwing, so the caller
 * must treat a negative result as failure.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ganimede.VideoProcessing;

[ComImport, Guid("2CD2D921-C447-44A7-A13C-4ADABFC247E3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IMFAttributes
{
    /// <summary>
    /// GetItem, CompareItem, SetItem and GetItemByIndex take a PROPVARIANT by raw pointer, so the
    /// caller allocates that memory and clears it after a read.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetItem(Guid guidKey, nint pValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetItemType(Guid guidKey, out ushort pType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int CompareItem(Guid guidKey, nint Value, out bool pbResult);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Compare(IMFAttributes pTheirs, int MatchType, out bool pbResult);
    /// <summary>
    /// Native unsigned 32- and 64-bit values are typed as int and long here, so a stored value
    /// above int.MaxValue reads back negative and must be reinterpreted as unsigned.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetUINT32(Guid guidKey, out int punValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetUINT64(Guid guidKey, out long punValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetDouble(Guid guidKey, out double pfValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetGUID(Guid guidKey, out Guid pguidValue);
    /// <summary>
    /// The length returned excludes the terminating null, so a GetString buffer needs one character
    /// more: a 5-character value needs a cchBufSize of 6.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetStringLength(Guid guidKey, out int pcchLength);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetString(Guid guidKey, nint pwszValue, int cchBufSize, nint pcchLength);
    /// <summary>
    /// The string returned here, like the blob from GetAllocatedBlob, is allocated with
    /// CoTaskMemAlloc and belongs to the caller, who frees it with Marshal.FreeCoTaskMem.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetAllocatedString(Guid guidKey, out nint ppwszValue, out int pcchLength);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetBlobSize(Guid guidKey, out int pcbBlobSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetBlob(Guid guidKey, nint pBuf, int cbBufSize, nint pcbBlobSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetAllocatedBlob(Guid guidKey, out nint ppBuf, out int pcbSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetUnknown(Guid guidKey, Guid riid, out nint ppv);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetItem(Guid guidKey, nint Value);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int DeleteItem(Guid guidKey);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int DeleteAllItems();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetUINT32(Guid guidKey, int unValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetUINT64(Guid guidKey, long unValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetDouble(Guid guidKey, double fValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetGUID(Guid guidKey, Guid guidValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetString(Guid guidKey, [MarshalAs(UnmanagedType.LPWStr)] string wszValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetBlob(Guid guidKey, nint pBuf, int cbBufSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetUnknown(Guid guidKey, [MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
    /// <summary>
    /// LockStore keeps other threads out of the store until the matching UnlockStore, so each lock
    /// needs an unlock even when the work between them fails.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int LockStore();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int UnlockStore();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetCount(out int pcItems);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetItemByIndex(int unIndex, out Guid pguidKey, nint pValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int CopyAllItems(IMFAttributes pDest);
}

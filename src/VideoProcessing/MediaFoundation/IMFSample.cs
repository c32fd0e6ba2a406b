/*
 * Declares the Media Foundation sample interface so that managed code can call a native sample
 * through a runtime wrapper. The inherited attribute methods come first, then the sample's own
 * flag, time, duration and buffer methods. Calls go to slots by declaration position, so
 * reordering, adding or removing any member shifts every later slot and makes calls land on the
 * wrong native method. Every member carries PreserveSig, so each failure comes back as an HRESULT
 * int for the caller to check rather than as a thrown exception.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ganimede.VideoProcessing.MediaFoundation;

/// <summary>
/// The attribute methods are declared again with new so that they take the first slots, as in
/// IMFMediaType. Slots after ConvertToContiguousBuffer are not declared because nothing calls them.
/// </summary>
[ComImport, Guid("c40a00f2-b93a-4d80-ae8c-5a1c634f58e4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IMFSample : IMFAttributes
{
    /// <summary>
    /// pValue is a raw pointer to a PROPVARIANT that the caller allocates and later clears; passing
    /// zero only tests whether the key exists.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetItem(Guid guidKey, nint pValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetItemType(Guid guidKey, out ushort pType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int CompareItem(Guid guidKey, nint Value, out bool pbResult);
    /// <summary>
    /// MatchType takes the numeric value of the native match-type enumeration, passed as a plain
    /// int.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int Compare(IMFAttributes pTheirs, int MatchType, out bool pbResult);
    /// <summary>
    /// UINT32 values are marshalled as int, so values above int.MaxValue read back as negative
    /// numbers; GetUINT64 works the same way with long.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetUINT32(Guid guidKey, out int punValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetUINT64(Guid guidKey, out long punValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetDouble(Guid guidKey, out double pfValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetGUID(Guid guidKey, out Guid pguidValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetStringLength(Guid guidKey, out int pcchLength);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetString(Guid guidKey, nint pwszValue, int cchBufSize, nint pcchLength);
    /// <summary>
    /// The string is allocated by the native side, and the caller frees ppwszValue with
    /// CoTaskMemFree.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetAllocatedString(Guid guidKey, out nint ppwszValue, out int pcchLength);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetBlobSize(Guid guidKey, out int pcbBlobSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetBlob(Guid guidKey, nint pBuf, int cbBufSize, nint pcbBlobSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetAllocatedBlob(Guid guidKey, out nint ppBuf, out int pcbSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetUnknown(Guid guidKey, Guid riid, out nint ppv);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetItem(Guid guidKey, nint Value);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int DeleteItem(Guid guidKey);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int DeleteAllItems();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetUINT32(Guid guidKey, int unValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetUINT64(Guid guidKey, long unValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetDouble(Guid guidKey, double fValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetGUID(Guid guidKey, Guid guidValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetString(Guid guidKey, [MarshalAs(UnmanagedType.LPWStr)] string wszValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetBlob(Guid guidKey, nint pBuf, int cbBufSize);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int SetUnknown(Guid guidKey, [MarshalAs(UnmanagedType.IUnknown)] object pUnknown);
    /// <summary>
    /// LockStore and UnlockStore must be called in pairs, or the store stays locked for other
    /// threads.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int LockStore();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int UnlockStore();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetCount(out int pcItems);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetItemByIndex(int unIndex, out Guid pguidKey, nint pValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int CopyAllItems(IMFAttributes pDest);
    // IMFSample
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetSampleFlags(out int pdwSampleFlags);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetSampleFlags(int dwSampleFlags);
    /// <summary>
    /// Sample time and duration are in 100-nanosecond units, so 10,000,000 is one second.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetSampleTime(out long phnsSampleTime);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetSampleTime(long hnsSampleTime);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetSampleDuration(out long phnsSampleDuration);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int SetSampleDuration(long hnsSampleDuration);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetBufferCount(out int pdwBufferCount);
    /// <summary>
    /// Each buffer returned here or by ConvertToContiguousBuffer is a separate runtime wrapper that
    /// the caller must release.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetBufferByIndex(int dwIndex, out IMFMediaBuffer ppBuffer);
    /// <summary>
    /// Returns a single buffer holding the whole sample, copying when the sample has several.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int ConvertToContiguousBuffer(out IMFMediaBuffer ppBuffer);
};

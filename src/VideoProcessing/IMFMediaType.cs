/*
 * Lets COM interop call the Media Foundation media type, an attribute store that describes a
 * stream format. .NET interop does not carry base-interface methods into a derived ComImport
 * interface's vtable, so each IMFAttributes method is declared again with new, in the same order,
 * ahead of the media-type methods. Because calls go by slot position, adding, dropping or
 * reordering any declaration here sends calls to the wrong native method.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Ganimede.VideoProcessing;

[ComImport, Guid("44AE0FA8-EA31-4109-8D2E-4CAE4997C555"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IMFMediaType : IMFAttributes
{
    /// <summary>
    /// Each redeclared member must keep exactly the signature of its IMFAttributes counterpart so
    /// that its slot marshals arguments the same way.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetItem(Guid guidKey, nint pValue);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetItemType(Guid guidKey, out ushort pType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int CompareItem(Guid guidKey, nint Value, out bool pbResult);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int Compare(IMFAttributes pTheirs, int MatchType, out bool pbResult);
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
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int LockStore();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int UnlockStore();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetCount(out int pcItems);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int GetItemByIndex(int unIndex, out Guid pguidKey, nint pValue);
    /// <summary>
    /// CopyAllItems fills the last attribute slot; the media-type methods must follow it directly.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    new int CopyAllItems(IMFAttributes pDest);
    // IMFMediaType
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetMajorType(out Guid pguidMajorType);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int IsCompressedFormat(out bool pfCompressed);
    /// <summary>
    /// pdwFlags gets bits saying which parts of the two types match, and an unequal result comes
    /// back as S_FALSE, which is not negative, so a failure check alone cannot tell equal from
    /// unequal.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int IsEqual(IMFMediaType pIMediaType, out uint pdwFlags);
    /// <summary>
    /// A representation obtained here is owned by the media type and must be handed back through
    /// FreeRepresentation with the same GUID and pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int GetRepresentation(Guid guidRepresentation, out nint ppvRepresentation);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int FreeRepresentation(Guid guidRepresentation, nint pvRepresentation);
}

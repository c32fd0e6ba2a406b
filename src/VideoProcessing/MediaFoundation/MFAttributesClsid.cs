/*
 * Holds fixed Guid values for Media Foundation attribute keys and major media types as static
 * readonly fields, grouped into two internal classes so other code in the assembly can refer to
 * each value by name. Each value is built once, when its class is initialised, and never changes.
 */
namespace Ganimede.VideoProcessing.MediaFoundation;

/// <summary>
/// Media Foundation attribute GUIDs
/// </summary>
internal static class MFAttributesClsid
{
    public static readonly Guid MF_PD_DURATION = new Guid("6c990d33-bb8e-477a-8598-0d5d96fcd88a");
    public static readonly Guid MF_MT_MAJOR_TYPE = new Guid("48eba18e-f8c9-4687-bf11-0a74c9f96a8f");
    public static readonly Guid MF_MT_SUBTYPE = new Guid("f7e34c9a-42e8-4714-b74b-cb29d72c35e5");
    public static readonly Guid MF_MT_FRAME_SIZE = new Guid("1652c33d-d6b2-4012-b834-72030849a37d");
    public static readonly Guid MF_MT_FRAME_RATE = new Guid("c459a2e8-3d2c-4e44-b132-fee5156c7bb0");
}

/// <summary>
/// Media Foundation major type GUIDs
/// </summary>
internal static class MFMediaType
{
    public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71"); // MFMediaType_Video
    public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00AA00389B71"); // MFMediaType_Audio
}

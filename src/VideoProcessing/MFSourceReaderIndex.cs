/*
 * Source reader sentinel stream indexes held as int; -4 has the native unsigned bit pattern
 * 0xFFFFFFFC.
 */
namespace Ganimede.VideoProcessing;

internal static class MFSourceReaderIndex
{
    public const int FirstVideoStream = -0x00000004;
    public const int FirstAudioStream = -0x00000003;
    public const int MediaSource = -0x00000001;
}

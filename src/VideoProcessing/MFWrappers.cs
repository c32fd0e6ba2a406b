/*
 * Holds the GUID constants passed to Media Foundation: attribute keys for media types, source
 * readers and presentation descriptors, and major types. It also holds compressed video subtypes
 * that VideoAnalyzer turns into codec names, and uncompressed pixel formats that MFVideoReader
 * requests for output. The values are fixed identifiers handed straight to native calls, so
 * changing any digit makes lookups fail or match nothing. The classes hold only static readonly
 * fields and have no behaviour.
 */
using System;
using System.Runtime.InteropServices;

namespace Ganimede.VideoProcessing
{
    internal static class MFAttributesClsid
    {
        /// <summary>
        /// Key for the presentation duration, which both readers query through
        /// GetPresentationAttribute and read as a 64-bit value in 100-nanosecond units.
        /// </summary>
        public static readonly Guid MF_PD_DURATION = new Guid("6c990d33-bb8e-477a-8598-0d5d96fcd88a");
        public static readonly Guid MF_MT_MAJOR_TYPE = new Guid("48eba18e-f8c9-4687-bf11-0a74c9f96a8f");
        public static readonly Guid MF_MT_SUBTYPE = new Guid("f7e34c9a-42e8-4714-b74b-cb29d72c35e5");
        /// <summary>
        /// Frame size and frame rate are each stored under these keys as one 64-bit value with two
        /// 32-bit halves (width and height, numerator and denominator), which the readers unpack by
        /// shifting and masking.
        /// </summary>
        public static readonly Guid MF_MT_FRAME_SIZE = new Guid("1652c33d-d6b2-4012-b834-72030849a37d");
        public static readonly Guid MF_MT_FRAME_RATE = new Guid("c459a2e8-3d2c-4e44-b132-fee5156c7bb0");
    }

    internal static class MFMediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// Compared by equality in VideoAnalyzer.GetCodecName against the native subtype of the
        /// first video stream; a subtype not listed here is reported as Unknown.
        /// </summary>
        public static readonly Guid H264 = new Guid("34363248-0000-0010-8000-00aa00389b71");
        public static readonly Guid HEVC = new Guid("43564548-0000-0010-8000-00aa00389b71");
        public static readonly Guid MP4V = new Guid("5634504D-0000-0010-8000-00AA00389B71");
        public static readonly Guid WMV3 = new Guid("33564D57-0000-0010-8000-00AA00389B71");

        public static readonly Guid VP80 = new Guid("30385056-0000-0010-8000-00AA00389B71");
        public static readonly Guid VP90 = new Guid("30395056-0000-0010-8000-00AA00389B71");
        public static readonly Guid AV1 = new Guid("31305641-0000-0010-8000-00AA00389B71");
        public static readonly Guid MJPG = new Guid("47504A4D-0000-0010-8000-00AA00389B71");
    }
}

namespace Ganimede.VideoProcessing.MediaFoundation
{
    internal static class MFVideoFormat
    {
        /// <summary>
        /// MFVideoReader requests RGB32 output, and its bitmap conversion assumes 4 bytes per
        /// pixel, so switching to another format also requires changing ConvertSampleToBitmap.
        /// </summary>
        public static readonly Guid RGB32 = new Guid("00000016-0000-0010-8000-00aa00389b71");
        public static readonly Guid RGB24 = new Guid("00000014-0000-0010-8000-00aa00389b71");
        public static readonly Guid RGB555 = new Guid("00000018-0000-0010-8000-00aa00389b71");
        public static readonly Guid RGB565 = new Guid("00000017-0000-0010-8000-00aa00389b71");

        public static readonly Guid NV12 = new Guid("3231564E-0000-0010-8000-00AA00389B71");
        public static readonly Guid YUY2 = new Guid("32595559-0000-0010-8000-00AA00389B71");
        public static readonly Guid UYVY = new Guid("59565955-0000-0010-8000-00AA00389B71");
        public static readonly Guid YV12 = new Guid("32315659-0000-0010-8000-00AA00389B71");
        public static readonly Guid I420 = new Guid("30323449-0000-0010-8000-00AA00389B71");
    }

    internal static class MFAttributesClsidExtended
    {
        /// <summary>
        /// MFVideoReader sets ENABLE_VIDEO_PROCESSING and LOW_LATENCY on the attributes given to
        /// MFCreateSourceReaderFromURL; the processing flag is what lets the reader deliver RGB32
        /// from a compressed stream.
        /// </summary>
        public static readonly Guid MF_SOURCE_READER_ENABLE_VIDEO_PROCESSING = new Guid("fb394f3d-ccf1-42ee-bbb3-f9b845d5681d");
        public static readonly Guid MF_SOURCE_READER_DISABLE_DXVA = new Guid("aa456cfd-3943-4a1e-a77d-1838c0ea2e35");
        public static readonly Guid MF_SOURCE_READER_ENABLE_ADVANCED_VIDEO_PROCESSING = new Guid("0f81da2c-b537-4672-a8b2-a681b17307a3");
        public static readonly Guid MF_LOW_LATENCY = new Guid("9c27891a-ed7a-40e1-88e8-b22727a024ee");
    }
}

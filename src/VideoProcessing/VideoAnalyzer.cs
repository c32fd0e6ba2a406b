/*
 * Gathers basic facts about a video file in one call: frame size, frame rate, duration, estimated
 * frame count, average bit rate and codec name. Analyze starts Media Foundation, opens a source
 * reader on the file and reads the native media type of the first video stream and the
 * presentation duration. It derives frame count and bit rate from these, then shuts Media
 * Foundation down in the outermost finally. Unlike MFVideoReader it requests no output conversion,
 * so the subtype it reads is the stream's compressed format.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Ganimede.VideoProcessing.MediaFoundation;

namespace Ganimede.VideoProcessing
{
    /// <summary>
    /// Plain data holder filled once by VideoAnalyzer.Analyze; TotalFrames and BitRate are
    /// estimates derived from other values, not counted or read.
    /// </summary>
    public class VideoMetadata
    {
        public TimeSpan Duration { get; set; }
        public double FrameRate { get; set; }
        public int TotalFrames { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public long BitRate { get; set; }
        public string CodecName { get; set; } = string.Empty;
    }

    public class VideoAnalyzer
    {
        public static VideoMetadata Analyze(string videoPath)
        {
            if (!File.Exists(videoPath))
                throw new FileNotFoundException($"Video file not found: {videoPath}");

            Marshal.ThrowExceptionForHR(MFExtern.MFStartup(MFExtern.MF_VERSION, 0));
            try
            {
                IntPtr pSourceReader = IntPtr.Zero;
                IMFSourceReader? sourceReader = null;

                try
                {
                    // Uses the overload with no attributes and a raw pointer, then wraps the
                    // pointer in a runtime callable wrapper. Wrapping takes its own reference, so
                    // both the wrapper and the raw pointer are released in the finally below.
                    Marshal.ThrowExceptionForHR(MFExtern.MFCreateSourceReaderFromURL(videoPath, IntPtr.Zero, out pSourceReader));
                    sourceReader = (IMFSourceReader)Marshal.GetObjectForIUnknown(pSourceReader);

                    IntPtr pMediaType = IntPtr.Zero;
                    // Index 0 picks the first native type of the stream, meaning the format stored
                    // in the file, not a decoded one.
                    Marshal.ThrowExceptionForHR(sourceReader.GetNativeMediaType(MFSourceReaderIndex.FirstVideoStream, 0, out pMediaType));
                    IMFMediaType? mediaType = null;

                    try
                    {
                        mediaType = (IMFMediaType)Marshal.GetObjectForIUnknown(pMediaType);

                        long frameSize;
                        Marshal.ThrowExceptionForHR(mediaType.GetUINT64(MFAttributesClsid.MF_MT_FRAME_SIZE, out frameSize));
                        int width = (int)(frameSize >> 32);
                        int height = (int)(frameSize & 0xFFFFFFFF);

                        long frameRateValue;
                        // Unlike in MFVideoReader, a missing frame rate attribute throws here;
                        // only a zero denominator falls back to 30.0.
                        Marshal.ThrowExceptionForHR(mediaType.GetUINT64(MFAttributesClsid.MF_MT_FRAME_RATE, out frameRateValue));
                        int frameRateNum = (int)(frameRateValue >> 32);
                        int frameRateDenom = (int)(frameRateValue & 0xFFFFFFFF);
                        double frameRate = frameRateDenom > 0 ? (double)frameRateNum / frameRateDenom : 30.0;

                        Guid subType;
                        mediaType.GetGUID(MFAttributesClsid.MF_MT_SUBTYPE, out subType);
                        string codecName = GetCodecName(subType);

                        IntPtr presentationAttribute = Marshal.AllocHGlobal(16);
                        try
                        {
                            // MediaSource addresses the source as a whole. If the call fails,
                            // duration stays zero instead of throwing.
                            int hr = sourceReader.GetPresentationAttribute(MFSourceReaderIndex.MediaSource, MFAttributesClsid.MF_PD_DURATION, presentationAttribute);
                            TimeSpan duration = TimeSpan.Zero;
                            if (hr >= 0)
                            {
                                long durationTicks = Marshal.ReadInt64(presentationAttribute, 8);
                                duration = TimeSpan.FromTicks(durationTicks);
                            }

                            // Truncated product, so 10 s at 25 fps gives 250, and a zero duration
                            // gives 0 frames.
                            int totalFrames = (int)(duration.TotalSeconds * frameRate);

                            var fileInfo = new FileInfo(videoPath);
                            // Whole-file size in bits divided by duration, so audio and container
                            // overhead are included: 5,000,000 bytes over 10 s gives 4,000,000
                            // bits per second. A zero duration yields 0 instead of dividing by
                            // zero.
                            long bitRate = duration.TotalSeconds > 0 ? (long)((fileInfo.Length * 8) / duration.TotalSeconds) : 0;

                            return new VideoMetadata
                            {
                                Duration = duration,
                                FrameRate = frameRate,
                                TotalFrames = totalFrames,
                                Width = width,
                                Height = height,
                                BitRate = bitRate,
                                CodecName = codecName
                            };
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(presentationAttribute);
                        }
                    }
                    finally
                    {
                        // Release mirrors acquisition: first the wrapper, then the reference held
                        // by the raw pointer from GetNativeMediaType.
                        if (mediaType != null)
                            Marshal.ReleaseComObject(mediaType);
                        if (pMediaType != IntPtr.Zero)
                            Marshal.Release(pMediaType);
                    }
                }
                finally
                {
                    if (sourceReader != null)
                        Marshal.ReleaseComObject(sourceReader);
                    if (pSourceReader != IntPtr.Zero)
                        Marshal.Release(pSourceReader);
                }
            }
            finally
            {
                // Balances the MFStartup above; this runs for every outcome once startup has
                // succeeded.
                MFExtern.MFShutdown();
            }
        }

        /// <summary>
        /// Maps a native subtype to a display name by direct comparison; anything else becomes
        /// "Unknown" followed by the GUID text.
        /// </summary>
        private static string GetCodecName(Guid subType)
        {
            if (subType == MFMediaType.H264) return "H.264";
            if (subType == MFMediaType.HEVC) return "H.265/HEVC";
            if (subType == MFMediaType.MP4V) return "MPEG-4";
            if (subType == MFMediaType.WMV3) return "WMV3";
            if (subType == MFMediaType.VP80) return "VP8";
            if (subType == MFMediaType.VP90) return "VP9";
            if (subType == MFMediaType.AV1) return "AV1";
            if (subType == MFMediaType.MJPG) return "Motion JPEG";
            return $"Unknown ({subType})";
        }
    }
}

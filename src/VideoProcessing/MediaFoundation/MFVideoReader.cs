/*
 * Decodes the first video stream of a file through a Media Foundation source reader into 32-bit
 * RGB System.Drawing bitmaps, one per sample. The constructor starts Media Foundation, opens the
 * reader, requests RGB32 output and caches width, height, frame rate and duration. ReadFrame then
 * pulls samples in order, SeekTo moves the read position, and ConvertSampleToBitmap copies each
 * sample's pixels into a new bitmap owned by the caller. Each instance calls MFStartup once and
 * Dispose calls MFShutdown once, with the finalizer as a fallback when Dispose is never called.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Ganimede.VideoProcessing.MediaFoundation
{
    public class MFVideoReader : IDisposable
    {
        /// <summary>
        /// Null after Dispose; every public reading method checks it together with _disposed and
        /// throws ObjectDisposedException.
        /// </summary>
        private IMFSourceReader? _sourceReader;
        private bool _disposed;
        private int _videoStreamIndex;
        private int _width;
        private int _height;
        /// <summary>
        /// Falls back to 30.0 when the stream reports no usable rate.
        /// </summary>
        private double _frameRate;
        private TimeSpan _duration;

        public int Width => _width;
        public int Height => _height;
        public double FrameRate => _frameRate;
        public TimeSpan Duration => _duration;

        public MFVideoReader(string videoPath)
        {
            if (!File.Exists(videoPath))
                throw new FileNotFoundException($"Video file not found: {videoPath}");

            Marshal.ThrowExceptionForHR(MFExtern.MFStartup(MFExtern.MF_VERSION, 0));

            IMFAttributes? attributes = null;
            try
            {
                // The second argument is only an initial size hint for the attribute store.
                Marshal.ThrowExceptionForHR(MFExternExtended.MFCreateAttributes(out attributes, 2));
                Marshal.ThrowExceptionForHR(attributes.SetUINT32(MFAttributesClsidExtended.MF_SOURCE_READER_ENABLE_VIDEO_PROCESSING, 1));
                Marshal.ThrowExceptionForHR(attributes.SetUINT32(MFAttributesClsidExtended.MF_LOW_LATENCY, 1));

                Marshal.ThrowExceptionForHR(MFExternExtended.MFCreateSourceReaderFromURL(videoPath, attributes, out _sourceReader));

                _videoStreamIndex = MFSourceReaderIndex.FirstVideoStream;

                IMFMediaType? mediaType = null;
                Marshal.ThrowExceptionForHR(MFExternExtended.MFCreateMediaType(out mediaType));
                try
                {
                    Marshal.ThrowExceptionForHR(mediaType.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video));
                    Marshal.ThrowExceptionForHR(mediaType.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFVideoFormat.RGB32));
                    // This must happen before the frame size is read, because the type read back
                    // below is the negotiated RGB32 output whose size ConvertSampleToBitmap relies
                    // on.
                    Marshal.ThrowExceptionForHR(_sourceReader.SetCurrentMediaType(_videoStreamIndex, IntPtr.Zero, mediaType));
                }
                finally
                {
                    if (mediaType != null)
                        Marshal.ReleaseComObject(mediaType);
                }

                IMFMediaType? currentMediaType = null;
                Marshal.ThrowExceptionForHR(_sourceReader.GetCurrentMediaType(_videoStreamIndex, out currentMediaType));
                try
                {
                    long frameSize;
                    Marshal.ThrowExceptionForHR(currentMediaType.GetUINT64(MFAttributesClsid.MF_MT_FRAME_SIZE, out frameSize));
                    // Width sits in the upper 32 bits and height in the lower, so 1920x1080 is
                    // packed as (1920 << 32) | 1080.
                    _width = (int)(frameSize >> 32);
                    _height = (int)(frameSize & 0xFFFFFFFF);

                    long frameRateValue;
                    if (currentMediaType.GetUINT64(MFAttributesClsid.MF_MT_FRAME_RATE, out frameRateValue) >= 0)
                    {
                        int frameRateNum = (int)(frameRateValue >> 32);
                        int frameRateDenom = (int)(frameRateValue & 0xFFFFFFFF);
                        // Numerator over denominator, so 30000/1001 gives about 29.97; a zero
                        // denominator falls back to 30.0 instead of dividing by zero.
                        _frameRate = frameRateDenom > 0 ? (double)frameRateNum / frameRateDenom : 30.0;
                    }
                    else
                    {
                        _frameRate = 30.0;
                    }
                }
                finally
                {
                    if (currentMediaType != null)
                        Marshal.ReleaseComObject(currentMediaType);
                }

                IntPtr presentationAttribute = Marshal.AllocHGlobal(16);
                try
                {
                    // MediaSource addresses the source as a whole. The value is read at offset 8 of
                    // the 16-byte PROPVARIANT, and a failed call leaves Duration at zero.
                    if (_sourceReader.GetPresentationAttribute(MFSourceReaderIndex.MediaSource, MFAttributesClsid.MF_PD_DURATION, presentationAttribute) >= 0)
                    {
                        long durationTicks = Marshal.ReadInt64(presentationAttribute, 8);
                        // Media Foundation durations are in 100-nanosecond units, the same unit as
                        // TimeSpan ticks, so the value converts without scaling.
                        _duration = TimeSpan.FromTicks(durationTicks);
                    }
                    else
                    {
                        _duration = TimeSpan.Zero;
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(presentationAttribute);
                }

                // On success the attribute store is released here; the catch below releases it on
                // failure instead.
                if (attributes != null)
                    Marshal.ReleaseComObject(attributes);
            }
            catch
            {
                if (attributes != null)
                    Marshal.ReleaseComObject(attributes);
                // Dispose releases the reader if it was created and calls MFShutdown to balance
                // the MFStartup above; the original exception is then rethrown.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// The position is passed as a PROPVARIANT with type code 20 (VT_I8, a 64-bit integer) at
        /// offset 0 and the tick value at offset 8. Guid.Empty selects the default time format,
        /// which is in 100-nanosecond units like TimeSpan ticks.
        /// </summary>
        public void SeekTo(TimeSpan position)
        {
            if (_disposed || _sourceReader == null)
                throw new ObjectDisposedException(nameof(MFVideoReader));

            IntPtr pPropVariant = Marshal.AllocHGlobal(16);
            try
            {
                Marshal.WriteInt16(pPropVariant, 0, 20);
                Marshal.WriteInt64(pPropVariant, 8, position.Ticks);

                Marshal.ThrowExceptionForHR(_sourceReader.SetCurrentPosition(Guid.Empty, pPropVariant));
            }
            finally
            {
                Marshal.FreeHGlobal(pPropVariant);
            }
        }

        /// <summary>
        /// Passes no control flags and ignores the returned timestamp. It returns null both at end
        /// of stream and when no sample arrives, so loops such as ExtractAllFrames stop at either.
        /// </summary>
        public Bitmap? ReadFrame()
        {
            if (_disposed || _sourceReader == null)
                throw new ObjectDisposedException(nameof(MFVideoReader));

            IMFSample? sample = null;

            int actualStreamIndex;
            MF_SOURCE_READER_FLAG flags;
            long timestamp;

            Marshal.ThrowExceptionForHR(_sourceReader.ReadSample(
                _videoStreamIndex,
                0,
                out actualStreamIndex,
                out flags,
                out timestamp,
                out sample));

            if ((flags & MF_SOURCE_READER_FLAG.EndOfStream) != 0)
                return null;

            if (sample == null)
                return null;

            try
            {
                return ConvertSampleToBitmap(sample);
            }
            finally
            {
                // The sample is released whether or not conversion succeeds; the returned bitmap
                // holds its own copy of the pixels and must be disposed by the caller.
                Marshal.ReleaseComObject(sample);
            }
        }

        /// <summary>
        /// Returns the first sample the reader delivers after the seek; its timestamp is not
        /// compared with position.
        /// </summary>
        public Bitmap? ReadFrameAtTime(TimeSpan position)
        {
            SeekTo(position);
            return ReadFrame();
        }

        private Bitmap? ConvertSampleToBitmap(IMFSample sample)
        {
            IMFMediaBuffer? buffer = null;
            // Merges a sample that may span several buffers into one buffer, so rows can be copied
            // from a single pointer.
            Marshal.ThrowExceptionForHR(sample.ConvertToContiguousBuffer(out buffer));

            try
            {
                IntPtr data;
                int maxLength;
                int currentLength;
                Marshal.ThrowExceptionForHR(buffer.Lock(out data, out maxLength, out currentLength));

                try
                {
                    // Both sides use 4 bytes per pixel (the reader was set to RGB32 and the bitmap
                    // is 32bpp RGB), so rows are copied without conversion.
                    var bitmap = new Bitmap(_width, _height, PixelFormat.Format32bppRgb);
                    var rect = new Rectangle(0, 0, _width, _height);
                    var bmpData = bitmap.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);

                    try
                    {
                        // The source is read as tightly packed rows of width * 4 bytes, with no
                        // separate source stride.
                        int bytesPerRow = _width * 4;
                        for (int y = 0; y < _height; y++)
                        {
                            IntPtr srcRow = IntPtr.Add(data, y * bytesPerRow);
                            // Rows are written bottom-up: source row 0 goes to bitmap row _height
                            // - 1, so with 1080 lines row 0 lands on row 1079 and the image is
                            // mirrored vertically.
                            IntPtr dstRow = IntPtr.Add(bmpData.Scan0, (_height - 1 - y) * bmpData.Stride);

                            unsafe
                            {
                                // The destination size argument is the bitmap stride and
                                // bytesPerRow bytes are copied, so no copy runs past a destination
                                // row.
                                Buffer.MemoryCopy(
                                    srcRow.ToPointer(),
                                    dstRow.ToPointer(),
                                    bmpData.Stride,
                                    bytesPerRow);
                            }
                        }
                    }
                    finally
                    {
                        // The bitmap is unlocked before it is returned; the media buffer is
                        // unlocked and released afterwards by the outer finally blocks.
                        bitmap.UnlockBits(bmpData);
                    }

                    return bitmap;
                }
                finally
                {
                    buffer.Unlock();
                }
            }
            finally
            {
                if (buffer != null)
                    Marshal.ReleaseComObject(buffer);
            }
        }

        public void Dispose()
        {
            // The _disposed guard turns repeat calls, including the finalizer after an explicit
            // Dispose, into no-ops, so MFShutdown runs at most once per instance.
            if (!_disposed)
            {
                if (_sourceReader != null)
                {
                    Marshal.ReleaseComObject(_sourceReader);
                    _sourceReader = null;
                }

                MFExtern.MFShutdown();

                _disposed = true;
            }

            GC.SuppressFinalize(this);
        }

        ~MFVideoReader()
        {
            Dispose();
        }
    }
}

/*
 * Saves video frames as PNG files, either one frame at a given time or every frame in order,
 * reading them through MFVideoReader. Both entry points open their own reader and can stretch each
 * frame to an exact width and height. They then pass the result to SaveBitmapAsPng, which creates
 * missing folders before writing. Errors raised while reading are rewrapped as
 * InvalidOperationException with the original as inner exception, while a missing video file
 * surfaces directly as FileNotFoundException.
 */
using System;
using System.Drawing;
using System.IO;

namespace Ganimede.VideoProcessing
{
    public class FrameExtractor
    {
        /// <summary>
        /// Resizing happens only when both targetWidth and targetHeight are positive and at least
        /// one differs from the decoded size; the defaults of -1 keep the native size. The frame is
        /// stretched to exactly that size, without keeping its aspect ratio.
        /// </summary>
        public static void ExtractFrame(string videoPath, TimeSpan timePosition, string outputPath, int targetWidth = -1, int targetHeight = -1)
        {
            if (!File.Exists(videoPath))
                throw new FileNotFoundException($"Video file not found: {videoPath}");

            try
            {
                // Disposing the reader at the end of the try also calls MFShutdown for the
                // MFStartup done in its constructor.
                using var reader = new MediaFoundation.MFVideoReader(videoPath);
                using var bitmap = reader.ReadFrameAtTime(timePosition);

                // ReadFrameAtTime returns null at end of stream, for example when the position is
                // past the end. The exception thrown here is caught below and ends up as the inner
                // exception of the rethrown one.
                if (bitmap == null)
                    throw new InvalidOperationException($"Could not extract frame at position {timePosition}");

                if (targetWidth > 0 && targetHeight > 0)
                {
                    if (targetWidth != bitmap.Width || targetHeight != bitmap.Height)
                    {
                        using var resizedBitmap = new Bitmap(bitmap, targetWidth, targetHeight);
                        SaveBitmapAsPng(resizedBitmap, outputPath);
                        return;
                    }
                }

                SaveBitmapAsPng(bitmap, outputPath);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to extract frame: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Frames are read sequentially from the start, not by seeking. fileNameGenerator gets the
        /// zero-based frame index and a time computed from it, and shouldSkipFrame gets the full
        /// output path. onProgress receives the count done so far and an estimated total.
        /// </summary>
        public static void ExtractAllFrames(string videoPath, string outputFolder, Func<int, TimeSpan, string> fileNameGenerator, int targetWidth = -1, int targetHeight = -1, Action<int, int>? onProgress = null, Func<string, bool>? shouldSkipFrame = null)
        {
            if (!File.Exists(videoPath))
                throw new FileNotFoundException($"Video file not found: {videoPath}");

            if (!Directory.Exists(outputFolder))
                Directory.CreateDirectory(outputFolder);

            try
            {
                using var reader = new MediaFoundation.MFVideoReader(videoPath);

                // Estimate only, truncated: a 10.5 s clip at 29.97 fps gives 314.685, stored as
                // 314, so the reported count can pass it.
                int estimatedFrameCount = (int)(reader.Duration.TotalSeconds * reader.FrameRate);
                int frameCount = 0;

                TimeSpan currentTime = TimeSpan.Zero;

                while (true)
                {
                    // Each bitmap is disposed at the end of its iteration, skipped ones included.
                    using var bitmap = reader.ReadFrame();
                    if (bitmap == null)
                        break;

                    string fileName = fileNameGenerator(frameCount, currentTime);
                    string outputPath = Path.Combine(outputFolder, fileName);

                    if (shouldSkipFrame != null && shouldSkipFrame(outputPath))
                    {
                        frameCount++;
                        // Skipped frames still advance the index and time and report progress, so
                        // later frames get the same names and times as when nothing is skipped.
                        // For example, after index 2 at 30 fps, frameCount is 3 and currentTime
                        // 0.1 s.
                        currentTime = TimeSpan.FromSeconds(frameCount / reader.FrameRate);
                        if (onProgress != null)
                        {
                            onProgress(frameCount, estimatedFrameCount);
                        }
                        continue;
                    }

                    if (targetWidth > 0 && targetHeight > 0 && (targetWidth != bitmap.Width || targetHeight != bitmap.Height))
                    {
                        using var resizedBitmap = new Bitmap(bitmap, targetWidth, targetHeight);
                        SaveBitmapAsPng(resizedBitmap, outputPath);
                    }
                    else
                    {
                        SaveBitmapAsPng(bitmap, outputPath);
                    }

                    frameCount++;
                    currentTime = TimeSpan.FromSeconds(frameCount / reader.FrameRate);
                    if (onProgress != null)
                    {
                        onProgress(frameCount, estimatedFrameCount);
                    }
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // The filter lets OperationCanceledException, such as one thrown from a callback,
                // propagate unwrapped; every other error is wrapped here.
                throw new InvalidOperationException($"Failed to extract frames: {ex.Message}", ex);
            }
        }

        private static void SaveBitmapAsPng(Bitmap bitmap, string outputPath)
        {
            // For a bare file name the directory is empty, so nothing is created and the file is
            // written relative to the current directory.
            string? directory = Path.GetDirectoryName(outputPath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);

            bitmap.Save(outputPath, System.Drawing.Imaging.ImageFormat.Png);
        }
    }
}

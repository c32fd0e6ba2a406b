/*
 * Turns a frame's zero-based index and time position into a PNG file name using one of the
 * NamingPattern layouts. It also offers two helpers for showing patterns to a user: one reads an
 * enum member's Description attribute, and the other builds a sample name through the same
 * GenerateFileName path using a throwaway VideoJob. Naming reads only the job's VideoPath, and the
 * prefix comes from the argument rather than from the job.
 */
using Ganimede.Models;
using System.IO;

namespace Ganimede.Helpers;

public static class NamingHelper
{
    /// <summary>
    /// Generate filename based on naming pattern and video job settings
    /// </summary>
    public static string GenerateFileName(NamingPattern pattern, VideoJob job, int frameIndex, TimeSpan frameTime, string customPrefix = "")
    {
        var videoName = Path.GetFileNameWithoutExtension(job.VideoPath);
        int frameNumber = frameIndex + 1; // Frame numbering starts from 1
        
        // Counters are zero-padded to at least six digits, and longer values keep all their
        // digits: index 0 gives 000001 and index 1234566 gives 1234567. An enum value with no
        // named member falls to the last arm and gets the frame_ layout.
        return pattern switch
        {
            NamingPattern.VideoNameProgressive => $"{videoName}_{frameNumber:D6}.png",
            NamingPattern.FrameProgressive => $"frame_{frameNumber:D6}.png",
            NamingPattern.VideoNameTimestamp => $"{videoName}_{(int)frameTime.TotalMilliseconds:D6}ms.png",
            NamingPattern.CustomProgressive => $"{(string.IsNullOrEmpty(customPrefix) ? "custom" : customPrefix)}_{frameNumber:D6}.png",
            NamingPattern.TimestampOnly => $"{frameTime.Hours:D2}h{frameTime.Minutes:D2}m{frameTime.Seconds:D2}s{frameTime.Milliseconds:D3}ms.png",
            NamingPattern.VideoNameFrameProgressive => $"{videoName}_frame_{frameNumber:D6}.png",
            _ => $"frame_{frameNumber:D6}.png"
        };
    }

    /// <summary>
    /// Get description for naming pattern
    /// </summary>
    public static string GetPatternDescription(NamingPattern pattern)
    {
        // Reflection looks up the enum field by the member's name. A value with no named member
        // has no field, so fieldInfo is null and the plain ToString text is returned.
        var fieldInfo = pattern.GetType().GetField(pattern.ToString());
        var attribute = fieldInfo?.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false).FirstOrDefault() 
                       as System.ComponentModel.DescriptionAttribute;
        return attribute?.Description ?? pattern.ToString();
    }

    /// <summary>
    /// Get example filename for a pattern
    /// </summary>
    public static string GetPatternExample(NamingPattern pattern, string videoName = "VID20250725", string customPrefix = "custom")
    {
        var dummyJob = new VideoJob 
        { 
            VideoPath = $"{videoName}.mp4", 
            OutputFolder = "",
            CustomPrefix = customPrefix
        };
        
        // With index 0 and this time, VideoNameTimestamp yields name_754567ms.png (12*60000 +
        // 34*1000 + 567), and TimestampOnly yields 00h12m34s567ms.png.
        var exampleTime = new TimeSpan(0, 0, 12, 34, 567); // 12:34.567
        return GenerateFileName(pattern, dummyJob, 0, exampleTime, customPrefix);
    }
}

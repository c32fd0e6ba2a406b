/*
 * Checks how NamingHelper builds frame file names for each naming pattern, and how it produces the
 * example and description text for a pattern.
 */
using Ganimede.Helpers;
using Ganimede.Models;

namespace Ganimede.Tests;

public class NamingHelperTests
{
    /// <summary>
    /// The video file name without its extension, "clip", is the name that the video-name patterns
    /// use.
    /// </summary>
    private static readonly VideoJob Job = new() { VideoPath = Path.Combine("in", "clip.mp4"), OutputFolder = "out" };
    /// <summary>
    /// 0 days, 1 h, 2 min, 3 s, 45 ms: 3,600,000 + 120,000 + 3,000 + 45 = 3,723,045 ms.
    /// </summary>
    private static readonly TimeSpan Time = new(0, 1, 2, 3, 45);

    [Theory]
    [InlineData(NamingPattern.VideoNameProgressive, "clip_000042.png")]
    [InlineData(NamingPattern.FrameProgressive, "frame_000042.png")]
    [InlineData(NamingPattern.VideoNameTimestamp, "clip_3723045ms.png")]
    [InlineData(NamingPattern.CustomProgressive, "pre_000042.png")]
    [InlineData(NamingPattern.TimestampOnly, "01h02m03s045ms.png")]
    [InlineData(NamingPattern.VideoNameFrameProgressive, "clip_frame_000042.png")]
    public void GenerateFileName_FollowsEachPatternWithOneBasedNumber(NamingPattern pattern, string expected)
    {
        // The zero-based index 41 shows up as the one-based number 42, padded to six digits.
        Assert.Equal(expected, NamingHelper.GenerateFileName(pattern, Job, 41, Time, "pre"));
    }

    [Fact]
    public void GenerateFileName_CustomPatternWithoutPrefixFallsBackToCustom()
    {
        // With no prefix given, the custom pattern uses "custom" instead.
        Assert.Equal("custom_000001.png", NamingHelper.GenerateFileName(NamingPattern.CustomProgressive, Job, 0, Time));
    }

    [Fact]
    public void GetPatternExample_UsesSampleVideoTimeAndPrefix()
    {
        Assert.Equal("VID20250725_000001.png", NamingHelper.GetPatternExample(NamingPattern.VideoNameProgressive));
        Assert.Equal("VID20250725_754567ms.png", NamingHelper.GetPatternExample(NamingPattern.VideoNameTimestamp));
        Assert.Equal("abc_000001.png", NamingHelper.GetPatternExample(NamingPattern.CustomProgressive, "x", "abc"));
    }

    [Fact]
    public void GetPatternDescription_ReadsTheDescriptionAttribute()
    {
        Assert.Equal("Frame + Progressive (frame_000001)", NamingHelper.GetPatternDescription(NamingPattern.FrameProgressive));
        // A value with no enum member falls back to its number as text.
        Assert.Equal("99", NamingHelper.GetPatternDescription((NamingPattern)99));
    }
}

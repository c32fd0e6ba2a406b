/*
 * Checks the display strings that VideoJob derives from its extraction mode, naming pattern and
 * output folder settings.
 */
using Ganimede.Models;

namespace Ganimede.Tests;

public class VideoJobTests
{
    private static VideoJob NewJob() => new() { VideoPath = "clip.mp4", OutputFolder = "out" };

    [Fact]
    public void ExtractionModeDisplay_ShowsSuggestionOnlyForFullAndAuto()
    {
        var job = NewJob();
        Assert.Equal("Full", job.ExtractionModeDisplay);

        // A suggestion on its own does not change the mode; in Full mode it is only appended as a
        // hint.
        job.SuggestedExtractionMode = ExtractionMode.SingleFrame;
        Assert.Equal("Full (Suggerito: SingleFrame)", job.ExtractionModeDisplay);

        job.ExtractionMode = ExtractionMode.Auto;
        // In Auto mode the suggested mode is shown as the mode that will actually be used.
        Assert.Equal("Auto -> SingleFrame", job.ExtractionModeDisplay);

        job.ExtractionMode = ExtractionMode.SingleFrame;
        Assert.Equal("SingleFrame", job.ExtractionModeDisplay);
    }

    [Fact]
    public void NamingPatternDisplay_AddsPrefixOnlyToDefault()
    {
        var job = NewJob();
        Assert.Equal("Default", job.NamingPatternDisplay);

        job.CustomPrefix = "abc";
        Assert.Equal("Default (abc_)", job.NamingPatternDisplay);

        // Once a custom pattern is set, the prefix is no longer shown, even though it is still
        // stored.
        job.CustomNamingPattern = NamingPattern.CustomProgressive;
        Assert.Equal("CustomProgressive", job.NamingPatternDisplay);
    }

    [Fact]
    public void OutputFolderDisplay_ShowsCustomFolderNameAndSubfolderMarker()
    {
        var job = NewJob();
        Assert.Equal("Default", job.OutputFolderDisplay);

        job.CustomOutputFolder = Path.Combine("frames", "custom");
        // Only the last folder name is shown, and the marker appears before CreateSubfolder is set
        // to false, so it starts out true.
        Assert.Equal("custom/??", job.OutputFolderDisplay);

        job.CustomCreateSubfolder = false;
        Assert.Equal("custom", job.OutputFolderDisplay);
    }
}

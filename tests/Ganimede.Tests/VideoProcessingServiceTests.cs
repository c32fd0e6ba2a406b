/*
 * Checks how VideoProcessingService queues jobs: the extraction mode it picks from the shared
 * settings, the output folder and subfolder rules, cancelling, and clearing out finished jobs.
 */
using Ganimede.Models;
using Ganimede.Properties;
using Ganimede.Services;

namespace Ganimede.Tests;

/// <summary>
/// Settings.Default is shared, so every test that sets it stays in this class, whose tests run one
/// at a time.
/// </summary>
public class VideoProcessingServiceTests
{
    private const string Output = "frames";
    private static readonly string Video = Path.Combine("videos", "clip.mp4");

    private static VideoJob AddJob(string defaultMode, bool singleFrameUseSubfolder, bool createSubfolder)
    {
        // These settings must be written before the service is built and AddJob is called, because
        // AddJob reads them when it creates the job.
        Settings.Default.DefaultExtractionMode = defaultMode;
        Settings.Default.SingleFrameUseSubfolder = singleFrameUseSubfolder;
        var service = new VideoProcessingService();
        service.AddJob(Video, Output, createSubfolder);
        return Assert.Single(service.JobQueue);
    }

    [Theory]
    [InlineData("Full", ExtractionMode.Full)]
    [InlineData("Auto", ExtractionMode.Auto)]
    [InlineData("Unknown", ExtractionMode.Full)]
    public void AddJob_UsesSubfolderForFullAndAuto(string defaultMode, ExtractionMode expectedMode)
    {
        var job = AddJob(defaultMode, singleFrameUseSubfolder: false, createSubfolder: true);

        Assert.Equal(expectedMode, job.ExtractionMode);
        // The subfolder is named after the video file without its extension, so this becomes
        // frames/clip.
        Assert.Equal(Path.Combine(Output, "clip"), job.OutputFolder);
        Assert.Equal(JobStatus.Pending, job.Status);
        // If createSubfolder is false, the job writes straight into Output, even when the
        // single-frame subfolder setting is on.
        Assert.Equal(Output, AddJob(defaultMode, singleFrameUseSubfolder: true, createSubfolder: false).OutputFolder);
    }

    [Theory]
    [InlineData(false, true, false)]
    [InlineData(true, true, true)]
    [InlineData(true, false, false)]
    public void AddJob_SingleFrameNeedsBothSubfolderFlags(bool singleFrameUseSubfolder, bool createSubfolder, bool expectSubfolder)
    {
        // A single-frame job gets a subfolder only when both flags are true, as the third row
        // shows.
        var job = AddJob("SingleFrame", singleFrameUseSubfolder, createSubfolder);

        Assert.Equal(ExtractionMode.SingleFrame, job.ExtractionMode);
        Assert.Equal(expectSubfolder ? Path.Combine(Output, "clip") : Output, job.OutputFolder);
    }

    [Fact]
    public void CancelJob_ChangesOnlyPendingJobs()
    {
        var service = new VideoProcessingService();
        // These jobs come from other service instances, which shows that CancelJob changes the job
        // passed in whether or not it is in this service's queue.
        var pending = AddJob("Full", false, true);
        var processing = AddJob("Full", false, true);
        processing.Status = JobStatus.Processing;
        processing.StatusMessage = "Analyzing video...";

        service.CancelJob(pending);
        service.CancelJob(processing);

        Assert.Equal((JobStatus.Cancelled, "Cancelled"), (pending.Status, pending.StatusMessage));
        Assert.Equal((JobStatus.Processing, "Analyzing video..."), (processing.Status, processing.StatusMessage));
    }

    [Fact]
    public void RemoveCompletedJobs_KeepsOnlyPendingAndProcessing()
    {
        Settings.Default.DefaultExtractionMode = "Full";
        var service = new VideoProcessingService();
        // Each status gets its own job in this one queue, and every job starts as Pending before
        // its status is overwritten.
        foreach (var status in Enum.GetValues<JobStatus>())
        {
            service.AddJob(Path.Combine("videos", $"{status}.mp4"), Output);
            service.JobQueue[^1].Status = status;
        }

        service.RemoveCompletedJobs();

        // The two surviving jobs keep their order from the queue, which follows the order of the
        // enum values.
        Assert.Equal(new[] { JobStatus.Pending, JobStatus.Processing }, service.JobQueue.Select(j => j.Status));
    }
}

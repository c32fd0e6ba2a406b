/*
 * Keeps an observable queue of VideoJob items and works through it one job at a time on request.
 * AddJob fixes each job's extraction mode and folder from saved settings. StartProcessingAsync
 * then repeatedly takes the first Pending job and runs ProcessJobAsync, which analyses the video,
 * settles the effective mode, resolves per-job overrides against settings, and writes either one
 * middle frame or all frames as PNG files named by NamingHelper. StopProcessing cancels the shared
 * token, and each processed job ends as Completed, Failed or Cancelled.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Ganimede.Models;
using Ganimede.Properties;
using Ganimede.VideoProcessing;
using Ganimede.Helpers;

namespace Ganimede.Services;

public class VideoProcessingService
{
    private readonly ObservableCollection<VideoJob> _jobQueue = new();
    /// <summary>
    /// Works together with _isProcessing. The flag makes a second call return at once while a run
    /// is active, and the semaphore makes a call that gets past the flag before it is set wait
    /// until the running loop ends.
    /// </summary>
    private readonly SemaphoreSlim _processingSemaphore = new(1, 1);
    /// <summary>
    /// Replaced at every start, so a Cancel from an earlier run cannot stop a new one.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new();
    private bool _isProcessing;

    public ObservableCollection<VideoJob> JobQueue => _jobQueue;
    public bool IsProcessing => _isProcessing;

    public event Action<VideoJob>? JobCompleted;
    public event Action<VideoJob>? JobFailed;
    public event Action? ProcessingStarted;
    public event Action? ProcessingStopped;

    public void AddJob(string videoPath, string outputFolder, bool createSubfolder = true)
    {
        // Ottieni la modalità predefinita corrente dalle impostazioni
        var defaultMode = Settings.Default.DefaultExtractionMode;
        var extractionMode = ExtractionMode.Full;
        
        // A missing or unparsable setting leaves the mode at Full.
        if (!string.IsNullOrEmpty(defaultMode) && Enum.TryParse<ExtractionMode>(defaultMode, out var parsedMode))
        {
            extractionMode = parsedMode;
        }

        // Determina se il job deve usare sottocartella basandosi sulla configurazione
        bool shouldUseSubfolder = false;
        
        // Gestisce tutti e tre i casi di ExtractionMode
        switch (extractionMode)
        {
            // Example: createSubfolder true with SingleFrameUseSubfolder false gives no subfolder
            // for SingleFrame. Auto and Full follow createSubfolder alone, even if Auto later
            // resolves to SingleFrame.
            case ExtractionMode.Auto:
            case ExtractionMode.Full:
            default:
                shouldUseSubfolder = createSubfolder;
                break;
                
            case ExtractionMode.SingleFrame:
                var singleFrameUseSubfolder = Settings.Default.SingleFrameUseSubfolder;
                shouldUseSubfolder = createSubfolder && singleFrameUseSubfolder;
                break;
        }

        // Se shouldUseSubfolder è false, lasciamo outputFolder così com'è
        string finalOutputFolder = outputFolder;
        if (shouldUseSubfolder)
        {
            finalOutputFolder = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(videoPath));
        }

        // No Custom... overrides are set here; they stay empty or null and are resolved against
        // settings only when the job runs.
        var job = new VideoJob
        {
            VideoPath = videoPath,
            OutputFolder = finalOutputFolder,
            ExtractionMode = extractionMode
        };

        _jobQueue.Add(job);
    }

    public async Task StartProcessingAsync()
    {
        if (_isProcessing)
            return;

        await _processingSemaphore.WaitAsync();
        _isProcessing = true;
        _cancellationTokenSource = new CancellationTokenSource();

        ProcessingStarted?.Invoke();

        try
        {
            // GetNextPendingJob rescans the queue on every round, so jobs added during a run are
            // picked up. The loop ends when no job is Pending or a stop has been requested.
            while (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                var pendingJob = GetNextPendingJob();
                if (pendingJob == null)
                    break;

                await ProcessJobAsync(pendingJob, _cancellationTokenSource.Token);
            }
        }
        finally
        {
            _isProcessing = false;
            ProcessingStopped?.Invoke();
            _processingSemaphore.Release();
        }
    }

    public void StopProcessing()
    {
        if (_isProcessing)
        {
            // Only signals the token. The current job stops at its next progress callback or token
            // check, and the loop then exits.
            _cancellationTokenSource.Cancel();
        }
    }

    public void CancelJob(VideoJob job)
    {
        // Jobs that are already Processing or finished are left alone. A Pending job marked here
        // is never picked, because GetNextPendingJob looks only for Pending.
        if (job.Status == JobStatus.Pending)
        {
            job.Status = JobStatus.Cancelled;
            job.StatusMessage = "Cancelled";
        }
    }

    public void RemoveCompletedJobs()
    {
        // Walking backwards keeps the indices still to be visited valid after each RemoveAt;
        // Pending and Processing jobs stay in the queue.
        for (int i = _jobQueue.Count - 1; i >= 0; i--)
        {
            if (_jobQueue[i].Status == JobStatus.Completed || 
                _jobQueue[i].Status == JobStatus.Failed ||
                _jobQueue[i].Status == JobStatus.Cancelled)
            {
                _jobQueue.RemoveAt(i);
            }
        }
    }

    private VideoJob? GetNextPendingJob()
    {
        foreach (var job in _jobQueue)
        {
            if (job.Status == JobStatus.Pending)
                return job;
        }
        return null;
    }

    private async Task ProcessJobAsync(VideoJob job, CancellationToken cancellationToken)
    {
        job.Status = JobStatus.Processing;
        job.StatusMessage = "Analyzing video...";
        job.Progress = 0;

        try
        {
            // The token is only checked before the analysis starts; once VideoAnalyzer.Analyze is
            // running it is not interrupted.
            var analysis = await Task.Run(() => VideoAnalyzer.Analyze(job.VideoPath), cancellationToken);
            int fps = (int)analysis.FrameRate;
            int totalFrames = analysis.TotalFrames;
            bool isAnimation = false;
            try
            {
                // Example: at 30 fps, 60 frames or fewer count as an animation. Otherwise a clip
                // of 3 to 45 seconds counts when its bitrate is below 0.3 per pixel; 1920x1080
                // gives 2,073,600 pixels and a limit of 622,080.
                if (totalFrames <= fps * 2)
                {
                    isAnimation = true; // Troppo pochi frame per un vero video
                }
                else if (analysis.Duration.TotalSeconds >= 3 &&
                         analysis.Duration.TotalSeconds <= 45 &&
                         analysis.BitRate > 0 && analysis.Width > 0 && analysis.Height > 0)
                {
                    // Heuristic: bitrate molto basso rispetto alla risoluzione
                    double pixels = analysis.Width * analysis.Height;
                    double minExpectedBitrate = pixels * 0.3;
                    if (analysis.BitRate < minExpectedBitrate)
                    {
                        isAnimation = true;
                    }
                }
            }
            catch { }

            // Stored for every mode, so a Full job can still show the SingleFrame suggestion, but
            // only Auto acts on it.
            job.SuggestedExtractionMode = isAnimation ? ExtractionMode.SingleFrame : ExtractionMode.Full;
            var effectiveMode = job.ExtractionMode == ExtractionMode.Auto ? (job.SuggestedExtractionMode ?? ExtractionMode.Full) : job.ExtractionMode;

            // Se la modalità effettiva è SingleFrame e non deve usare sottocartella,
            // assicurati che la cartella corrente NON sia quella del video (pulizia del path se necessario)
            if (effectiveMode == ExtractionMode.SingleFrame)
            {
                // AddJob may have added a video-named subfolder while the mode was Auto. When the
                // outcome is SingleFrame without a subfolder, out/clip for clip.mp4 is turned back
                // into out. Any folder whose last name equals the video name is treated the same
                // way.
                bool useSub = Settings.Default.SingleFrameUseSubfolder;
                // Se non deve usarla ma il path termina col nome del video, sostituisci con il parent
                if (!useSub && Path.GetFileName(job.OutputFolder).Equals(job.VideoName, StringComparison.OrdinalIgnoreCase))
                {
                    var parent = Directory.GetParent(job.OutputFolder);
                    if (parent != null)
                    {
                        job.OutputFolder = parent.FullName;
                    }
                }
            }

            Directory.CreateDirectory(job.OutputFolder);

            // Get effective settings (custom or default)
            var (frameWidth, frameHeight) = GetFrameSize(job);
            var effectiveOverwriteMode = GetOverwriteMode(job);
            var effectiveNamingPattern = GetNamingPattern(job);
            var effectiveCustomPrefix = GetCustomPrefix(job);

            // Check for existing files and ask for overwrite confirmation
            var existingFiles = Directory.GetFiles(job.OutputFolder, "*.png");
            if (existingFiles.Length > 0 && effectiveOverwriteMode == OverwriteMode.Ask)
            {
                // The dialog runs on the UI thread through the application's dispatcher, and this
                // call blocks until it is closed. Yes becomes Overwrite and No becomes Skip for
                // every frame of this job.
                var result = Application.Current.Dispatcher.Invoke(() =>
                {
                    return MessageBox.Show(
                        $"Found {existingFiles.Length} existing frame files in:\n{job.OutputFolder}\n\n" +
                        "Do you want to overwrite them?", 
                        "Existing Files - " + job.VideoName,
                        MessageBoxButton.YesNo, 
                        MessageBoxImage.Question
                    );
                });

                effectiveOverwriteMode = result == MessageBoxResult.Yes ? OverwriteMode.Overwrite : OverwriteMode.Skip;
            }

            // Determine extraction method based on mode
            if (effectiveMode == ExtractionMode.SingleFrame)
            {
                // SingleFrame mode - estrai solo il frame centrale
                int centralFrameIndex = totalFrames > 0 ? totalFrames / 2 : 0;
                
                // Calcola la posizione temporale del frame centrale
                TimeSpan frameTime = TimeSpan.FromSeconds(centralFrameIndex / (double)Math.Max(fps, 1));
                
                // Genera il nome usando il sistema esistente
                string frameFileName = NamingHelper.GenerateFileName(effectiveNamingPattern, job, centralFrameIndex, frameTime, effectiveCustomPrefix);
                // For 101 frames at 30 fps the middle index is 50 and its time is 50/30 ≈ 1.667 s;
                // with VideoNameProgressive the file is name_000051.png. Math.Max keeps a 0 fps
                // value from causing a division by zero.
                string framePath = Path.Combine(job.OutputFolder, frameFileName);

                // Check if frame already exists and should be skipped
                if (File.Exists(framePath) && effectiveOverwriteMode == OverwriteMode.Skip)
                {
                    // Reached only when the file exists and the mode resolved to Skip; in every
                    // other case the else branch writes the frame, replacing any existing file.
                    job.StatusMessage = "Frame already exists (skipped)";
                }
                else
                {
                    // Estrai usando il metodo esistente
                    await ExtractFrameAsync(job, frameTime, (frameWidth, frameHeight), framePath, cancellationToken);
                    job.StatusMessage = "Single frame extracted";
                }

                // Imposta completamento e termina
                job.Progress = 100;
                job.Status = JobStatus.Completed;
                JobCompleted?.Invoke(job);
                return;
            }

            // Full mode - extract all frames
            int processedFrames = 0;
            // Both counters are written from the worker thread by the callbacks and read after the
            // await; processedFrames holds the last current value reported.
            int skippedFrames = 0;

            await Task.Run(() =>
            {
                // ExtractAllFrames receives a name builder called per frame index and time, the
                // resolved width and height, a progress callback, and a per-path check. When that
                // check returns true, the frame is counted as skipped.
                FrameExtractor.ExtractAllFrames(
                    job.VideoPath,
                    job.OutputFolder,
                    (frameIndex, timePosition) => NamingHelper.GenerateFileName(effectiveNamingPattern, job, frameIndex, timePosition, effectiveCustomPrefix),
                    frameWidth,
                    frameHeight,
                    (current, total) =>
                    {
                        // Throwing here ends the extraction after the frame just written.
                        cancellationToken.ThrowIfCancellationRequested();

                        // Example: current 150 of total 600 gives 25.0 and the message "Processed
                        // 150/600 frames (25.0%)".
                        job.Progress = (double)current / total * 100;
                        job.StatusMessage = $"Processed {current}/{total} frames ({job.Progress:F1}%)";
                        processedFrames = current;
                    },
                    framePath =>
                    {
                        if (File.Exists(framePath) && effectiveOverwriteMode == OverwriteMode.Skip)
                        {
                            skippedFrames++;
                            return true;
                        }
                        return false;
                    }
                );
            }, cancellationToken);

            // A stop that comes after the last frame's progress still marks the job Cancelled.
            if (!cancellationToken.IsCancellationRequested)
            {
                job.Status = JobStatus.Completed;
                job.StatusMessage = $"Completed - {processedFrames} frames processed";
                if (skippedFrames > 0)
                {
                    job.StatusMessage += $", {skippedFrames} skipped";
                }
                job.Progress = 100;
                JobCompleted?.Invoke(job);
            }
            else
            {
                job.Status = JobStatus.Cancelled;
                job.StatusMessage = "Cancelled by user";
            }
        }
        catch (OperationCanceledException)
        {
            job.Status = JobStatus.Cancelled;
            job.StatusMessage = "Cancelled by user";
        }
        catch (Exception ex)
        {
            // Any other error, such as an unreadable video or folder, marks the job Failed with
            // the exception message and raises JobFailed; the loop then moves on to the next job.
            job.Status = JobStatus.Failed;
            job.StatusMessage = $"Error: {ex.Message}";
            JobFailed?.Invoke(job);
        }
    }

    /// <summary>
    /// Per-job text takes priority over the setting. Text that splits on a comma into two integers
    /// gives a size, so 1280,720 gives (1280, 720); original, empty text, 1280x720 or any other
    /// form gives (-1, -1).
    /// </summary>
    private (int width, int height) GetFrameSize(VideoJob job)
    {
        // Use custom setting if available, otherwise default
        string frameSizeSetting = !string.IsNullOrEmpty(job.CustomFrameSize) 
            ? job.CustomFrameSize 
            : Settings.Default.FrameSize;

        if (string.IsNullOrEmpty(frameSizeSetting) || frameSizeSetting == "original")
        {
            return (-1, -1); // Use original size
        }

        var parts = frameSizeSetting.Split(',');
        if (parts.Length == 2 && 
            int.TryParse(parts[0], out int width) && 
            int.TryParse(parts[1], out int height))
        {
            return (width, height);
        }

        return (-1, -1);
    }

    private OverwriteMode GetOverwriteMode(VideoJob job)
    {
        // Use custom setting if available, otherwise default
        if (job.CustomOverwriteMode.HasValue)
        {
            return job.CustomOverwriteMode.Value;
        }

        return Enum.TryParse<OverwriteMode>(Settings.Default.DefaultOverwriteMode, out var mode) 
            ? mode 
            : OverwriteMode.Ask;
    }

    private NamingPattern GetNamingPattern(VideoJob job)
    {
        // Use custom setting if available, otherwise default
        if (job.CustomNamingPattern.HasValue)
        {
            return job.CustomNamingPattern.Value;
        }

        return Enum.TryParse<NamingPattern>(Settings.Default.DefaultNamingPattern, out var pattern) 
            ? pattern 
            : NamingPattern.VideoNameProgressive;
    }

    private string GetCustomPrefix(VideoJob job)
    {
        // Use custom setting if available, otherwise default
        if (!string.IsNullOrEmpty(job.CustomPrefix))
        {
            return job.CustomPrefix;
        }

        // ?? only replaces null, so an empty setting is returned as empty, and GenerateFileName
        // then uses custom for the CustomProgressive pattern.
        return Settings.Default.DefaultCustomPrefix ?? "custom";
    }

    private async Task ExtractFrameAsync(VideoJob job, TimeSpan frameTime, (int width, int height) frameSize, string framePath, CancellationToken cancellationToken)
    {
        // The token only stops the work before it starts; an extraction that is already running is
        // not interrupted.
        await Task.Run(() =>
        {
            // Estrai solo il frame specificato
            FrameExtractor.ExtractFrame(job.VideoPath, frameTime, framePath, frameSize.width, frameSize.height);
        }, cancellationToken);
    }
}

/*
 * Holds one queued video's input path, target folder, per-job overrides and live status, and
 * raises PropertyChanged so bound views refresh. Each override setter raises its own name and also
 * the matching ...Display property, because those read-only strings are recomputed from the
 * overrides on every get. An empty string or null override shows as Default. VideoPath, VideoName,
 * OutputFolder and AddedTime raise no notifications.
 */
using System.ComponentModel;
using System.IO;

namespace Ganimede.Models;

public class VideoJob : INotifyPropertyChanged
{
    /// <summary>
    /// required forces callers to set this in the initializer; VideoName and the naming helper both
    /// derive the base name from it.
    /// </summary>
    public required string VideoPath { get; set; }
    public string VideoName => Path.GetFileNameWithoutExtension(VideoPath);
    /// <summary>
    /// The service may rewrite this when SingleFrame drops a video-named subfolder. As a plain
    /// auto-property it raises no change notification, so a bound view does not see that rewrite.
    /// </summary>
    public required string OutputFolder { get; set; }
    
    private JobStatus _status = JobStatus.Pending;
    private double _progress;
    private string _statusMessage = "Pending";
    private string _customOutputFolder = string.Empty;
    private string _customFrameSize = string.Empty;
    /// <summary>
    /// Starts true, so OutputFolderDisplay adds its trailing marker after a custom folder unless
    /// this is turned off.
    /// </summary>
    private bool _customCreateSubfolder = true;
    /// <summary>
    /// null means no per-job choice: the display shows Default and the service reads the saved
    /// setting instead.
    /// </summary>
    private OverwriteMode? _customOverwriteMode;
    private NamingPattern? _customNamingPattern;
    private string _customPrefix = string.Empty;
    private ExtractionMode _extractionMode = ExtractionMode.Full;
    /// <summary>
    /// Stays null until the service finishes analysis, after which it is set for every job whatever
    /// its mode.
    /// </summary>
    private ExtractionMode? _suggestedExtractionMode;

    public JobStatus Status 
    { 
        get => _status;
        set { _status = value; OnPropertyChanged(nameof(Status)); }
    }

    public double Progress 
    { 
        get => _progress;
        set { _progress = value; OnPropertyChanged(nameof(Progress)); }
    }

    public string StatusMessage 
    { 
        get => _statusMessage;
        set { _statusMessage = value; OnPropertyChanged(nameof(StatusMessage)); }
    }

    // Custom settings for individual jobs
    public string CustomOutputFolder 
    { 
        get => _customOutputFolder;
        // OutputFolderDisplay is built from this value, so it is notified too;
        // CustomCreateSubfolder does the same.
        set { _customOutputFolder = value; OnPropertyChanged(nameof(CustomOutputFolder)); OnPropertyChanged(nameof(OutputFolderDisplay)); }
    }

    public string CustomFrameSize 
    { 
        get => _customFrameSize;
        set { _customFrameSize = value; OnPropertyChanged(nameof(CustomFrameSize)); OnPropertyChanged(nameof(FrameSizeDisplay)); }
    }

    public OverwriteMode? CustomOverwriteMode 
    { 
        get => _customOverwriteMode;
        set { _customOverwriteMode = value; OnPropertyChanged(nameof(CustomOverwriteMode)); OnPropertyChanged(nameof(OverwriteModeDisplay)); }
    }

    public bool CustomCreateSubfolder 
    { 
        get => _customCreateSubfolder;
        set { _customCreateSubfolder = value; OnPropertyChanged(nameof(CustomCreateSubfolder)); OnPropertyChanged(nameof(OutputFolderDisplay)); }
    }

    public NamingPattern? CustomNamingPattern 
    { 
        get => _customNamingPattern;
        set { _customNamingPattern = value; OnPropertyChanged(nameof(CustomNamingPattern)); OnPropertyChanged(nameof(NamingPatternDisplay)); }
    }

    public string CustomPrefix 
    { 
        get => _customPrefix;
        set { _customPrefix = value; OnPropertyChanged(nameof(CustomPrefix)); OnPropertyChanged(nameof(NamingPatternDisplay)); }
    }

    public ExtractionMode ExtractionMode
    {
        get => _extractionMode;
        set { _extractionMode = value; OnPropertyChanged(nameof(ExtractionMode)); OnPropertyChanged(nameof(ExtractionModeDisplay)); }
    }

    public ExtractionMode? SuggestedExtractionMode
    {
        get => _suggestedExtractionMode;
        set { _suggestedExtractionMode = value; OnPropertyChanged(nameof(SuggestedExtractionMode)); OnPropertyChanged(nameof(ExtractionModeDisplay)); }
    }

    // Stato visibile quando Auto genera un suggerimento: es. "Auto -> SingleFrame"
    public string ExtractionModeDisplay
    {
        get
        {
            var baseVal = ExtractionMode.ToString();
            // Traced cases: Full with suggestion SingleFrame gives "Full (Suggerito:
            // SingleFrame)"; Auto with suggestion Full gives "Auto -> Full"; Full with suggestion
            // Full, or with no suggestion, gives only the mode name.
            if (SuggestedExtractionMode.HasValue && ExtractionMode == ExtractionMode.Full &&
                SuggestedExtractionMode.Value == ExtractionMode.SingleFrame)
            {
                baseVal += " (Suggerito: SingleFrame)";
            }
            else if (SuggestedExtractionMode.HasValue && ExtractionMode == ExtractionMode.Auto)
            {
                baseVal += $" -> {SuggestedExtractionMode.Value}";
            }
            return baseVal;
        }
    }

    // Display properties - aggiorna con valore di default se null
    public string OutputFolderDisplay => !string.IsNullOrEmpty(CustomOutputFolder) ? Path.GetFileName(CustomOutputFolder) + (CustomCreateSubfolder ? "/??" : "") : "Default";
    /// <summary>
    /// The stored value original is shown capitalised; any other non-empty text, such as 1280,720,
    /// is shown unchanged.
    /// </summary>
    public string FrameSizeDisplay => !string.IsNullOrEmpty(CustomFrameSize) ? (CustomFrameSize == "original" ? "Original" : CustomFrameSize) : "Default";
    public string OverwriteModeDisplay => CustomOverwriteMode?.ToString() ?? "Default";
    /// <summary>
    /// Because + binds tighter than ??, the prefix suffix is only ever appended to Default. No
    /// pattern with prefix abc gives "Default (abc_)", while a set pattern shows only its name.
    /// </summary>
    public string NamingPatternDisplay => CustomNamingPattern?.ToString() ?? "Default" + (!string.IsNullOrEmpty(CustomPrefix) ? $" ({CustomPrefix}_)" : "");

    /// <summary>
    /// Taken from the local clock when the object is created, unless the initializer sets it.
    /// </summary>
    public DateTime AddedTime { get; set; } = DateTime.Now;

    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

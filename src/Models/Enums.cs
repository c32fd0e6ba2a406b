/*
 * Enumerations shared by the job model, the stored settings and the processing service. Settings
 * keep member names as text and the service parses them back with Enum.TryParse, so renaming a
 * member changes which stored values still parse.
 */
using System.ComponentModel;

namespace Ganimede.Models;

public enum NamingPattern
{
    [Description("VideoName + Progressive (VID20250725_000001)")]
    VideoNameProgressive,
    
    [Description("Frame + Progressive (frame_000001)")]
    FrameProgressive,
    
    [Description("VideoName + Timestamp (VID20250725_001234ms)")]
    VideoNameTimestamp,
    
    [Description("Custom Prefix + Progressive (custom_000001)")]
    CustomProgressive,
    
    [Description("Timestamp Only (00h12m34s567ms)")]
    TimestampOnly,
    
    [Description("VideoName + Frame + Progressive (VID20250725_frame_000001)")]
    VideoNameFrameProgressive
}

public enum OverwriteMode
{
    Ask,
    Skip,
    Overwrite
}

/// <summary>
/// Enum.TryParse also accepts numeric text, and these explicit values fix what such text means.
/// </summary>
public enum ExtractionMode
{
    Full = 0, // Estrai tutti i frame (predefinito)
    SingleFrame = 1, // Solo frame centrale (ottimo per animazioni)
    Auto = 2 // Rilevato automaticamente (solo info, non eseguibile direttamente)
}

public enum JobStatus
{
    Pending,
    Processing,
    Completed,
    Failed,
    Cancelled
}

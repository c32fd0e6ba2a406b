/*
 * Lets the user choose an output folder, add video files to a VideoProcessingService queue, start
 * and stop that queue, configure or remove jobs, and edit saved defaults. Video files come from a
 * file picker or from the top level of a chosen folder. The service's JobQueue and a local
 * thumbnail collection are bound to item controls. Counts and status text stay current through the
 * service's started, stopped, completed and failed events and through queue CollectionChanged
 * notifications. outputFolder is the shared state: it is restored from saved settings at startup
 * and must be set before any video can be queued, while the settings controls are filled after
 * layout and written back only by the save handler.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ganimede.Models;
using Ganimede.Services;
using Ganimede.Windows;

namespace Ganimede
{
    public partial class MainWindow
    {
        /// <summary>
        /// Global output folder. Null or empty means none is chosen, which makes AddVideosToQueue
        /// refuse to queue. It is also the base path when ConfigureSelectedButton_Click recomputes
        /// job output folders.
        /// </summary>
        private string? outputFolder;
        private readonly VideoProcessingService _processingService;
        /// <summary>
        /// Holds the PNG previews of the most recently completed job. Each completion replaces the
        /// contents, and clearing the whole queue empties it.
        /// </summary>
        private readonly ObservableCollection<BitmapImage> thumbnails;
        /// <summary>
        /// Rebuilt from scratch from the checked job checkboxes on every check change. It decides
        /// whether ConfigureSelectedButton is enabled.
        /// </summary>
        private readonly List<VideoJob> _selectedJobs;

        public MainWindow()
        {
            // These fields are assigned before InitializeComponent, so they are already non-null
            // if a handler attached in XAML runs while the markup is being loaded.
            _processingService = new VideoProcessingService();
            thumbnails = new ObservableCollection<BitmapImage>();
            _selectedJobs = new List<VideoJob>();
            
            InitializeComponent();
            System.Version? version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Title = $"Ganimede v{version?.Major}.{version?.Minor}.{version?.Build}";
            InitializeUI();
        }

        private void InitializeUI()
        {
            ThumbnailsPanel.ItemsSource = thumbnails;
            QueueItemsControl.ItemsSource = _processingService.JobQueue;
            
            // The "Pronto" status and the text box are set only when a folder was saved. Otherwise
            // outputFolder stays empty until the user picks one.
            outputFolder = Properties.Settings.Default.LastOutputFolder;
            if (!string.IsNullOrEmpty(outputFolder))
            {
                StatusText.Text = "Pronto";
                GlobalOutputFolderTextBox.Text = outputFolder;
            }
            
            _processingService.JobCompleted += OnJobCompleted;
            _processingService.JobFailed += OnJobFailed;
            _processingService.ProcessingStarted += OnProcessingStarted;
            _processingService.ProcessingStopped += OnProcessingStopped;
            // Any change to queue membership (add, remove, clear) refreshes both the count and the
            // status summary.
            _processingService.JobQueue.CollectionChanged += (s, e) => UpdateQueueCount();
            
            // LoadSettingsControls only queues its work. The UpdateQueueCount call after it runs
            // at once, so the count label is filled before the settings controls are.
            LoadSettingsControls();
            UpdateQueueCount();
        }

        private void LoadSettingsControls()
        {
            // This is deferred to Loaded priority so the combo box items and radio buttons exist
            // before anything is selected. Because it is asynchronous, the controls change after
            // the caller returns. OpenSettingsWindowButton_Click reuses it to refresh the controls
            // from saved values.
            Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    // Load frame size
                    var savedFrameSize = Properties.Settings.Default.FrameSize;
                    // Items are matched by Tag string, and when nothing matches, the previous
                    // selection stays. Every item is cast to ComboBoxItem. Any exception in this
                    // block jumps to the catch and leaves the later controls unset.
                    foreach (ComboBoxItem item in FrameSizeComboBox.Items)
                    {
                        if (item.Tag?.ToString() == savedFrameSize)
                        {
                            FrameSizeComboBox.SelectedItem = item;
                            break;
                        }
                    }

                    // Load overwrite mode
                    var savedOverwriteMode = Properties.Settings.Default.DefaultOverwriteMode;
                    foreach (ComboBoxItem item in OverwriteModeComboBox.Items)
                    {
                        if (item.Tag?.ToString() == savedOverwriteMode)
                        {
                            OverwriteModeComboBox.SelectedItem = item;
                            break;
                        }
                    }

                    // Load extraction mode
                    switch (Properties.Settings.Default.DefaultExtractionMode)
                    {
                        // Any stored value other than SingleFrame or Auto, including an empty one,
                        // selects the Full radio button.
                        case "SingleFrame":
                            DefaultModeSingleRadio.IsChecked = true;
                            break;
                        case "Auto":
                            DefaultModeAutoRadio.IsChecked = true;
                            break;
                        default:
                            DefaultModeFullRadio.IsChecked = true;
                            break;
                    }

                    // Load subfolder setting
                    CreateSubfolderCheckBox.IsChecked = Properties.Settings.Default.CreateSubfolder;
                    SingleFrameUseSubfolderCheckBox.IsChecked = Properties.Settings.Default.SingleFrameUseSubfolder;
                }
                catch (System.Exception)
                {
                    // If settings don't exist yet, keep defaults
                }
            }, System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void UpdateQueueCount()
        {
            // Dispatcher.Invoke runs the work directly when already on the UI thread and otherwise
            // marshals it there and waits. That lets the service's callbacks use this from any
            // thread.
            Dispatcher.Invoke(() =>
            {
                QueueCountText.Text = $"({_processingService.JobQueue.Count})";
                UpdateJobsSummary();
            });
        }

        private void UpdateJobsSummary()
        {
            // The four counts are computed on the calling thread before marshalling. Statuses
            // outside these four, such as Cancelled, fall in no bucket. For example, a queue of
            // five jobs with one cancelled shows totals summing to four, while the count label
            // reads (5).
            var pending = _processingService.JobQueue.Count(j => j.Status == JobStatus.Pending);
            var processing = _processingService.JobQueue.Count(j => j.Status == JobStatus.Processing);
            var completed = _processingService.JobQueue.Count(j => j.Status == JobStatus.Completed);
            var failed = _processingService.JobQueue.Count(j => j.Status == JobStatus.Failed);
            
            Dispatcher.Invoke(() =>
            {
                JobsSummaryText.Text = $"In Attesa: {pending}  |  In Corso: {processing}  |  Completati: {completed}  |  Falliti: {failed}";
            });
        }

        private void OnProcessingStarted()
        {
            // The Start and Stop buttons are kept mutually exclusive: while the service reports
            // processing, only Stop is enabled.
            Dispatcher.Invoke(() =>
            {
                StartQueueButton.IsEnabled = false;
                StopQueueButton.IsEnabled = true;
                StatusText.Text = "Elaborazione coda in corso...";
                UpdateJobsSummary();
            });
        }

        private void OnProcessingStopped()
        {
            Dispatcher.Invoke(() =>
            {
                StartQueueButton.IsEnabled = true;
                StopQueueButton.IsEnabled = false;
                StatusText.Text = "Coda fermata";
                UpdateJobsSummary();
            });
        }

        private void OnJobCompleted(VideoJob job)
        {
            Dispatcher.Invoke(() =>
            {
                StatusText.Text = $"✓ Completato: {job.VideoName}";
                // Replaces the preview strip with up to 60 PNGs from the folder the finished job
                // wrote to.
                LoadThumbnailsFromFolder(job.OutputFolder);
                UpdateJobsSummary();
            });
        }

        private void OnJobFailed(VideoJob job)
        {
            Dispatcher.Invoke(() =>
            {
                StatusText.Text = $"✗ Fallito: {job.VideoName}";
                UpdateJobsSummary();
            });
        }

        private void LoadThumbnailsFromFolder(string folder)
        {
            try
            {
                // A missing folder returns early, so the previous job's thumbnails stay on screen.
                if (!Directory.Exists(folder)) return;
                
                // The sort is a plain string sort, so unpadded names order as frame_1, frame_10,
                // frame_2. Take(60) caps memory and UI load however many frames were extracted.
                var files = Directory.GetFiles(folder, "*.png")
                    .OrderBy(f => f)
                    .Take(60)
                    .ToList();

                // The list is cleared only after the file listing succeeded. A failure in GetFiles
                // keeps the old previews, while a failure partway through the loop leaves a
                // partial strip.
                thumbnails.Clear();
                foreach (var file in files)
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(file);
                    // OnLoad reads the whole image during EndInit, so the file is not held open
                    // after loading.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    thumbnails.Add(bitmap);
                }
            }
            catch (System.Exception)
            {
                // Silently ignore thumbnail loading errors
            }
        }

        /// <summary>
        /// This is an async void event handler. The summary refresh after the await runs on the UI
        /// thread once the task returned by StartProcessingAsync completes.
        /// </summary>
        private async void StartQueueButton_Click(object sender, RoutedEventArgs e)
        {
            if (_processingService.JobQueue.Count == 0)
            {
                System.Windows.MessageBox.Show(
                    "Nessun video in coda.",
                    "Coda Vuota",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // All would return true on an empty queue, but that case has already returned above
            // with its own message. This check catches queues whose jobs are all finished, failed
            // or running.
            if (_processingService.JobQueue.All(j => j.Status != JobStatus.Pending))
            {
                System.Windows.MessageBox.Show(
                    "Nessun job in attesa nella coda.",
                    "Nessun Job",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            await _processingService.StartProcessingAsync();
            UpdateJobsSummary();
        }

        private void StopQueueButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a stop request is made here. The interim text is overwritten by
            // OnProcessingStopped when the service raises ProcessingStopped.
            _processingService.StopProcessing();
            StatusText.Text = "Arresto in corso...";
            UpdateJobsSummary();
        }

        private void JobCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            UpdateSelectedJobs();
        }

        private void UpdateSelectedJobs()
        {
            _selectedJobs.Clear();
            
            // Walks the rendered item containers for CheckBoxes named JobCheckBox and takes the
            // job from each checked box's Tag. A box whose Tag is not a VideoJob is skipped.
            foreach (var checkbox in FindVisualChildren<CheckBox>(QueueItemsControl)
                .Where(cb => cb.Name == "JobCheckBox"))
            {
                if (checkbox.IsChecked == true)
                {
                    if (checkbox.Tag is VideoJob job)
                    {
                        _selectedJobs.Add(job);
                    }
                }
            }
            
            ConfigureSelectedButton.IsEnabled = _selectedJobs.Count > 0;
        }

        private void ConfigureSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedJobs.Count == 0)
                return;

            // The dialog gets its own copy of the list, so checkbox changes made while it is open
            // do not alter what it holds.
            var dialog = new JobConfigWindow(_selectedJobs.ToList()) { Owner = this };
            
            if (dialog.ShowDialog() == true)
            {
                StatusText.Text = $"Configurazione applicata a {_selectedJobs.Count} job";
                
                // Jobs with a CustomOutputFolder keep it. For the others, SingleFrame mode writes
                // straight into outputFolder, and other modes use a subfolder named after the
                // video when the saved CreateSubfolder is true. For example, base "out", video
                // "clip" and Full mode give out\clip. The saved setting is read, not the checkbox,
                // so unsaved checkbox changes have no effect, and SingleFrameUseSubfolder is not
                // consulted.
                if (!string.IsNullOrEmpty(outputFolder))
                {
                    foreach (var job in _selectedJobs.Where(j => string.IsNullOrEmpty(j.CustomOutputFolder)))
                    {
                        var createSubfolder = Properties.Settings.Default.CreateSubfolder;
                        job.OutputFolder = job.ExtractionMode == ExtractionMode.SingleFrame 
                            ? outputFolder 
                            : (createSubfolder ? Path.Combine(outputFolder, job.VideoName) : outputFolder);
                    }
                }
                UpdateJobsSummary();
            }
        }
        private void RemoveQueueItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button && button.Tag is VideoJob job)
            {
                // CancelJob runs first, and the job is removed only if its status afterwards is
                // Cancelled or Pending. Any other status keeps it in the queue. The explicit count
                // refresh covers the case where nothing was removed, since then CollectionChanged
                // does not fire.
                _processingService.CancelJob(job);
                if (job.Status == JobStatus.Cancelled || job.Status == JobStatus.Pending)
                {
                    _processingService.JobQueue.Remove(job);
                }
                UpdateQueueCount();
            }
        }

        private void ClearCompletedButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the queue changes here. The thumbnails of the last completed job remain
            // visible.
            _processingService.RemoveCompletedJobs();
            StatusText.Text = "Job completati rimossi";
            UpdateQueueCount();
        }

        private void ClearAllButton_Click(object sender, RoutedEventArgs e)
        {
            // While any job is running, the user gets three choices. Yes stops processing and
            // empties the queue, No drops every job that is not running, and Cancel leaves
            // everything as it was.
            if (_processingService.JobQueue.Any(j => j.Status == JobStatus.Processing))
            {
                var result = System.Windows.MessageBox.Show(
                    "Ci sono job in elaborazione.\n\n" +
                    "Sì: Ferma e svuota la coda\n" +
                    "No: Rimuovi solo job non in elaborazione\n" +
                    "Annulla: Annulla operazione",
                    "Conferma",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Cancel)
                    return;

                if (result == MessageBoxResult.Yes)
                {
                    _processingService.StopProcessing();
                    _processingService.JobQueue.Clear();
                    thumbnails.Clear();
                }
                else if (result == MessageBoxResult.No)
                {
                    // Iterating backwards keeps RemoveAt from shifting unvisited items. For
                    // example, [A pending, B processing, C done]: i=2 removes C, i=1 keeps B, i=0
                    // removes A, leaving [B]. Each RemoveAt raises CollectionChanged and so
                    // refreshes the count.
                    for (var i = _processingService.JobQueue.Count - 1; i >= 0; i--)
                    {
                        if (_processingService.JobQueue[i].Status != JobStatus.Processing)
                        {
                            _processingService.JobQueue.RemoveAt(i);
                        }
                    }
                }
            }
            else
            {
                if (System.Windows.MessageBox.Show("Rimuovere tutti i job dalla coda?", "Conferma", 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    _processingService.JobQueue.Clear();
                    thumbnails.Clear();
                }
            }
            
            // This status text is also set after the user answers No to the plain confirmation,
            // when nothing was removed. Only Cancel in the three-way dialog skips it.
            StatusText.Text = "Coda aggiornata";
            UpdateQueueCount();
        }

        private void BrowseVideoButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new()
            {
                Filter = "Video Files|*.mp4;*.avi;*.mov;*.mkv;*.wmv;*.flv;*.webm|All Files|*.*",
                Multiselect = true
            };

            if (dialog.ShowDialog() == true)
            {
                AddVideosToQueue(dialog.FileNames);
            }
        }

        private void ImportFolderButton_Click(object sender, RoutedEventArgs e)
        {
            using System.Windows.Forms.FolderBrowserDialog dialog = new()
            {
                Description = "Seleziona la cartella contenente i video",
                ShowNewFolderButton = false
            };

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Only the chosen folder's top level is scanned. Enumeration errors such as
                    // denied access land in the catch and are shown to the user.
                    var videoFiles = Directory.EnumerateFiles(dialog.SelectedPath, "*.*", SearchOption.TopDirectoryOnly)
                        .Where(IsVideoFile)
                        .ToArray();

                    if (videoFiles.Length == 0)
                    {
                        System.Windows.MessageBox.Show(
                            "Nessun file video valido trovato.",
                            "Importa Cartella",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        return;
                    }

                    AddVideosToQueue(videoFiles);
                    StatusText.Text = $"Importati {videoFiles.Length} video";
                }
                catch (System.Exception ex)
                {
                    System.Windows.MessageBox.Show(
                        $"Errore: {ex.Message}",
                        "Errore",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Each path becomes one job. The saved CreateSubfolder value is read once for the whole
        /// batch.
        /// </summary>
        private void AddVideosToQueue(string[] paths)
        {
            // Nothing is queued without an output folder, because each job's destination is
            // derived from it.
            if (string.IsNullOrEmpty(outputFolder))
            {
                System.Windows.MessageBox.Show(
                    "Seleziona prima una cartella di output.",
                    "Cartella Output Richiesta",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            
            var createSubfolder = Properties.Settings.Default.CreateSubfolder;
            foreach (var path in paths)
            {
                _processingService.AddJob(path, outputFolder, createSubfolder);
            }
            
            StatusText.Text = $"Aggiunti {paths.Length} video";
            // Stores the first chosen path. An empty array stores null. Settings are saved on
            // every add.
            Properties.Settings.Default.LastVideoPath = paths.FirstOrDefault();
            Properties.Settings.Default.Save();
            UpdateQueueCount();
        }

        private void SelectOutputFolderButton_Click(object sender, RoutedEventArgs e)
        {
            using System.Windows.Forms.FolderBrowserDialog dialog = new();
            // The picker opens at the current folder. A confirmed choice is used and saved
            // immediately, with no separate save step.
            if (!string.IsNullOrEmpty(outputFolder))
                dialog.SelectedPath = outputFolder;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                outputFolder = dialog.SelectedPath;
                GlobalOutputFolderTextBox.Text = outputFolder;
                StatusText.Text = "Cartella output aggiornata";
                Properties.Settings.Default.LastOutputFolder = outputFolder;
                Properties.Settings.Default.Save();
            }
        }

        private void OpenSettingsWindowButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SettingsWindow { Owner = this };

            // The dialog has already saved its settings, the output folder among them.
            if (dialog.ShowDialog() == true)
            {
                // The dialog persisted its values, so they are read back here rather than taken
                // from the dialog.
                outputFolder = Properties.Settings.Default.LastOutputFolder;
                GlobalOutputFolderTextBox.Text = outputFolder;
                StatusText.Text = "Cartella output aggiornata";
                LoadSettingsControls();
            }
        }

        private void SaveSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Save frame size
                var frameSizeItem = FrameSizeComboBox.SelectedItem as ComboBoxItem;
                // Fallbacks when nothing is selected or checked: frame size "original", overwrite
                // mode "Ask", extraction mode "Full". An indeterminate (null) checkbox counts as
                // true for CreateSubfolder and false for SingleFrameUseSubfolder.
                Properties.Settings.Default.FrameSize = frameSizeItem?.Tag?.ToString() ?? "original";

                // Save overwrite mode
                var overwriteModeItem = OverwriteModeComboBox.SelectedItem as ComboBoxItem;
                Properties.Settings.Default.DefaultOverwriteMode = overwriteModeItem?.Tag?.ToString() ?? "Ask";

                // Save extraction mode
                if (DefaultModeSingleRadio.IsChecked == true)
                    Properties.Settings.Default.DefaultExtractionMode = "SingleFrame";
                else if (DefaultModeAutoRadio.IsChecked == true)
                    Properties.Settings.Default.DefaultExtractionMode = "Auto";
                else
                    Properties.Settings.Default.DefaultExtractionMode = "Full";
                
                // Save subfolder settings
                Properties.Settings.Default.CreateSubfolder = CreateSubfolderCheckBox.IsChecked ?? true;
                Properties.Settings.Default.SingleFrameUseSubfolder = SingleFrameUseSubfolderCheckBox.IsChecked ?? false;

                // Any failure while reading the controls or saving is shown in the status bar and
                // a message box. It is never rethrown.
                Properties.Settings.Default.Save();
                StatusText.Text = "✓ Impostazioni salvate con successo";
            }
            catch (System.Exception ex)
            {
                StatusText.Text = "✗ Impossibile salvare le impostazioni";
                System.Windows.MessageBox.Show($"Errore nel salvataggio: {ex.Message}", "Errore", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static bool IsVideoFile(string path)
        {
            // Lowercasing makes the test case-insensitive, so "CLIP.MP4" is accepted. A path with
            // no extension yields "" and is rejected.
            var extension = Path.GetExtension(path).ToLowerInvariant();
            return extension is ".mp4" or ".avi" or ".mov" or ".mkv" or ".wmv" or ".flv" or ".webm";
        }

        /// <summary>
        /// Lazy depth-first, pre-order search. A matching element is yielded and its own children
        /// are still searched. A null root yields nothing, and the recursion depth equals the
        /// visual tree depth.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(System.Windows.DependencyObject? dep) 
            where T : System.Windows.DependencyObject
        {
            if (dep == null)
                yield break;

            for (var i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(dep, i);
                if (child is T t)
                    yield return t;

                foreach (var childOfChild in FindVisualChildren<T>(child))
                    yield return childOfChild;
            }
        }

        private void NavigationButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shows the view whose navigation button raised Checked after collapsing all three. If
            // any view cannot be found by name, nothing changes. A button with any other name
            // leaves all three collapsed.
            if (sender is System.Windows.Controls.RadioButton button)
            {
                // Hide all views first
                var processingView = FindName("ProcessingView") as System.Windows.Controls.Grid;
                var libraryView = FindName("LibraryView") as System.Windows.Controls.Grid;
                var settingsView = FindName("SettingsView") as System.Windows.Controls.ScrollViewer;

                if (processingView == null || libraryView == null || settingsView == null) return;

                processingView.Visibility = System.Windows.Visibility.Collapsed;
                libraryView.Visibility = System.Windows.Visibility.Collapsed;
                settingsView.Visibility = System.Windows.Visibility.Collapsed;
                
                // Show based on which button
                if (button.Name == "ProcessingNavButton")
                    processingView.Visibility = System.Windows.Visibility.Visible;
                else if (button.Name == "LibraryNavButton")
                    libraryView.Visibility = System.Windows.Visibility.Visible;
                else if (button.Name == "SettingsNavButton")
                    settingsView.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}

/*
 * Provides a WPF dialog that edits the extraction, output, frame size, overwrite and naming
 * settings of a batch of VideoJob objects in one step. The constructor keeps the caller's list and
 * fills the controls from the first job. The naming preview is refreshed once the window has
 * loaded and again whenever a naming control changes. Apply writes the same control values onto
 * every job in the list and closes with DialogResult true, while Cancel closes with false. Combo
 * box items are matched through their Tag strings, which must equal the stored setting text or
 * enum member name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ganimede.Models;
using Ganimede.Helpers;

namespace Ganimede.Windows
{
    /// <summary>
    /// Finestra di configurazione per lavori selezionati
    /// </summary>
    public partial class JobConfigWindow : Window
    {
        /// <summary>
        /// This is the caller's own list, not a copy; Apply mutates these jobs in place, so the
        /// caller sees the new settings through the same objects.
        /// </summary>
        private List<VideoJob> _selectedJobs;

        public JobConfigWindow(List<VideoJob> selectedJobs)
        {
            // Must run first so the named controls exist before any text is set or
            // LoadCurrentSettings reads them.
            InitializeComponent();

            _selectedJobs = selectedJobs;
            // A null list throws NullReferenceException here, so callers must pass a list, even an
            // empty one.
            SelectedJobsText.Text = $"{selectedJobs.Count} job selezionati";

            LoadCurrentSettings();
        }

        /// <summary>
        /// Imposta i radio buttons per la modalità di estrazione in sicurezza
        /// </summary>
        private void SetExtractionModeRadio(ExtractionMode mode)
        {
            // Each radio is looked up by name and skipped if absent; each found radio is set to
            // true or false, so only the one matching the mode ends up checked.
            if (FindName("ExtractionFullRadio") is System.Windows.Controls.RadioButton fullRadio)
                fullRadio.IsChecked = (mode == ExtractionMode.Full);
            if (FindName("ExtractionSingleRadio") is System.Windows.Controls.RadioButton singleRadio)
                singleRadio.IsChecked = (mode == ExtractionMode.SingleFrame);
            if (FindName("ExtractionAutoRadio") is System.Windows.Controls.RadioButton autoRadio)
                autoRadio.IsChecked = (mode == ExtractionMode.Auto);
        }

        /// <summary>
        /// Ottiene la modalità di estrazione selezionata in sicurezza
        /// </summary>
        private ExtractionMode GetSelectedExtractionMode()
        {
            // Single frame is checked first, then Auto; Full is the fallback whether its radio is
            // checked or no radio is found checked.
            if (FindName("ExtractionSingleRadio") is System.Windows.Controls.RadioButton singleRadio &&
                singleRadio.IsChecked == true)
                return ExtractionMode.SingleFrame;
            if (FindName("ExtractionAutoRadio") is System.Windows.Controls.RadioButton autoRadio &&
                autoRadio.IsChecked == true)
                return ExtractionMode.Auto;
            return ExtractionMode.Full;
        }

        /// <summary>
        /// Only the first job feeds the controls, so differing values on other selected jobs are
        /// not shown yet are overwritten on Apply; with an empty list the controls keep their XAML
        /// state and the combos fall back to index 0.
        /// </summary>
        private void LoadCurrentSettings()
        {
            // Carica impostazioni dal primo job come default
            var firstJob = _selectedJobs.FirstOrDefault();
            if (firstJob != null)
            {
                // Modalità di estrazione
                SetExtractionModeRadio(firstJob.ExtractionMode);

                // Output personalizzato
                if (!string.IsNullOrEmpty(firstJob.CustomOutputFolder))
                {
                    UseCustomOutputCheckBox.IsChecked = true;
                    CustomOutputTextBox.Text = firstJob.CustomOutputFolder;
                }
                // Copied unconditionally, unlike the folder, which only fills the text box when
                // set.
                CreateSubfolderCheckBox.IsChecked = firstJob.CustomCreateSubfolder;

                // Frame size
                if (!string.IsNullOrEmpty(firstJob.CustomFrameSize))
                {
                    UseCustomFrameSizeCheckBox.IsChecked = true;
                    // Items are matched by Tag string; when none matches, the selection stays null
                    // and the default below picks index 0.
                    foreach (System.Windows.Controls.ComboBoxItem item in CustomFrameSizeComboBox.Items)
                    {
                        if (item.Tag?.ToString() == firstJob.CustomFrameSize)
                        {
                            CustomFrameSizeComboBox.SelectedItem = item;
                            break;
                        }
                    }
                }

                // Overwrite mode
                if (firstJob.CustomOverwriteMode.HasValue)
                {
                    UseCustomOverwriteCheckBox.IsChecked = true;
                    foreach (System.Windows.Controls.ComboBoxItem item in CustomOverwriteComboBox.Items)
                    {
                        // The enum value's ToString gives its member name, so each item's Tag must
                        // hold that exact name to be selected.
                        if (item.Tag?.ToString() == firstJob.CustomOverwriteMode.Value.ToString())
                        {
                            CustomOverwriteComboBox.SelectedItem = item;
                            break;
                        }
                    }
                }

                // Naming pattern
                if (firstJob.CustomNamingPattern.HasValue)
                {
                    UseCustomNamingCheckBox.IsChecked = true;
                    foreach (System.Windows.Controls.ComboBoxItem item in CustomNamingComboBox.Items)
                    {
                        if (item.Tag?.ToString() == firstJob.CustomNamingPattern.Value.ToString())
                        {
                            CustomNamingComboBox.SelectedItem = item;
                            break;
                        }
                    }
                    // Falls back to "custom", the same prefix the preview and Apply use for a
                    // blank box.
                    CustomNamingPrefixTextBox.Text = firstJob.CustomPrefix ?? "custom";
                }
            }

            // Imposta valori di default
            if (CustomFrameSizeComboBox.SelectedItem == null)
                CustomFrameSizeComboBox.SelectedIndex = 0;
            // Ensures each combo has a selection, provided it has items, so the preview and Apply
            // find a ComboBoxItem even when the first job had no override.
            if (CustomOverwriteComboBox.SelectedItem == null)
                CustomOverwriteComboBox.SelectedIndex = 0;
            if (CustomNamingComboBox.SelectedItem == null)
                CustomNamingComboBox.SelectedIndex = 0;

            // Aggiorna preview con async per assicurarsi che i controlli siano completamente caricati
            Dispatcher.InvokeAsync(() => UpdateJobNamingPreview(), System.Windows.Threading.DispatcherPriority.Loaded);
        }



        /// <summary>
        /// Runs deferred at Loaded priority from LoadCurrentSettings and on every naming control
        /// change; those change events can fire while the window is still initializing, so it has
        /// to cope with controls not yet assigned.
        /// </summary>
        private void UpdateJobNamingPreview()
        {
            try
            {
                // A null field means initialization is still in progress; the deferred call from
                // LoadCurrentSettings fills the preview later.
                if (UseCustomNamingCheckBox == null ||
                    CustomNamingComboBox == null ||
                    CustomNamingPrefixTextBox == null ||
                    JobNamingPreviewText == null)
                    return;

                // All three must hold; an unchecked box, no selection, or a Tag that is not a
                // NamingPattern name all fall through to the default text.
                if (UseCustomNamingCheckBox.IsChecked == true &&
                    CustomNamingComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem selectedItem &&
                    Enum.TryParse<NamingPattern>(selectedItem.Tag?.ToString(), out var pattern))
                {
                    // Uses the first job's video name as the sample, or "Video1" when the list is
                    // empty or the name is null.
                    var sampleVideoName = _selectedJobs.FirstOrDefault()?.VideoName ?? "Video1";
                    var prefix = string.IsNullOrWhiteSpace(CustomNamingPrefixTextBox.Text) ? "custom" : CustomNamingPrefixTextBox.Text;
                    JobNamingPreviewText.Text = NamingHelper.GetPatternExample(pattern, sampleVideoName, prefix);
                }
                else
                {
                    // Fixed text shown when no custom naming applies.
                    JobNamingPreviewText.Text = "Video1_000001.png (default)";
                }
            }
            catch (Exception)
            {
                // Any exception from building the example leaves a fixed sample name instead of an
                // error.
                if (JobNamingPreviewText != null)
                    JobNamingPreviewText.Text = "Video1_000001.png";
            }
        }

        #region Event Handlers

        private void UseCustomOutputCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
        }

        private void UseCustomFrameSizeCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
        }

        private void UseCustomOverwriteCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the preview in step with the checkbox, as the two handlers below do for the
        /// pattern and prefix.
        /// </summary>
        private void UseCustomNamingCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            UpdateJobNamingPreview();
        }

        private void CustomNamingComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateJobNamingPreview();
        }

        private void CustomNamingPrefixTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateJobNamingPreview();
        }

        private void BrowseCustomOutputButton_Click(object sender, RoutedEventArgs e)
        {
            // The WinForms folder dialog is disposed by the using declaration when the method
            // returns.
            using var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Seleziona cartella di output personalizzata";
            dialog.ShowNewFolderButton = true;

            // Opens at the path already typed, if any.
            if (!string.IsNullOrEmpty(CustomOutputTextBox.Text))
            {
                dialog.SelectedPath = CustomOutputTextBox.Text;
            }

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only an OK result replaces the text; cancelling leaves it unchanged.
                CustomOutputTextBox.Text = dialog.SelectedPath;
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // The extraction mode is read once and reused for every job.
            try
            {
                // Ottiene la modalità di estrazione selezionata
                var selectedExtractionMode = GetSelectedExtractionMode();

                // Applica le impostazioni a tutti i job selezionati
                foreach (var job in _selectedJobs)
                {
                    // Modalità di estrazione
                    job.ExtractionMode = selectedExtractionMode;

                    // Output personalizzato
                    if (UseCustomOutputCheckBox.IsChecked == true)
                    {
                        job.CustomOutputFolder = CustomOutputTextBox.Text;
                        // An indeterminate (null) checkbox state counts as creating a subfolder.
                        job.CustomCreateSubfolder = CreateSubfolderCheckBox.IsChecked ?? true;

                        // Calcola il percorso finale in base alla modalità di estrazione
                        if (job.CustomCreateSubfolder && job.ExtractionMode != ExtractionMode.SingleFrame)
                        {
                            // For example, folder "out" and video "clip" give "out\clip";
                            // single-frame jobs, or jobs without subfolders, write straight into
                            // the chosen folder.
                            job.OutputFolder = System.IO.Path.Combine(job.CustomOutputFolder, job.VideoName);
                        }
                        else
                        {
                            job.OutputFolder = job.CustomOutputFolder;
                        }
                    }
                    else
                    {
                        // Only the custom folder is cleared here; OutputFolder keeps whatever
                        // value the job already had.
                        job.CustomOutputFolder = string.Empty;
                    }

                    // Frame size
                    if (UseCustomFrameSizeCheckBox.IsChecked == true &&
                        CustomFrameSizeComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem selectedFrameSize)
                    {
                        // An empty string means no custom size, matching the IsNullOrEmpty check
                        // used when loading.
                        job.CustomFrameSize = selectedFrameSize.Tag?.ToString() ?? string.Empty;
                    }
                    else
                    {
                        job.CustomFrameSize = string.Empty;
                    }

                    // Overwrite mode
                    if (UseCustomOverwriteCheckBox.IsChecked == true &&
                        CustomOverwriteComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem selectedOverwrite &&
                        Enum.TryParse<OverwriteMode>(selectedOverwrite.Tag?.ToString(), out var overwriteMode))
                    {
                        job.CustomOverwriteMode = overwriteMode;
                    }
                    else
                    {
                        // Null means no override, matching the HasValue check used when loading.
                        job.CustomOverwriteMode = null;
                    }

                    // Naming pattern
                    if (UseCustomNamingCheckBox.IsChecked == true &&
                        CustomNamingComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem selectedNaming &&
                        Enum.TryParse<NamingPattern>(selectedNaming.Tag?.ToString(), out var namingPattern))
                    {
                        job.CustomNamingPattern = namingPattern;
                        // Uses the same blank-to-"custom" rule as the preview, so the stored
                        // prefix matches what was shown.
                        job.CustomPrefix = string.IsNullOrWhiteSpace(CustomNamingPrefixTextBox.Text) ? "custom" : CustomNamingPrefixTextBox.Text;
                    }
                    else
                    {
                        job.CustomNamingPattern = null;
                        // Clearing both keeps pattern and prefix consistent when naming is not
                        // overridden.
                        job.CustomPrefix = string.Empty;
                    }
                }

                // Reached only if every job was updated; the ShowDialog caller reads true as
                // applied.
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                // If an exception occurs partway, jobs already processed keep their new settings
                // and the dialog stays open.
                MessageBox.Show($"Errore durante l'applicazione delle impostazioni: {ex.Message}", "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The jobs are left untouched; the caller reads false as cancelled.
            DialogResult = false;
            Close();
        }

        #endregion
    }
}

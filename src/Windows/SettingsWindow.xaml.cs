/*
 * Edits the application's persisted defaults stored in Settings.Default: output folder, subfolder
 * options, frame size, overwrite mode, extraction mode and file naming. The constructor fills the
 * controls from the settings, and the naming controls keep a live example name up to date. Save
 * writes every control back and persists them before closing with DialogResult true, while Cancel
 * closes without writing anything. Combo boxes are matched to settings through the string in each
 * item's Tag, which is also the value written back on save.
 */
using System;
using System.Windows;
using Ganimede.Helpers;
using Ganimede.Models;
using Ganimede.Properties;

namespace Ganimede.Windows
{
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
            LoadSettings();
        }

        /// <summary>
        /// Both lookup helpers resolve a control by name at run time with FindName and return null
        /// when the name is absent or the element has another type; callers below treat null as
        /// missing or unchecked.
        /// </summary>
        private System.Windows.Controls.RadioButton? GetDefaultModeRadio(string name)
        {
            return FindName(name) as System.Windows.Controls.RadioButton;
        }

        private System.Windows.Controls.CheckBox? GetCheckBox(string name)
        {
            return FindName(name) as System.Windows.Controls.CheckBox;
        }

        /// <summary>
        /// Runs once from the constructor, after InitializeComponent so the named controls exist.
        /// The naming pattern items are added in code here, so a second call would list each
        /// pattern twice.
        /// </summary>
        private void LoadSettings()
        {
            // Cartella output
            DefaultOutputTextBox.Text = Settings.Default.LastOutputFolder;

            // CreateSubfolder
            CreateSubfolderCheckBox.IsChecked = Settings.Default.CreateSubfolder;

            // SingleFrame UseSubfolder
            var singleFrameUseSubfolder = GetCheckBox("SingleFrameUseSubfolderCheckBox");
            // The check box is found by name, and this step is skipped when it is absent.
            if (singleFrameUseSubfolder != null)
                singleFrameUseSubfolder.IsChecked = Settings.Default.SingleFrameUseSubfolder;

            // Dimensione frame
            string frameSize = Settings.Default.FrameSize;
            // The stored string, such as "320,180", is compared with each item's Tag text. When
            // nothing matches, no item is selected and saving later uses the fallback in
            // SaveButton_Click.
            foreach (System.Windows.Controls.ComboBoxItem item in FrameSizeComboBox.Items)
            {
                if (item.Tag?.ToString() == frameSize)
                {
                    FrameSizeComboBox.SelectedItem = item;
                    break;
                }
            }

            // Modalità sovrascrittura
            string overwriteMode = Settings.Default.DefaultOverwriteMode;
            foreach (System.Windows.Controls.ComboBoxItem item in OverwriteModeComboBox.Items)
            {
                if (item.Tag?.ToString() == overwriteMode)
                {
                    OverwriteModeComboBox.SelectedItem = item;
                    break;
                }
            }

            // Modalità Estrazione
            switch (Settings.Default.DefaultExtractionMode)
            {
                case "Full":
                    GetDefaultModeRadio("DefaultModeFullRadio")!.IsChecked = true;
                    break;
                case "SingleFrame":
                    GetDefaultModeRadio("DefaultModeSingleRadio")!.IsChecked = true;
                    break;
                case "Auto":
                    GetDefaultModeRadio("DefaultModeAutoRadio")!.IsChecked = true;
                    break;
                // Any unknown stored value selects Full, the same value
                // GetSelectedDefaultExtractionMode returns when no radio is checked.
                default:
                    GetDefaultModeRadio("DefaultModeFullRadio")!.IsChecked = true;
                    break;
            }

            // Schema nomi file: one item per pattern, tagged with the member name that is saved.
            foreach (var pattern in Enum.GetValues<NamingPattern>())
            {
                var item = new System.Windows.Controls.ComboBoxItem
                {
                    Content = NamingHelper.GetPatternDescription(pattern),
                    Tag = pattern.ToString()
                };
                NamingPatternComboBox.Items.Add(item);
                // The stored name must equal the enum member name exactly; an unknown value leaves
                // no pattern selected.
                if (pattern.ToString() == Settings.Default.DefaultNamingPattern)
                    NamingPatternComboBox.SelectedItem = item;
            }
            CustomPrefixTextBox.Text = Settings.Default.DefaultCustomPrefix;
        }

        private void UpdateNamingPreview()
        {
            // With no selection, or a Tag that does not parse as NamingPattern, the previous
            // preview text stays as it was.
            if (NamingPatternComboBox.SelectedItem is System.Windows.Controls.ComboBoxItem item &&
                Enum.TryParse<NamingPattern>(item.Tag?.ToString(), out var pattern))
            {
                // A blank prefix is previewed as "custom", as in JobConfigWindow.
                var prefix = string.IsNullOrWhiteSpace(CustomPrefixTextBox.Text) ? "custom" : CustomPrefixTextBox.Text;
                NamingPreviewText.Text = NamingHelper.GetPatternExample(pattern, customPrefix: prefix);
            }
        }

        private string GetSelectedDefaultExtractionMode()
        {
            // Checked in order Single, then Auto, with Full otherwise; the returned strings match
            // the case labels in LoadSettings.
            if (GetDefaultModeRadio("DefaultModeSingleRadio")?.IsChecked == true)
                return "SingleFrame";
            if (GetDefaultModeRadio("DefaultModeAutoRadio")?.IsChecked == true)
                return "Auto";
            return "Full";
        }

        private bool GetSingleFrameUseSubfolder()
        {
            var checkBox = GetCheckBox("SingleFrameUseSubfolderCheckBox");
            // A missing check box or an indeterminate state counts as false.
            return checkBox?.IsChecked ?? false;
        }

        private void BrowseOutputButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the Windows Forms folder dialog, which is disposed at the end of the handler.
            using var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Seleziona cartella output predefinita";
            dialog.ShowNewFolderButton = true;

            if (!string.IsNullOrEmpty(DefaultOutputTextBox.Text))
            {
                // The dialog opens at the current text when there is any; cancelling leaves the
                // text unchanged.
                dialog.SelectedPath = DefaultOutputTextBox.Text;
            }

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DefaultOutputTextBox.Text = dialog.SelectedPath;
            }
        }

        private void NamingPatternComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            UpdateNamingPreview();
        }

        private void CustomPrefixTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdateNamingPreview();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Settings.Default.LastOutputFolder = DefaultOutputTextBox.Text;
                // A null IsChecked, which only a three-state check box produces, is saved as true.
                Settings.Default.CreateSubfolder = CreateSubfolderCheckBox.IsChecked ?? true;

                var frameItem = FrameSizeComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
                // Fallbacks for an unselected combo box are "320,180" for frame size, "Ask" for
                // overwrite mode and "VideoNameProgressive" for the naming pattern.
                Settings.Default.FrameSize = frameItem?.Tag?.ToString() ?? "320,180";

                var overwriteItem = OverwriteModeComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
                Settings.Default.DefaultOverwriteMode = overwriteItem?.Tag?.ToString() ?? "Ask";

                Settings.Default.DefaultExtractionMode = GetSelectedDefaultExtractionMode();
                Settings.Default.SingleFrameUseSubfolder = GetSingleFrameUseSubfolder();

                var namingItem = NamingPatternComboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
                Settings.Default.DefaultNamingPattern = namingItem?.Tag?.ToString() ?? "VideoNameProgressive";
                Settings.Default.DefaultCustomPrefix = CustomPrefixTextBox.Text;

                // Values are assigned to Settings.Default first and persisted together here. If
                // anything throws, the message box below reports it and the window stays open, but
                // the values already assigned stay in memory.
                Settings.Default.Save();
                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Errore durante il salvataggio: {ex.Message}", "Errore",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is written to Settings.Default on this path.
            DialogResult = false;
            Close();
        }
    }
}

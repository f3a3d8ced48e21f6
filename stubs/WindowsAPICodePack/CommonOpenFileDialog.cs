// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (not served here): the open dialog with the
// members QUALERIO uses, handing on to WPF's own dialogs (OpenFolderDialog for folders).
using System.Collections.Generic;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        /// <summary>
        /// The chosen folders or files.
        /// </summary>
        public IEnumerable<string> FileNames { get; private set; } = new string[0];

        public CommonFileDialogResult ShowDialog()
        {
            CommonItemDialog dialog = IsFolderPicker ? new OpenFolderDialog { Multiselect = Multiselect } : new OpenFileDialog { Multiselect = Multiselect };
            if (dialog.ShowDialog() != true)
            {
                return CommonFileDialogResult.Cancel;
            }
            FileNames = dialog is OpenFolderDialog folders ? folders.FolderNames : ((OpenFileDialog)dialog).FileNames;
            return CommonFileDialogResult.Ok;
        }
    }
}

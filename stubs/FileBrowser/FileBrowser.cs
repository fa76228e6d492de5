// Stand-in for the file browser asset (Crosstales.FB.FileBrowser): the open, folder and save
// dialogs and the open and save completion events. The dialogs are a host's window: a call here
// only keeps the pending dialog (stand-in-only IsDialogOpen, PendingDialog, PendingDirectory), and
// the person's choice comes back through the stand-in-only Answer(path) from the console of the
// start or a test. Answer reads (open) or writes (save) that file and raises the asset's event; a
// null or empty path is a cancelled dialog, answered "not selected".
// The instance is made on first use; the host drops it between scenes with the stand-in-only
// Reset().
using System;
using System.IO;
using UnityEngine;

namespace Crosstales.FB
{
    public delegate void OpenFilesComplete(bool selected, string singleFile, string[] files);

    public delegate void SaveFileComplete(bool selected, string file);

    public class FileBrowser
    {
        private static FileBrowser s_Instance;

        private string[] m_Extensions = new string[0];

        public static FileBrowser Instance => s_Instance ??= new FileBrowser();

        public event OpenFilesComplete OnOpenFilesComplete;

        public event SaveFileComplete OnSaveFileComplete;

        /// <summary>The bytes of the file the last open dialog chose (empty when it was cancelled).</summary>
        public byte[] CurrentOpenSingleFileData { get; set; }

        /// <summary>The bytes the next save dialog writes to the chosen file.</summary>
        public byte[] CurrentSaveFileData { get; set; }

        /// <summary>Stand-in only: whether a dialog waits for Answer.</summary>
        public bool IsDialogOpen => PendingDialog != null;

        /// <summary>Stand-in only: the dialog waiting for Answer: "open", "folder" or "save"; null when none.</summary>
        public string PendingDialog { get; private set; }

        /// <summary>Stand-in only: the folder the waiting dialog starts in (may be empty); a relative answer is taken from there.</summary>
        public string PendingDirectory { get; private set; }

        /// <summary>Stand-in only: forgets the instance, its listeners and any waiting dialog (between scenes).</summary>
        public static void Reset()
        {
            s_Instance = null;
        }

        public void OpenFilesAsync(string title, string directory, string defaultName, bool multiselect, params string[] extensions)
        {
            Open("open", directory, extensions);
        }

        public void OpenSingleFolderAsync()
        {
            Open("folder", null, null);
        }

        public void OpenFoldersAsync(bool multiselect)
        {
            Open("folder", null, null);
        }

        public void SaveFileAsync(string title, string directory, string defaultName, params string[] extensions)
        {
            Open("save", directory, extensions);
        }

        /// <summary>
        /// Stand-in only: the person's choice in the waiting dialog; null or empty cancels it.
        /// Open reads the file into CurrentOpenSingleFileData and raises OnOpenFilesComplete; save
        /// writes CurrentSaveFileData to the file (adding the first offered extension when the
        /// name has none) and raises OnSaveFileComplete; folder only closes the dialog.
        /// A file to open that does not exist, or a folder to save in that does not exist, throws
        /// and leaves the dialog waiting, as a dialog does not accept such a choice.
        /// </summary>
        public void Answer(string path)
        {
            string dialog = PendingDialog;
            if (dialog == null)
            {
                throw new InvalidOperationException("No file browser dialog is open.");
            }
            bool selected = !string.IsNullOrEmpty(path);
            string start = string.IsNullOrEmpty(PendingDirectory) ? Directory.GetCurrentDirectory() : PendingDirectory;
            string full = selected ? Path.GetFullPath(path, Path.GetFullPath(start)) : string.Empty;
            switch (dialog)
            {
                case "open":
                    byte[] data = selected ? File.ReadAllBytes(full) : new byte[0];
                    Close();
                    CurrentOpenSingleFileData = data;
                    OnOpenFilesComplete?.Invoke(selected, full, selected ? new[] { full } : new string[0]);
                    break;
                case "save":
                    if (selected)
                    {
                        if (Path.GetExtension(full).Length == 0 && m_Extensions.Length > 0)
                        {
                            full += "." + m_Extensions[0].TrimStart('.');
                        }
                        File.WriteAllBytes(full, CurrentSaveFileData ?? new byte[0]);
                    }
                    Close();
                    OnSaveFileComplete?.Invoke(selected, full);
                    break;
                default:
                    if (selected && !Directory.Exists(full))
                    {
                        throw new DirectoryNotFoundException("No folder at " + full);
                    }
                    Close();
                    break;
            }
        }

        private void Open(string dialog, string directory, string[] extensions)
        {
            if (PendingDialog != null)
            {
                Debug.LogWarning("File browser: a " + PendingDialog + " dialog is already open.");
                return;
            }
            PendingDialog = dialog;
            PendingDirectory = directory ?? string.Empty;
            m_Extensions = extensions ?? new string[0];
        }

        private void Close()
        {
            PendingDialog = null;
            PendingDirectory = null;
            m_Extensions = new string[0];
        }
    }
}

/*
 * Fills a ListView with one folder's contents. When not at the root it adds an up entry first,
 * then the subfolders sorted by full path, then the files matching a search pattern, also sorted.
 * Each item's ImageIndex comes from FileIcon, whose order must match the image list the caller
 * loads. Each item's Tag holds a FileType, which the dialogs read to choose between navigating
 * into the entry and picking it as a file. A folder carrying both the Directory and Temporary
 * attributes is listed as a storage card with the drive icon.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace NETCFFileDialog
{
    public class FileHelper
    {
        /// <summary>
        /// These values are used directly as image indexes, so their order must match the six
        /// images the dialogs add, from closefolder through upfolder.
        /// </summary>
        public enum FileIcon
        {
            fiClosedFolder,
            fiFile,
            fiDrive,
            fiNewFolder,
            fiOpenFolder,
            fiUpFolder
        };

        public enum FileType
        {
            ftFile,
            ftDirectory,
            ftStorageCard
        };


        /// <summary>
        /// This is the separator alone, for example "\", and serves as both the fallback folder and
        /// the topmost folder.
        /// </summary>
        public static string RootPath = Path.DirectorySeparatorChar.ToString();
        public static string GoBackText = "..";

        public static void ShowFolderContents(ListView list, ref string strPath, string strFilter)
        {
            list.Items.Clear();
            // A null or empty path is reset to the root. Because strPath is passed by ref, the
            // caller's field receives that value too.
            if (string.IsNullOrEmpty(strPath)) strPath = RootPath;

            // The comparison is exact and case-sensitive, so only the root string itself omits the
            // up entry that leads to the parent.
            if (String.Compare(strPath, RootPath) != 0)
            {
                ListViewItem item = new ListViewItem(GoBackText);
                item.ImageIndex = (int)FileIcon.fiUpFolder;
                item.Tag = FileHelper.FileType.ftDirectory;
                list.Items.Add(item);
            }

            // Directory
            string[] directories = Directory.GetDirectories(strPath);
            Array.Sort<string>(directories);
            
            foreach (string dir in directories)
            {
                ListViewItem item = new ListViewItem(Path.GetFileName(dir));
                // Only the storage-card and directory cases set an icon. An entry classed as
                // ftFile here keeps the list's default image.
                FileHelper.FileType type = GetFileType(dir);
                switch (type)
                {
                    case FileType.ftStorageCard:
                        item.ImageIndex = (int)FileIcon.fiDrive;
                        break;
                    case FileType.ftDirectory:
                        item.ImageIndex = (int)FileIcon.fiClosedFolder;
                        break;
                }
                item.Tag = type;
                list.Items.Add(item);
            }

            // File
            string[] filenames = Directory.GetFiles(strPath, strFilter);
            Array.Sort<string>(filenames);

            foreach (string filename in filenames)
            {
                ListViewItem item = new ListViewItem(Path.GetFileName(filename));
                item.ImageIndex = (int)FileIcon.fiFile;
                item.Tag = FileType.ftFile;
                list.Items.Add(item);
            }
        }

        /// <summary>
        /// The combined flag is tested first because a storage card also has Directory set and
        /// would otherwise be classed as a plain folder.
        /// </summary>
        private static FileType GetFileType(string filepath)
        {
            FileInfo info = new FileInfo(filepath);
            if((info.Attributes & (FileAttributes.Directory | FileAttributes.Temporary))
                == (FileAttributes.Directory | FileAttributes.Temporary))
                return FileType.ftStorageCard;

            if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                return FileType.ftDirectory;

            return FileType.ftFile;
        }
    }

}

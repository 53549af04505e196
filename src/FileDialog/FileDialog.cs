/*
 * Gives file dialogs one property surface over a hidden Form. Each public property forwards to an
 * abstract get/set pair that a subclass implements against its own form, while ShowDialog and
 * Title act on the protected DialogForm field directly. A subclass must assign DialogForm in its
 * constructor. Until it does, ShowDialog returns DialogResult.None, and Title reads as empty and
 * ignores writes. FilterEntry pairs a display title with a search pattern for the filter list, and
 * its ToString returns GetTitle() so a combo box shows the title.
 */
using System.Windows.Forms;
using System.IO;
using Microsoft.WindowsCE.Forms;

namespace NETCFFileDialog
{
    public abstract class FileDialog
    {
        /// <summary>
        /// Set by the subclass constructor. ShowDialog and Title check it for null before touching
        /// it.
        /// </summary>
        protected Form DialogForm;

        public FileDialog()
        {
        }

        public DialogResult ShowDialog()
        {
            if (this.DialogForm == null)
                return DialogResult.None;

            return this.DialogForm.ShowDialog();
        }

        public string FileName
        {
            // Path.Combine joins the folder and the name, so \Temp and a.txt give \Temp\a.txt. A
            // rooted name replaces the folder entirely.
            get { return Path.Combine(GetFilePath(), GetFileName()); }
            set
            {
                // Splits a full path into its two halves: \Temp\a.txt stores folder \Temp and name
                // a.txt.
                SetFilePath(Path.GetDirectoryName(value));
                SetFileName(Path.GetFileName(value));
            }
        }

        public string InitialDir
        {
            // Uses the same storage as the folder half of FileName, so setting one overwrites the
            // other.
            get { return GetFilePath(); }
            set { SetFilePath(value); }
        }

        public string Filter
        {
            get { return GetFilter(); }
            set { SetFilter(value); }
        }

        public int FilterIndex
        {
            get { return GetFilterIndex(); }
            set { SetFilterIndex(value); }
        }

        public string Title
        {
            get { return this.DialogForm == null ? string.Empty : this.DialogForm.Text; }
            set
            { 
                if (this.DialogForm != null)  
                    this.DialogForm.Text = value;
            }
        }

        public bool DoubleClickActivation
        {
            get { return GetDoubleClickActivation(); }
            set { SetDoubleClickActivation(value); }
        }

        public bool PathMustExist
        {
            get { return GetPathMustExist(); }
            set { SetPathMustExist(value); }
        }

        #region Abstract Method

        public abstract string GetFileName();
        public abstract void SetFileName(string FileName);
        public abstract string GetFilePath();
        public abstract void SetFilePath(string FilePath);
        public abstract string GetFilter();
        public abstract void SetFilter(string Filter);
        public abstract int GetFilterIndex();
        public abstract void SetFilterIndex(int FilterIndex);
        public abstract bool GetDoubleClickActivation();
        public abstract void SetDoubleClickActivation(bool Activation);
        public abstract bool GetPathMustExist();
        public abstract void SetPathMustExist(bool Exist);

        #endregion
    }
}

#region FilterEntry class

internal sealed partial class FilterEntry
{
    private string _title = string.Empty;
    private string _filter = string.Empty;

    public FilterEntry() { }
    public FilterEntry(string Title, string Filter)
    {
        _title = Title;
        _filter = Filter;
    }

    public override string ToString()
    {
        return GetTitle();
    }
}
#endregion

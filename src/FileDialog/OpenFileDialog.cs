/*
 * Binds the abstract FileDialog to an OpenDialog form. The constructor creates the form, hands it
 * to the base as DialogForm so ShowDialog and Title work, and sets the default checks. Each
 * override then reads or writes the matching form property, and FileMustExist adds a pair the base
 * does not declare. Values set on this object before ShowDialog reach the form before its Load
 * handler lists the folder.
 */
namespace NETCFFileDialog
{
    public class OpenFileDialog : FileDialog
    {
        #region Member Variables
        private OpenDialog form;
        #endregion

        #region Constructor
        public OpenFileDialog() : base()
        {
            form = new OpenDialog();
            // This must happen before Title is set, because the base Title setter ignores writes
            // while DialogForm is null.
            DialogForm = form;

            Title = "Open";

            // default
            PathMustExist = true;
            FileMustExist = true;
        }
        #endregion

        #region Member Properties
        public bool FileMustExist
        {
            get { return GetFileMustExist(); }
            set { SetFileMustExist(value); }
        }
        #endregion

        #region Overridable abstract methods
        public override string GetFileName()
        {
            return form.FileName;
        }

        public override void SetFileName(string FileName)
        {
            form.FileName = FileName;
        }

        public override string GetFilePath()
        {
            return form.FilePath;
        }

        public override void SetFilePath(string FilePath)
        {
            form.FilePath = FilePath;
        }

        /// <summary>
        /// Returns the selected filter's title, not the pattern string that was given to SetFilter.
        /// </summary>
        public override string GetFilter()
        {
            return form.Filter;
        }

        public override void SetFilter(string Filter)
        {
            // Appends entries and selects the first one, which immediately lists the current
            // folder with that pattern.
            form.Filter = Filter;
        }

        public override int GetFilterIndex()
        {
            return form.FilterIndex;
        }

        public override void SetFilterIndex(int FilterIndex)
        {
            form.FilterIndex = FilterIndex;
        }

        public override bool GetDoubleClickActivation()
        {
            return form.DoubleClickActivate;
        }

        public override void SetDoubleClickActivation(bool Activation)
        {
            form.DoubleClickActivate = Activation;
        }

        public bool GetFileMustExist()
        {
            return form.FileMustExist;
        }

        public void SetFileMustExist(bool Exist)
        {
            form.FileMustExist = Exist;
        }

        public override bool GetPathMustExist()
        {
            return form.PathMustExist;
        }

        public override void SetPathMustExist(bool Exist)
        {
            form.PathMustExist = Exist;
        }


        #endregion
    }
}

/*
 * Adapts a save dialog form to the FileDialog base. The constructor creates one SaveDialog,
 * registers it as DialogForm and then sets defaults. Every accessor reads or writes that same form
 * object, so the values live only on the form.
 */
namespace NETCFFileDialog
{
	/// <summary>
	/// Summary description for SaveFileDialog.
	/// </summary>
	public class SaveFileDialog : FileDialog
	{
		SaveDialog FDlg;

		public SaveFileDialog()
		{
			// FDlg must be assigned before anything below runs, because the overrides and the
			// OverwritePrompt setter all dereference it.
			FDlg = new SaveDialog();
			DialogForm = FDlg;

			// These defaults are applied only after DialogForm is set, and callers can replace
			// them afterwards.
			Title = "Save As";
			PathMustExist = true;
			OverwritePrompt = true;
		}

		/// <summary>
		/// Property form of GetOverwritePrompt and SetOverwritePrompt, which both delegate to FDlg.
		/// </summary>
		public bool OverwritePrompt
		{
			get
			{
				return GetOverwritePrompt();
			}

			set
			{
				SetOverwritePrompt(value);
			}
		}

		public string DefaultExt
		{
			get
			{
				return GetDefaultExt();
			}

			set
			{
				SetDefaultExt(value);
			}
		}


		public override string GetFileName()
		{
			return FDlg.FileName;
		}

		/// <summary>
		/// Writes straight to the form, with no validation or normalization here.
		/// </summary>
		public override void SetFileName(string FileName)
		{
			FDlg.FileName = FileName;
		}

		public override string GetFilePath()
		{
			return FDlg.FilePath;
		}

		public override void SetFilePath(string FilePath)
		{
			FDlg.FilePath = FilePath;
		}

		public override string GetFilter()
		{
			return FDlg.Filter;
		}

		public override void SetFilter(string Filter)
		{
			FDlg.Filter = Filter;
		}

		public override int GetFilterIndex()
		{
			return FDlg.FilterIndex;
		}

		public override void SetFilterIndex(int FilterIndex)
		{
			FDlg.FilterIndex = FilterIndex;
		}

		public override bool GetDoubleClickActivation()
		{
			return FDlg.DoubleClickActivate;
		}

		public override void SetDoubleClickActivation(bool Activation)
		{
			FDlg.DoubleClickActivate = Activation;
		}


		public override bool GetPathMustExist()
		{
			return FDlg.PathMustExist;
		}

		public override void SetPathMustExist(bool Exist)
		{
			FDlg.PathMustExist = Exist;
		}


		public bool GetOverwritePrompt()
		{
			return FDlg.OverwritePrompt;
		}

		public void SetOverwritePrompt(bool Prompt)
		{
			FDlg.OverwritePrompt = Prompt;
		}


		public string GetDefaultExt()
		{
			return FDlg.DefaultExt;
		}

		public void SetDefaultExt(string DefaultExt)
		{
			FDlg.DefaultExt = DefaultExt;
		}
	}
}

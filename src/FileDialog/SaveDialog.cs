/*
 * Implements the save-file form, laid out like the open form with a folder list, a name box and a
 * filter combo. OpenFolder guards against reentry and calls RefreshFolder, which detaches the list
 * handlers, repopulates the list through FileHelper.ShowFolderContents and reattaches them. Save
 * navigates to a typed existing path, or else appends DefaultExt to a name without an extension,
 * asks before overwriting, and checks that the folder exists before closing with OK. Unlike the
 * open form, a selection change in single-tap mode is also forwarded to the activation handler.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Microsoft.WindowsCE.Forms;

namespace NETCFFileDialog
{
    public class SaveDialog : Form
    {
        #region UI Component

        private IContainer components;
        private MainMenu menu1;
        private MenuItem menuItemSave;
        private MenuItem menuItemCancel;
        private Panel panel1;
        private TextBox textBoxFileName;
        private Label label2;
        private ListView listView1;
        private ImageList imageList1;
        private ComboBox comboBoxFilter;
        private Label label1;
        private ColumnHeader columnHeaderFileName;
        private Label labelCurrentFolder;
        InputPanel panelIP;

        #endregion

        /// <summary>
        /// Set while OpenFolder runs. A nested call during the rebuild returns immediately.
        /// </summary>
        private bool _bLocking = false;
        private string _strCurrentFolder = string.Empty;
        private string _strCurrentFilter = "*.*";
        /// <summary>
        /// Raised just before navigating into a folder and lowered when RefreshFolder finishes.
        /// While it is set, activations are ignored.
        /// </summary>
        private bool _bClosing = false;
        private bool _bPathExist = true;
        /// <summary>
        /// When true, Save asks before replacing a file that already exists. It is on by default.
        /// </summary>
        private bool _bOverwritePrompt = true;
        /// <summary>
        /// Appended verbatim to a name that has no extension, so it must carry its own dot: ".txt"
        /// turns report into report.txt.
        /// </summary>
        private string _strDefaultExt = string.Empty;

        #region Constructor

        public SaveDialog()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveDialog));

            this.menu1 = new MainMenu();
            this.menuItemSave = new MenuItem();
            this.menuItemCancel = new MenuItem();
            this.panel1 = new Panel();
            this.comboBoxFilter = new ComboBox();
            this.label1 = new Label();
            this.textBoxFileName = new TextBox();
            this.label2 = new Label();
            this.listView1 = new ListView();
            this.columnHeaderFileName = new ColumnHeader();
            this.imageList1 = new ImageList();
            this.labelCurrentFolder = new Label();
            this.panelIP = new InputPanel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            //
            // menu1
            //
            this.menu1.MenuItems.Add(this.menuItemSave);
            this.menu1.MenuItems.Add(this.menuItemCancel);

            //
            // menuItemSave
            //
            this.menuItemSave.Text = "Save";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            //
            // menuItemCancel
            //
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.comboBoxFilter);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.textBoxFileName);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 199);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 69);

            //
            // comboBoxFilter
            //
            this.comboBoxFilter.Location = new System.Drawing.Point(37, 45);
            this.comboBoxFilter.Name = "comboBoxFilter";
            this.comboBoxFilter.Size = new System.Drawing.Size(203, 22);
            this.comboBoxFilter.TabIndex = 2;
            this.comboBoxFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilter_SelectedIndexChanged);

            //
            // label1
            //
            this.label1.BackColor = System.Drawing.SystemColors.Control;
            this.label1.Location = new System.Drawing.Point(0, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(36, 20);
            this.label1.Text = "Type";

            //
            // textBoxFileName
            //
            this.textBoxFileName.Location = new System.Drawing.Point(0, 18);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new System.Drawing.Size(240, 21);
            this.textBoxFileName.TabIndex = 0;

            //
            // label2
            //
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Location = new System.Drawing.Point(0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "File Name";

            //
            // listView1
            //
            this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listView1.Columns.Add(this.columnHeaderFileName);
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView1.Location = new System.Drawing.Point(0, 17);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(240, 182);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 1;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);

            //
            // columnHeaderFileName
            //
            this.columnHeaderFileName.Text = "File";
            this.columnHeaderFileName.Width = 60;
            //
            // imageList1
            //
            this.imageList1.Images.Clear();
            this.imageList1.Images.Add(((Image)(resources.GetObject("closefolder"))));
            this.imageList1.Images.Add(((Image)(resources.GetObject("file"))));
            this.imageList1.Images.Add(((Image)(resources.GetObject("drive"))));
            this.imageList1.Images.Add(((Image)(resources.GetObject("newfolder"))));
            this.imageList1.Images.Add(((Image)(resources.GetObject("openfolder"))));
            this.imageList1.Images.Add(((Image)(resources.GetObject("upfolder"))));

            //
            // labelCurrentFolder
            //
            this.labelCurrentFolder.BackColor = System.Drawing.SystemColors.Control;
            this.labelCurrentFolder.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelCurrentFolder.Location = new System.Drawing.Point(0, 0);
            this.labelCurrentFolder.Name = "labelCurrentFolder";
            this.labelCurrentFolder.Size = new System.Drawing.Size(240, 17);
            this.labelCurrentFolder.Text = "Current Folder Name";

            //
            // panelIP
            //
            this.panelIP.EnabledChanged += new System.EventHandler(this.panelIP_EnabledChanged);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.labelCurrentFolder);
            this.Controls.Add(this.panel1);
            this.Menu = this.menu1;
            this.MinimizeBox = false;

            this.Name = "SaveDialog";

            this.Text = "SaveDialog";
            this.Load += new System.EventHandler(this.SaveDialog_Load);
            this.Resize += new System.EventHandler(this.SaveDialog_Resize);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Member Properties

        public string FileName
        {
            get { return textBoxFileName.Text; }
            set { textBoxFileName.Text = value; }
        }

        /// <summary>
        /// Read when the form loads. Changing it afterwards does not refresh the list by itself.
        /// </summary>
        public string FilePath
        {
            get { return _strCurrentFolder; }
            set { _strCurrentFolder = value; }
        }

        public string Filter
        {
            get { return Convert.ToString(comboBoxFilter.SelectedItem); }
            set
            {
                // Each title is followed by its pattern: "Text|*.txt|All|*.*" yields two entries.
                // A lone final title gets no pattern, and commas in patterns become semicolons.
                string[] items = value.Split('|');
                int iCount = items.Length;

                FilterEntry filter;
                for (int i = 0; i < iCount; i += 2)
                {
                    filter = new FilterEntry();
                    filter.SetTitle(items[i]);
                    if (i + 1 < iCount)
                        filter.SetFilter(items[i + 1].Replace(',', ';'));

                    comboBoxFilter.Items.Add(filter);
                }

                // Selecting the first entry raises SelectedIndexChanged, which applies that
                // pattern and relists the folder.
                if (comboBoxFilter.Items.Count > 0)
                    FilterIndex = 0;
            }
        }

        public int FilterIndex
        {
            get { return comboBoxFilter.SelectedIndex; }
            set { comboBoxFilter.SelectedIndex = value; }
        }

        public bool DoubleClickActivate
        {
            // This setting also decides whether listView1_SelectedIndexChanged forwards taps to
            // the activation handler.
            get { return listView1.Activation == ItemActivation.TwoClick; }
            set
            {
                listView1.Activation = value ? ItemActivation.TwoClick : ItemActivation.OneClick;
            }
        }

        public bool PathMustExist
        {
            get { return _bPathExist; }
            set { _bPathExist = value; }
        }

        public bool OverwritePrompt
        {
            get { return _bOverwritePrompt; }
            set { _bOverwritePrompt = value; }
        }

        public string DefaultExt
        {
            get { return _strDefaultExt; }
            set { _strDefaultExt = value; }
        }
        #endregion

        #region EventHandler - UI Event

        /// <summary>
        /// In single-tap mode this handler is reached both from ItemActivate and from
        /// listView1_SelectedIndexChanged.
        /// </summary>
        private void listView1_ItemActivate(object sender, EventArgs e)
        {
            // When the list views' Activation is set to OneClick, the selction event is triggered
            // twice - once on deselect when the list is rebuilt on navigation into a directory, once on
            // selection. We will guard against this by throwing away the deselct event 
            if (_bClosing)
                return;

            ListView list = sender as ListView;
            if (list != null && list.SelectedIndices.Count > 0)
            {
                ListViewItem item = list.Items[list.SelectedIndices[0]];
                string strName = item.Text;
                // Every entry except a file, including the up entry and storage cards, leads to
                // navigation.
                if ((FileHelper.FileType)item.Tag != FileHelper.FileType.ftFile)
                {
                    // \Temp\Sub loses "\Sub" and becomes \Temp. From \Temp the length 5 - 4 - 1 =
                    // 0 leaves an empty string, which the listing then treats as the root.
                    if (String.Compare(strName, FileHelper.GoBackText, true) == 0)
                        // remove the last path component (i.e. remove trailing "\xxx")
                        _strCurrentFolder = _strCurrentFolder.Substring(0, _strCurrentFolder.Length - Path.GetFileName(_strCurrentFolder).Length - 1);
                    else
                        _strCurrentFolder = Path.Combine(_strCurrentFolder, strName);
                    _bClosing = true;
                    OpenFolder();
                }
                else
                {
                    // A file tap fills the name box but does not save; the Save menu does that.
                    textBoxFileName.Text = strName;
                }
            }

        }

        /// <summary>
        /// The finally block restores the lock flag and the default cursor even if reading the
        /// folder throws.
        /// </summary>
        private void OpenFolder()
        {
            if (_bLocking) return;
            _bLocking = true;

            try
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                RefreshFolder();
            }
            finally
            {
                _bLocking = false;
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// SelectedIndexChanged is detached as well, because in this form it forwards to activation
        /// and clearing the list would otherwise feed it.
        /// </summary>
        private void RefreshFolder()
        {
            listView1.SuspendLayout();
            listView1.ItemActivate -= new System.EventHandler(this.listView1_ItemActivate);
            listView1.SelectedIndexChanged -= new System.EventHandler(this.listView1_SelectedIndexChanged);

            FileHelper.ShowFolderContents(listView1, ref _strCurrentFolder, _strCurrentFilter);
            listView1.Columns[0].Width = listView1.Width - 5;
            labelCurrentFolder.Text = _strCurrentFolder;

            listView1.ResumeLayout();
            listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            _bClosing = false;
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            // A blank name makes Save do nothing.
            if (string.IsNullOrEmpty(textBoxFileName.Text))
                return;

            // An existing full file path is split into folder and name and the list reloads.
            // Execution then falls through to the overwrite prompt for that same file.
            if (File.Exists(textBoxFileName.Text))
            {
                _strCurrentFolder = Path.GetDirectoryName(textBoxFileName.Text);
                textBoxFileName.Text = Path.GetFileName(textBoxFileName.Text);
                OpenFolder();
            }
            else if (Directory.Exists(textBoxFileName.Text))
            {
                // Typing an existing folder navigates to it and keeps the dialog open.
                _strCurrentFolder = textBoxFileName.Text;
                textBoxFileName.Text = string.Empty;
                OpenFolder();
                return;
            }

            // With DefaultExt ".txt", the name report becomes report.txt, while a name that
            // already has any extension is left unchanged.
            if (string.IsNullOrEmpty(Path.GetExtension(textBoxFileName.Text)))
            {
                textBoxFileName.Text += DefaultExt;
            }

            // The prompt defaults to No (Button2). Answering No returns and keeps the dialog open.
            if (OverwritePrompt && File.Exists(Path.Combine(_strCurrentFolder, textBoxFileName.Text)))
            {
                if (MessageBox.Show("File already exist. Do you want to overwrite this file?", string.Empty
                        , MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                    == DialogResult.No)
                    return;
            }

            // Only the folder is required to exist, since the file being saved may be absent.
            if (PathMustExist && !Directory.Exists(_strCurrentFolder))
            {
                MessageBox.Show("Specified path does not exist.", "Open Dialog"
                    , MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            // ShowDialog returns OK, after which the caller reads FilePath and FileName.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void SaveDialog_Load(object sender, EventArgs e)
        {
            // The first listing happens here, from the FilePath set before ShowDialog or from the
            // root when it is empty.
            OpenFolder();
        }

        private void comboBoxFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item is one of the FilterEntry objects that the Filter setter added.
            _strCurrentFilter = (comboBoxFilter.SelectedItem as FilterEntry).GetFilter();
            OpenFolder();
        }

        private void SaveDialog_Resize(object sender, EventArgs e)
        {
            textBoxFileName.Width = this.Width;
            // Keeps the combo's left edge beside the Type label while stretching it to the form
            // width.
            comboBoxFilter.Width = this.Width - comboBoxFilter.Left;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Called when main view is tapped
            if (DoubleClickActivate == false)
                listView1_ItemActivate(sender, e);
        }

        private void panelIP_EnabledChanged(object sender, EventArgs e)
        {
            // Adds the input panel's height to the bottom panel while it is shown and removes it
            // again when hidden, so the name box stays above the keyboard.
            if (panelIP.Enabled)
            {
                panel1.Height += panelIP.Bounds.Height;
            }
            else
            {
                panel1.Height -= panelIP.Bounds.Height;
            }
        }

        #endregion
    }
}

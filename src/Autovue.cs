/*
 * A Windows Forms control panel that drives one CJVueAppLib instance from buttons and text boxes.
 * The openAutovue button creates the library, copies the Properties fields into a dictionary and
 * initializes it; the other action buttons first check that the library exists and reports
 * activated, then pass their text box contents on. updateNotifications and updateWindowID are
 * public entry points that move calls from other threads onto the UI thread before touching
 * controls. eventTypesFlag mirrors the two event check boxes and is sent to the library when
 * either changes. The text box values are written to a temp file on Dispose and read back in the
 * constructor.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;

namespace DotNetDemoApp
{
    public class Autovue : Form
    {
		// Declare Delegates to handle Cross Thread calls
		private delegate void updateNotificationsCallback(string szMessage);
		private delegate void updateWindowsIDsCallback(string windowID);

	    private IContainer components = null;
        /// <summary>
        /// Null means no library session. Action handlers test this and isAutovueActivated before
        /// every call.
        /// </summary>
        private CJVueAppLib JVueAppLib = null;
        /// <summary>
        /// Holds the result of the last InitAutovue; on false the library reference is dropped.
        /// </summary>
        private bool CreateOK = false;
        /// <summary>
        /// Bit 0x01 is file events and 0x02 is markup events. For example, with both checked the
        /// value is 0x03, and unchecking markup gives 0x03 &amp; 0x0D = 0x01.
        /// </summary>
        private int eventTypesFlag=0;
	    private System.Windows.Forms.GroupBox PropertiesGroupBox;
	    private System.Windows.Forms.Label DDInstalDirLabel;
	    private System.Windows.Forms.TextBox DDInstalDirEdit;
	    private System.Windows.Forms.TextBox VerboseEdit;
	    private System.Windows.Forms.Label VerboseLabel;
	    private System.Windows.Forms.TextBox JSONRPCPortEdit;
	    private System.Windows.Forms.Label JSONRPCPortLabel;
	    private System.Windows.Forms.Button openAutovueButton;
	    private System.Windows.Forms.Button setFileButton;
	    private System.Windows.Forms.TextBox setFileEdit;
	    private System.Windows.Forms.Button openMarkupButton;
	    private System.Windows.Forms.TextBox openMarkupEdit;
	    private System.Windows.Forms.Button printFileButton;
	    private System.Windows.Forms.TextBox printFileEdit;
	    private System.Windows.Forms.Button invokeActionButton;
	    private System.Windows.Forms.TextBox invokeActionEdit;
	    private System.Windows.Forms.Button closeDocumentButton;
	    private System.Windows.Forms.Button closeAutovueButton;
	    private System.Windows.Forms.Button terminateButton;
	    private System.Windows.Forms.Button exitButton;
	    private Dictionary<string, string> JVueProperties;
	    /// <summary>
	    /// Created once in the constructor and reused by every Invoke, so no delegate is allocated
	    /// per message.
	    /// </summary>
	    private updateNotificationsCallback updateNotificationsMethod;
	    private updateWindowsIDsCallback updateWindowIDMethod;
        private System.Windows.Forms.CheckBox JavaConsoleCheckBox;
        private System.Windows.Forms.Label WindowIDLabel;
        private System.Windows.Forms.ComboBox WindowIDComboBox;
        private System.Windows.Forms.CheckBox FileEventsCheckBox;
        private System.Windows.Forms.CheckBox MarkupEventsCheckBox;
        private System.Windows.Forms.ListBox notificationListBox;
        private System.Windows.Forms.Button clearNotificationsButton;


        /// <summary>
        /// Runs whether disposing is true or false. Any live session is terminated first, then the
        /// field values are cached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (JVueAppLib != null)
            {
                JVueAppLib.terminate();
                JVueAppLib = null;
            }
            // cache the properties to be pre-loaded the next time we run this application
            cacheProperties();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with their default texts, which restoreProperties may overwrite
        /// later. The event check boxes are wired to Click, while the Java console box uses
        /// CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Autovue));
            this.PropertiesGroupBox = new System.Windows.Forms.GroupBox();
            this.JavaConsoleCheckBox = new System.Windows.Forms.CheckBox();
            this.VerboseEdit = new System.Windows.Forms.TextBox();
            this.VerboseLabel = new System.Windows.Forms.Label();
            this.JSONRPCPortEdit = new System.Windows.Forms.TextBox();
            this.JSONRPCPortLabel = new System.Windows.Forms.Label();
            this.DDInstalDirEdit = new System.Windows.Forms.TextBox();
            this.DDInstalDirLabel = new System.Windows.Forms.Label();
            this.openAutovueButton = new System.Windows.Forms.Button();
            this.setFileButton = new System.Windows.Forms.Button();
            this.setFileEdit = new System.Windows.Forms.TextBox();
            this.openMarkupButton = new System.Windows.Forms.Button();
            this.openMarkupEdit = new System.Windows.Forms.TextBox();
            this.printFileButton = new System.Windows.Forms.Button();
            this.printFileEdit = new System.Windows.Forms.TextBox();
            this.invokeActionButton = new System.Windows.Forms.Button();
            this.invokeActionEdit = new System.Windows.Forms.TextBox();
            this.closeDocumentButton = new System.Windows.Forms.Button();
            this.closeAutovueButton = new System.Windows.Forms.Button();
            this.terminateButton = new System.Windows.Forms.Button();
            this.exitButton = new System.Windows.Forms.Button();
            this.WindowIDLabel = new System.Windows.Forms.Label();
            this.WindowIDComboBox = new System.Windows.Forms.ComboBox();
            this.FileEventsCheckBox = new System.Windows.Forms.CheckBox();
            this.MarkupEventsCheckBox = new System.Windows.Forms.CheckBox();
            this.notificationListBox = new System.Windows.Forms.ListBox();
            this.clearNotificationsButton = new System.Windows.Forms.Button();
            this.PropertiesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // PropertiesGroupBox
            // 
            this.PropertiesGroupBox.Controls.Add(this.JavaConsoleCheckBox);
            this.PropertiesGroupBox.Controls.Add(this.VerboseEdit);
            this.PropertiesGroupBox.Controls.Add(this.VerboseLabel);
            this.PropertiesGroupBox.Controls.Add(this.JSONRPCPortEdit);
            this.PropertiesGroupBox.Controls.Add(this.JSONRPCPortLabel);
            this.PropertiesGroupBox.Controls.Add(this.DDInstalDirEdit);
            this.PropertiesGroupBox.Controls.Add(this.DDInstalDirLabel);
            this.PropertiesGroupBox.Location = new System.Drawing.Point(18, 12);
            this.PropertiesGroupBox.Name = "PropertiesGroupBox";
            this.PropertiesGroupBox.Size = new System.Drawing.Size(524, 162);
            this.PropertiesGroupBox.TabIndex = 0;
            this.PropertiesGroupBox.TabStop = false;
            this.PropertiesGroupBox.Text = "Properties";
            // 
            // JavaConsoleCheckBox
            // 
            this.JavaConsoleCheckBox.AutoSize = true;
            this.JavaConsoleCheckBox.Location = new System.Drawing.Point(21, 126);
            this.JavaConsoleCheckBox.Name = "JavaConsoleCheckBox";
            this.JavaConsoleCheckBox.Size = new System.Drawing.Size(90, 17);
            this.JavaConsoleCheckBox.TabIndex = 8;
            this.JavaConsoleCheckBox.Text = "Java Console";
            this.JavaConsoleCheckBox.UseVisualStyleBackColor = true;
            this.JavaConsoleCheckBox.CheckedChanged += new System.EventHandler(this.JavaConsoleCheckBoxClick);
            // 
            // VerboseEdit
            // 
            this.VerboseEdit.Location = new System.Drawing.Point(140, 99);
            this.VerboseEdit.Name = "VerboseEdit";
            this.VerboseEdit.Size = new System.Drawing.Size(100, 20);
            this.VerboseEdit.TabIndex = 7;
            this.VerboseEdit.Text = "DEBUG";
            // 
            // VerboseLabel
            // 
            this.VerboseLabel.AutoSize = true;
            this.VerboseLabel.Location = new System.Drawing.Point(18, 99);
            this.VerboseLabel.Name = "VerboseLabel";
            this.VerboseLabel.Size = new System.Drawing.Size(49, 13);
            this.VerboseLabel.TabIndex = 6;
            this.VerboseLabel.Text = "Verbose:";
            // 
            // JSONRPCPortEdit
            // 
            this.JSONRPCPortEdit.Location = new System.Drawing.Point(140, 69);
            this.JSONRPCPortEdit.Name = "JSONRPCPortEdit";
            this.JSONRPCPortEdit.Size = new System.Drawing.Size(100, 20);
            this.JSONRPCPortEdit.TabIndex = 5;
            this.JSONRPCPortEdit.Text = "8888";
            // 
            // JSONRPCPortLabel
            // 
            this.JSONRPCPortLabel.AutoSize = true;
            this.JSONRPCPortLabel.Location = new System.Drawing.Point(18, 69);
            this.JSONRPCPortLabel.Name = "JSONRPCPortLabel";
            this.JSONRPCPortLabel.Size = new System.Drawing.Size(82, 13);
            this.JSONRPCPortLabel.TabIndex = 4;
            this.JSONRPCPortLabel.Text = "JSONRPC Port:";
            // 
            // DDInstalDirEdit
            // 
            this.DDInstalDirEdit.Location = new System.Drawing.Point(140, 21);
            this.DDInstalDirEdit.Name = "DDInstalDirEdit";
            this.DDInstalDirEdit.Size = new System.Drawing.Size(327, 20);
            this.DDInstalDirEdit.TabIndex = 1;
            this.DDInstalDirEdit.Text = "<AutoVue Installation Directory>\\bin";
            this.DDInstalDirEdit.TextChanged += new System.EventHandler(this.DDInstalDirEdit_TextChanged);
            // 
            // DDInstalDirLabel
            // 
            this.DDInstalDirLabel.AutoSize = true;
            this.DDInstalDirLabel.Location = new System.Drawing.Point(18, 21);
            this.DDInstalDirLabel.Name = "DDInstalDirLabel";
            this.DDInstalDirLabel.Size = new System.Drawing.Size(106, 26);
            this.DDInstalDirLabel.TabIndex = 0;
            this.DDInstalDirLabel.Text = "Desktop Deployment\r\nInstall Directory:";
            // 
            // openAutovueButton
            // 
            this.openAutovueButton.Location = new System.Drawing.Point(39, 190);
            this.openAutovueButton.Name = "openAutovueButton";
            this.openAutovueButton.Size = new System.Drawing.Size(91, 23);
            this.openAutovueButton.TabIndex = 1;
            this.openAutovueButton.Text = "openAutovue";
            this.openAutovueButton.UseVisualStyleBackColor = true;
            this.openAutovueButton.Click += new System.EventHandler(this.openAutovueButtonClick);
            // 
            // setFileButton
            // 
            this.setFileButton.Location = new System.Drawing.Point(39, 233);
            this.setFileButton.Name = "setFileButton";
            this.setFileButton.Size = new System.Drawing.Size(91, 23);
            this.setFileButton.TabIndex = 2;
            this.setFileButton.Text = "setFile";
            this.setFileButton.UseVisualStyleBackColor = true;
            this.setFileButton.Click += new System.EventHandler(this.setFileButtonClick);
            // 
            // setFileEdit
            // 
            this.setFileEdit.Location = new System.Drawing.Point(149, 235);
            this.setFileEdit.Name = "setFileEdit";
            this.setFileEdit.Size = new System.Drawing.Size(354, 20);
            this.setFileEdit.TabIndex = 3;
            this.setFileEdit.Text = "<AutoVue Installation Directory>\\html\\samples\\2D\\2D Compare\\AutoCAD_Rev1.dwg";
            // 
            // openMarkupButton
            // 
            this.openMarkupButton.Location = new System.Drawing.Point(39, 279);
            this.openMarkupButton.Name = "openMarkupButton";
            this.openMarkupButton.Size = new System.Drawing.Size(91, 23);
            this.openMarkupButton.TabIndex = 4;
            this.openMarkupButton.Text = "openMarkup";
            this.openMarkupButton.UseVisualStyleBackColor = true;
            this.openMarkupButton.Click += new System.EventHandler(this.openMarkupButtonClick);
            // 
            // openMarkupEdit
            // 
            this.openMarkupEdit.Location = new System.Drawing.Point(149, 279);
            this.openMarkupEdit.Name = "openMarkupEdit";
            this.openMarkupEdit.Size = new System.Drawing.Size(354, 20);
            this.openMarkupEdit.TabIndex = 5;
            this.openMarkupEdit.Text = "CSI_DocName=markupfilename";
            // 
            // printFileButton
            // 
            this.printFileButton.Location = new System.Drawing.Point(39, 325);
            this.printFileButton.Name = "printFileButton";
            this.printFileButton.Size = new System.Drawing.Size(91, 23);
            this.printFileButton.TabIndex = 6;
            this.printFileButton.Text = "printFile";
            this.printFileButton.UseVisualStyleBackColor = true;
            this.printFileButton.Click += new System.EventHandler(this.printFileButtonClick);
            // 
            // printFileEdit
            // 
            this.printFileEdit.Location = new System.Drawing.Point(149, 327);
            this.printFileEdit.Name = "printFileEdit";
            this.printFileEdit.Size = new System.Drawing.Size(354, 20);
            this.printFileEdit.TabIndex = 7;
            this.printFileEdit.Text = resources.GetString("printFileEdit.Text");
            // 
            // invokeActionButton
            // 
            this.invokeActionButton.Location = new System.Drawing.Point(39, 366);
            this.invokeActionButton.Name = "invokeActionButton";
            this.invokeActionButton.Size = new System.Drawing.Size(91, 23);
            this.invokeActionButton.TabIndex = 9;
            this.invokeActionButton.Text = "invokeAction";
            this.invokeActionButton.UseVisualStyleBackColor = true;
            this.invokeActionButton.Click += new System.EventHandler(this.invokeActionButtonClick);
            // 
            // invokeActionEdit
            // 
            this.invokeActionEdit.Location = new System.Drawing.Point(149, 369);
            this.invokeActionEdit.Name = "invokeActionEdit";
            this.invokeActionEdit.Size = new System.Drawing.Size(354, 20);
            this.invokeActionEdit.TabIndex = 10;
            this.invokeActionEdit.Text = "VueActionOptionsConfiguration";
            // 
            // closeDocumentButton
            // 
            this.closeDocumentButton.Location = new System.Drawing.Point(38, 432);
            this.closeDocumentButton.Name = "closeDocumentButton";
            this.closeDocumentButton.Size = new System.Drawing.Size(91, 23);
            this.closeDocumentButton.TabIndex = 11;
            this.closeDocumentButton.Text = "closeDocument";
            this.closeDocumentButton.UseVisualStyleBackColor = true;
            this.closeDocumentButton.Click += new System.EventHandler(this.closeDocumentButtonClick);
            // 
            // closeAutovueButton
            // 
            this.closeAutovueButton.Location = new System.Drawing.Point(38, 483);
            this.closeAutovueButton.Name = "closeAutovueButton";
            this.closeAutovueButton.Size = new System.Drawing.Size(91, 23);
            this.closeAutovueButton.TabIndex = 12;
            this.closeAutovueButton.Text = "closeAutovue";
            this.closeAutovueButton.UseVisualStyleBackColor = true;
            this.closeAutovueButton.Click += new System.EventHandler(this.closeAutovueButtonClick);
            // 
            // terminateButton
            // 
            this.terminateButton.Location = new System.Drawing.Point(39, 527);
            this.terminateButton.Name = "terminateButton";
            this.terminateButton.Size = new System.Drawing.Size(91, 23);
            this.terminateButton.TabIndex = 13;
            this.terminateButton.Text = "terminate";
            this.terminateButton.UseVisualStyleBackColor = true;
            this.terminateButton.Click += new System.EventHandler(this.terminateButtonClick);
            // 
            // exitButton
            // 
            this.exitButton.Location = new System.Drawing.Point(38, 584);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(91, 23);
            this.exitButton.TabIndex = 14;
            this.exitButton.Text = "Exit";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButtonClick);
            // 
            // WindowIDLabel
            // 
            this.WindowIDLabel.AutoSize = true;
            this.WindowIDLabel.Location = new System.Drawing.Point(204, 199);
            this.WindowIDLabel.Name = "WindowIDLabel";
            this.WindowIDLabel.Size = new System.Drawing.Size(63, 13);
            this.WindowIDLabel.TabIndex = 15;
            this.WindowIDLabel.Text = "Window ID:";
            // 
            // WindowIDComboBox
            // 
            this.WindowIDComboBox.FormattingEnabled = true;
            this.WindowIDComboBox.Location = new System.Drawing.Point(283, 192);
            this.WindowIDComboBox.Name = "WindowIDComboBox";
            this.WindowIDComboBox.Size = new System.Drawing.Size(172, 21);
            this.WindowIDComboBox.TabIndex = 16;
            this.WindowIDComboBox.SelectedIndexChanged += new System.EventHandler(this.WindowIDComboBoxOnSelectIndexChanged);
            this.WindowIDComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.WindowIDComboBoxOnKeyPress);
            // 
            // FileEventsCheckBox
            // 
            this.FileEventsCheckBox.AutoSize = true;
            this.FileEventsCheckBox.Location = new System.Drawing.Point(158, 432);
            this.FileEventsCheckBox.Name = "FileEventsCheckBox";
            this.FileEventsCheckBox.Size = new System.Drawing.Size(78, 17);
            this.FileEventsCheckBox.TabIndex = 21;
            this.FileEventsCheckBox.Text = "File Events";
            this.FileEventsCheckBox.UseVisualStyleBackColor = true;
            this.FileEventsCheckBox.Click += new System.EventHandler(this.FileEventsCheckBoxCLick);
            // 
            // MarkupEventsCheckBox
            // 
            this.MarkupEventsCheckBox.AutoSize = true;
            this.MarkupEventsCheckBox.Location = new System.Drawing.Point(242, 432);
            this.MarkupEventsCheckBox.Name = "MarkupEventsCheckBox";
            this.MarkupEventsCheckBox.Size = new System.Drawing.Size(98, 17);
            this.MarkupEventsCheckBox.TabIndex = 23;
            this.MarkupEventsCheckBox.Text = "Markup Events";
            this.MarkupEventsCheckBox.UseVisualStyleBackColor = true;
            this.MarkupEventsCheckBox.Click += new System.EventHandler(this.MarkupEventsCheckBoxClick);
            // 
            // notificationListBox
            // 
            this.notificationListBox.FormattingEnabled = true;
            this.notificationListBox.HorizontalScrollbar = true;
            this.notificationListBox.Location = new System.Drawing.Point(149, 456);
            this.notificationListBox.Name = "notificationListBox";
            this.notificationListBox.Size = new System.Drawing.Size(354, 147);
            this.notificationListBox.TabIndex = 25;
            // 
            // clearNotificationsButton
            // 
            this.clearNotificationsButton.Location = new System.Drawing.Point(462, 432);
            this.clearNotificationsButton.Name = "clearNotificationsButton";
            this.clearNotificationsButton.Size = new System.Drawing.Size(41, 23);
            this.clearNotificationsButton.TabIndex = 26;
            this.clearNotificationsButton.Text = "Clear";
            this.clearNotificationsButton.UseVisualStyleBackColor = true;
            this.clearNotificationsButton.Click += new System.EventHandler(this.clearNotificationsButtonClick);
            // 
            // Autovue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 636);
            this.Controls.Add(this.clearNotificationsButton);
            this.Controls.Add(this.notificationListBox);
            this.Controls.Add(this.MarkupEventsCheckBox);
            this.Controls.Add(this.FileEventsCheckBox);
            this.Controls.Add(this.WindowIDComboBox);
            this.Controls.Add(this.WindowIDLabel);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.terminateButton);
            this.Controls.Add(this.closeAutovueButton);
            this.Controls.Add(this.closeDocumentButton);
            this.Controls.Add(this.invokeActionEdit);
            this.Controls.Add(this.invokeActionButton);
            this.Controls.Add(this.printFileEdit);
            this.Controls.Add(this.printFileButton);
            this.Controls.Add(this.openMarkupEdit);
            this.Controls.Add(this.openMarkupButton);
            this.Controls.Add(this.setFileEdit);
            this.Controls.Add(this.setFileButton);
            this.Controls.Add(this.openAutovueButton);
            this.Controls.Add(this.PropertiesGroupBox);
            this.Name = "Autovue";
            this.Text = "Autovue";
            this.PropertiesGroupBox.ResumeLayout(false);
            this.PropertiesGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Order matters: controls must exist before the delegates and flag read them, and
        /// restoreProperties comes last so cached values replace the designer defaults.
        /// </summary>
        public Autovue()
        {
            InitializeComponent();
            updateNotificationsMethod = new updateNotificationsCallback(this.updateNotifications);
            updateWindowIDMethod = new updateWindowsIDsCallback(this.updateWindowID);
            eventTypesFlag = 0;
            // Both check boxes start unchecked, so this sets the flag to 0. The masks 0x0E and
            // 0x0D each clear only their own bit.
            if (FileEventsCheckBox.Checked)
                eventTypesFlag |= 0x01;
            else
                eventTypesFlag &= 0x0E;
            if (MarkupEventsCheckBox.Checked)
                eventTypesFlag |= 0x02;
            else
                eventTypesFlag &= 0x0D;
            restoreProperties();
        }

        // load properties
        private void LoadProperties()
        {
            // A fresh dictionary is built on every call. Values go in as typed, with no parsing,
            // and the console option becomes the string "TRUE" or "FALSE".
            JVueProperties = new Dictionary<string, string>();
            JVueProperties["JSONRPC_PORT"] = JSONRPCPortEdit.Text;
            JVueProperties["VERBOSE"] = VerboseEdit.Text;
            JVueProperties["INSTALLDIR"] = DDInstalDirEdit.Text;
            if (JavaConsoleCheckBox.Checked)
            {
                JVueProperties["JAVACONSOLE"] = "TRUE";
            }
            else
            {
                JVueProperties["JAVACONSOLE"] = "FALSE";
            }
        }

        private void openAutovueButtonClick(object sender, EventArgs e)
        {
            // A library is created only when none exists, so properties edited later take effect
            // only after terminate or a failed init.
            if (JVueAppLib == null)
            {
                JVueAppLib = new CJVueAppLib();
                LoadProperties();
                JVueAppLib.setProperties(JVueProperties);
                JVueAppLib.setWindowIDTarget(WindowIDComboBox);
            }
            if (JVueAppLib != null && !JVueAppLib.isAutovueActivated())
            {
                // Listeners are cleared before init, and the check boxes and flag are reset to
                // match. Setting Checked in code does not raise Click, so the event handlers do
                // not run here.
                JVueAppLib.DisableNotifications();
                MarkupEventsCheckBox.Checked = false;
                FileEventsCheckBox.Checked = false;
                eventTypesFlag = 0;
                CreateOK = JVueAppLib.InitAutovue(this);
                // Dropping the failed library makes the next click build a new one from the
                // current fields.
                if (!CreateOK)
                {
                    JVueAppLib = null;
                }
            }
            // Reached after either path above. A session that is already active just gets another
            // openWindow call.
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                JVueAppLib.openWindow();
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        private void setFileButtonClick(object sender, EventArgs e)
        {
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                if(setFileEdit.Text.Length > 0)
                    JVueAppLib.setFile("upload://" + setFileEdit.Text);
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        private void invokeActionButtonClick(object sender, EventArgs e)
        {
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                if(invokeActionEdit.Text.Length>0)
                    JVueAppLib.invokeAction(invokeActionEdit.Text);
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        private void closeDocumentButtonClick(object sender, EventArgs e)
        {
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                JVueAppLib.closeDocument();
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        private void closeAutovueButtonClick(object sender, EventArgs e)
        {
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                JVueAppLib.closeWindow();
                // If the library still reports activated after the window closes, the session is
                // kept. Otherwise it is terminated and released.
                if (!JVueAppLib.isAutovueActivated())
                {
                    JVueAppLib.terminate();
                    JVueAppLib = null;
                }
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        private void terminateButtonClick(object sender, EventArgs e)
        {
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                // Unlike closeAutovue, this ends the session without closing the window first.
                JVueAppLib.terminate();
                JVueAppLib = null;
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        private void exitButtonClick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void openMarkupButtonClick(object sender, EventArgs e)
        {
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                JVueAppLib.openMarkup(openMarkupEdit.Text);
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        public void updateNotifications(string szMessage)
        {
            // Empty messages are ignored before any thread check.
            if (szMessage.Length > 0)
            {
                if (this.InvokeRequired)
                {
                    // Invoke blocks the caller until the UI thread runs this method again, and
                    // that second call takes the else branch.
                    this.Invoke(updateNotificationsMethod, new object[] { szMessage });
                }
                else
                {
                    notificationListBox.Items.Add(szMessage);
                    // Selecting the last item keeps the newest message in view.
                    notificationListBox.SelectedIndex = notificationListBox.Items.Count - 1;
                    notificationListBox.Refresh();
                }
            }
        }

        public void updateWindowID(string windowID)
        {
            if (this.InvokeRequired)
            {
                // Same marshalling as updateNotifications, so the combo box is only touched on the
                // UI thread.
                this.Invoke(updateWindowIDMethod, new object[] { windowID });
            }
            else
            {
                // A null ID is shown as the literal text "null". Setting Text does not add an
                // entry to Items.
                if(windowID == null)
                    WindowIDComboBox.Text = "null";
                else
                    WindowIDComboBox.Text = windowID;                
            }
        }

        private void JavaConsoleCheckBoxClick(object sender, EventArgs e)
        {

        }

        private void DDInstalDirEdit_TextChanged(object sender, EventArgs e)
        {

        }

        private void printFileButtonClick(object sender, EventArgs e)
        {
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                JVueAppLib.printFile(printFileEdit.Text);
            }
            else
                MessageBox.Show("Autovue Application not initialized");
        }

        /// <summary>
        /// Enter with an ID not yet in the list switches the library to it, opens a
        /// window for it and records it; known IDs are chosen through the selection handler
        /// instead.
        /// </summary>
        private void WindowIDComboBoxOnKeyPress(object sender, KeyPressEventArgs e)
        {
            String id;
            if (e.KeyChar == (char)Keys.Enter)
            {
                id = WindowIDComboBox.Text;
                if (WindowIDComboBox.Items.IndexOf(id) == -1)
                {
                    if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
                    {
                        // The ID is switched before openWindow, so the new window belongs to it.
                        // The ID is added to the list only when a session is active, so typing
                        // with no session records nothing.
                        JVueAppLib.updateCurrentWindowID(id);
                        JVueAppLib.openWindow();
                        WindowIDComboBox.Items.Add(id);
                    }
                }
            }
        }

        private void WindowIDComboBoxOnSelectIndexChanged(object sender, EventArgs e)
        {
            // Needs only a library object, not an active session, so a selection made before init
            // is still forwarded.
            if (JVueAppLib != null)
                JVueAppLib.updateCurrentWindowID(WindowIDComboBox.Text);
        }

        private void FileEventsCheckBoxCLick(object sender, EventArgs e)
        {
            // Click is raised after Checked toggles, so this reads the new state.
            if (FileEventsCheckBox.Checked)
                eventTypesFlag |= 0x01;
            else
                eventTypesFlag &= 0x0E;
            // With no active session the flag is still updated, but openAutovue resets it to 0 on
            // its next init.
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                JVueAppLib.updateEventListeners(eventTypesFlag);
                // Listeners are re-registered after each flag change so the new mask is applied.
                JVueAppLib.RegisterEventListener("onEvent");
            }
        }

        private void MarkupEventsCheckBoxClick(object sender, EventArgs e)
        {
            // Same steps as the file events handler, but for bit 0x02.
            if (MarkupEventsCheckBox.Checked)
                eventTypesFlag |= 0x02;
            else
                eventTypesFlag &= 0x0D;
            if (JVueAppLib != null && JVueAppLib.isAutovueActivated())
            {
                JVueAppLib.updateEventListeners(eventTypesFlag);
                JVueAppLib.RegisterEventListener("onEvent");
            }
        }

        private void cacheProperties()
        {
            //open our file
            string tempPath = System.IO.Path.GetTempPath();
            string filePath = tempPath+"\\DotNetDemoApp.tmp";
            // FileMode.Create replaces any earlier cache. The seven lines below are written in the
            // fixed order restoreProperties reads them by index. The Java console setting is not
            // saved.
            FileStream output = new FileStream(filePath, FileMode.Create);
            StreamWriter writer = new StreamWriter(output);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DDInstalDirEdit.Text);
            sb.AppendLine(JSONRPCPortEdit.Text);
            sb.AppendLine(VerboseEdit.Text);
            sb.AppendLine(setFileEdit.Text);
            sb.AppendLine(openMarkupEdit.Text);
            sb.AppendLine(printFileEdit.Text);
            sb.AppendLine(invokeActionEdit.Text);
            writer.Write(sb.ToString());
            writer.Close();
        }

        private void restoreProperties()
        {
            string tempPath = System.IO.Path.GetTempPath();
            string filePath = tempPath + "\\DotNetDemoApp.tmp";
            if (File.Exists(filePath))
            {
                string[] lines = System.IO.File.ReadAllLines(filePath);
                // An empty cached line keeps the designer default for that field. For example, if
                // the second line is 9000, the port box shows 9000, but if it is empty the box
                // keeps 8888.
                if(lines[0] != "")
                    DDInstalDirEdit.Text = lines[0];
                if (lines[1] != "")
                    JSONRPCPortEdit.Text = lines[1];
                if (lines[2] != "")
                    VerboseEdit.Text = lines[2];
                if (lines[3] != "")
                    setFileEdit.Text = lines[3];
                if (lines[4] != "")
                    openMarkupEdit.Text = lines[4];
                if (lines[5] != "")
                    printFileEdit.Text = lines[5];
                if (lines[6] != "")
                    invokeActionEdit.Text = lines[6];
            }
        }

        private void clearNotificationsButtonClick(object sender, EventArgs e)
        {
            // Refresh repaints the list at once rather than waiting for the next paint message.
            notificationListBox.Items.Clear();
            notificationListBox.Refresh();
        }
    }
}

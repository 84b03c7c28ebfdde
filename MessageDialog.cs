/*
 * Shows a modal message box drawn with the application's own images and logos. The constructor
 * builds the controls, puts the message in a read-only rich text box and the caption in a bold
 * label, then maps the MessageBoxButtons value onto three fixed buttons and the MessageBoxIcon
 * value onto an image. Each button copies its DialogResult to the form and closes it. The static
 * Show methods return that result after disposing the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

public class MessageDialog : Form
{
    private IContainer components = null;
    private Panel messagePanel;
    /// <summary>
    /// button1 sits rightmost, button2 in the middle and button3 on the left, all on one row under
    /// the panel.
    /// </summary>
    private Button button1;
    private Button button2;
    private Button button3;
    private Label messageLabel;
    private PictureBox messagePic;
    private RichTextBox messageTextBox;


    public MessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        this.InitializeComponent();
        this.messageTextBox.Text = message;
        // Collapses the selection to the start, so the text opens unselected with the caret at its
        // beginning.
        this.messageTextBox.Select(0, 0);
        this.messageLabel.Text = caption;
        this.SetMessageBoxButtons(buttons);
        this.SetMessageBoxIcon(icon);
    }

    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        using (MessageDialog msgBox = new MessageDialog(text, caption, buttons, icon))
        {
            return msgBox.ShowDialog();
        }
    }

    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
    {
        using (MessageDialog msgBox = new MessageDialog(text, caption, buttons, MessageBoxIcon.Information))
        {
            return msgBox.ShowDialog();
        }
    }
    
    private void SetMessageBoxButtons(MessageBoxButtons buttons)
    {
        // Hiding all three first means only buttons set below are shown. For example, RetryCancel
        // gets Cancel on button2 from the switch and Retry on button3 further down, leaving
        // button1 hidden.
        this.ResetButtons();
        if (MessageBoxButtons.OK == buttons || buttons == MessageBoxButtons.OKCancel)
        {
            this.button1.Text = SecureKBClient.Properties.Resources.OkButtonText;
            this.button1.DialogResult = DialogResult.OK;
            this.button1.Visible = true;
        }

        switch (buttons)
        {
            case MessageBoxButtons.OKCancel:
            case MessageBoxButtons.RetryCancel:
            case MessageBoxButtons.YesNoCancel:
                this.button2.Text = SecureKBClient.Properties.Resources.CancelButtonText;
                this.button2.DialogResult = DialogResult.Cancel;
                this.button2.Visible = true;
                break;
        }

        if (buttons == MessageBoxButtons.RetryCancel)
        {
            this.button3.Text = SecureKBClient.Properties.Resources.RetryButtonText;
            this.button3.DialogResult = DialogResult.Retry;
            this.button3.Visible = true;
        }
        if (buttons == MessageBoxButtons.YesNo)
        {
            this.button1.Text = SecureKBClient.Properties.Resources.NoButtonText;
            this.button1.DialogResult = DialogResult.No;
            this.button1.Visible = true;
            this.button2.Text = SecureKBClient.Properties.Resources.YesButtonText;
            this.button2.DialogResult = DialogResult.Yes;
            this.button2.Visible = true;
        }
        // YesNoCancel keeps Cancel on the middle button, with No on its right and Yes on its left.
        if (buttons == MessageBoxButtons.YesNoCancel)
        {
            this.button1.Text = SecureKBClient.Properties.Resources.NoButtonText;
            this.button1.DialogResult = DialogResult.No;
            this.button1.Visible = true;
            this.button3.Text = SecureKBClient.Properties.Resources.YesButtonText;
            this.button3.DialogResult = DialogResult.Yes;
            this.button3.Visible = true;
        }
        // AbortRetryIgnore reads Abort, Retry, Ignore from left to right.
        if (buttons == MessageBoxButtons.AbortRetryIgnore)
        {
            this.button1.Text = SecureKBClient.Properties.Resources.IgnoreButtonText;
            this.button1.DialogResult = DialogResult.Ignore;
            this.button1.Visible = true;
            this.button2.Text = SecureKBClient.Properties.Resources.RetryButtonText;
            this.button2.DialogResult = DialogResult.Retry;
            this.button2.Visible = true;
            this.button3.Text = SecureKBClient.Properties.Resources.AbortButtonText;
            this.button3.DialogResult = DialogResult.Abort;
            this.button3.Visible = true;
        }
    }

    private void SetMessageBoxIcon(MessageBoxIcon icon)
    {
        switch (icon)
        {
            case MessageBoxIcon.Hand:
                this.messagePic.Image = SecureKBClient.Properties.Resources.ErrorIcon;
                break;
            case MessageBoxIcon.Exclamation:
                this.messagePic.Image = SecureKBClient.Properties.Resources.WarningIcon;
                break;
            case MessageBoxIcon.Question:
                this.messagePic.Image = SecureKBClient.Properties.Resources.QuestionIcon;
                break;
            case MessageBoxIcon.None:
                this.messagePic.Image = SecureKBClient.Properties.Resources.BlankIcon;
                break;
            default:
                this.messagePic.Image = SecureKBClient.Properties.Resources.InformationIcon;
                break;
        }
    }

    private void ResetButtons()
    {
        this.button1.Visible = false;
        this.button2.Visible = false;
        this.button3.Visible = false;
    }

    private void Button1_Click(object sender, EventArgs e)
    {   
        // Copies the button's own result so that the value returned by ShowDialog matches the
        // clicked button.
        this.DialogResult = button1.DialogResult;
        this.Close();
    }

    private void Button2_Click(object sender, EventArgs e)
    {
        this.DialogResult = button2.DialogResult;
        this.Close();
    }

    private void Button3_Click(object sender, EventArgs e)
    {
        this.DialogResult = button3.DialogResult;
        this.Close();
    }

    protected override void Dispose(bool disposing)
    {
        // Nothing in this class assigns components, so only the base call disposes the controls.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the form. The panel at (3, 40) is 200 pixels high, so the buttons at y 246 sit just
    /// below it in a 428 by 274 client area. The constructor replaces the placeholder label text
    /// with the caption and sets the text of every button it shows. The two logos are locals that
    /// live on as children of the form and are disposed with it.
    /// </summary>
    private void InitializeComponent()
    {
        PictureBox ltLogo;
        PictureBox rcLogo;
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MessageDialog));
        this.messagePanel = new Panel();
        this.messageTextBox = new RichTextBox();
        this.messagePic = new PictureBox();
        this.messageLabel = new Label();
        this.button1 = new Button();
        this.button2 = new Button();
        this.button3 = new Button();
        ltLogo = new PictureBox();
        rcLogo = new PictureBox();
        ((ISupportInitialize)ltLogo).BeginInit();
        ((ISupportInitialize)rcLogo).BeginInit();
        this.messagePanel.SuspendLayout();
        ((ISupportInitialize)this.messagePic).BeginInit();
        this.SuspendLayout();
        ltLogo.BackColor = Color.Transparent;
        ltLogo.Image = SecureKBClient.Properties.Resources.LeftLogo;
        ltLogo.Location = new Point(3, 4);
        ltLogo.Name = StringDecoder.Decode("ᓙᓒᓌᓝᓞᓛᓎᒫᓘᓡᒚ");
        ltLogo.Size = new Size(250, 30);
        ltLogo.SizeMode = PictureBoxSizeMode.AutoSize;
        ltLogo.TabIndex = 4;
        ltLogo.TabStop = false;
        rcLogo.BackColor = Color.Transparent;
        rcLogo.Image = SecureKBClient.Properties.Resources.RightLogo;
        rcLogo.Location = new Point(397, 4);
        rcLogo.Name = StringDecoder.Decode("ᓙᓒᓌᓝᓞᓛᓎᒫᓘᓡᒛ");
        rcLogo.Size = new Size(28, 30);
        rcLogo.SizeMode = PictureBoxSizeMode.AutoSize;
        rcLogo.TabIndex = 5;
        rcLogo.TabStop = false;
        this.messagePanel.BackColor = Color.Transparent;
        this.messagePanel.BackgroundImage = SecureKBClient.Properties.Resources.PanelBackground;
        this.messagePanel.BackgroundImageLayout = ImageLayout.Stretch;
        this.messagePanel.Controls.Add(this.messageTextBox);
        this.messagePanel.Controls.Add(this.messagePic);
        this.messagePanel.Controls.Add(this.messageLabel);
        this.messagePanel.Location = new Point(3, 40);
        this.messagePanel.Name = StringDecoder.Decode("ᓙᓊᓗᓎᓕᒚ");
        this.messagePanel.Size = new Size(422, 200);
        this.messagePanel.TabIndex = 0;
        this.messageTextBox.Location = new Point(4, 42);
        this.messageTextBox.Name = StringDecoder.Decode("ᓈᓍᓕᓐᒯᓘᓛᓖᒶᓎᓜᓜᓊᓐᓎᒽᓎᓡᓝᒫᓘᓡ");
        this.messageTextBox.ReadOnly = true;
        this.messageTextBox.ScrollBars = RichTextBoxScrollBars.Vertical;
        this.messageTextBox.Size = new Size(415, 155);
        this.messageTextBox.TabIndex = 3;
        this.messageTextBox.Text = StringDecoder.Decode("");
        this.messagePic.Location = new Point(4, 4);
        this.messagePic.Name = StringDecoder.Decode("ᓈᓍᓕᓐᒯᓘᓛᓖᒽᓒᓝᓕᓎᒹᓒᓌᓝᓞᓛᓎᒫᓘᓡ");
        this.messagePic.Size = new Size(32, 32);
        this.messagePic.TabIndex = 2;
        this.messagePic.TabStop = false;
        this.messageLabel.AutoSize = true;
        this.messageLabel.Font = new Font(StringDecoder.Decode("ᒽᓊᓑᓘᓖᓊ"), 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.messageLabel.Location = new Point(41, 11);
        this.messageLabel.Name = StringDecoder.Decode("ᓈᓍᓕᓐᒯᓘᓛᓖᒽᓒᓝᓕᓎᒵᓊᓋᓎᓕ");
        this.messageLabel.Size = new Size(150, 19);
        this.messageLabel.TabIndex = 1;
        this.messageLabel.Text = StringDecoder.Decode("ᒭᓒᓊᓕᓘᓐᒉᒯᓘᓛᓖᒉᒽᓒᓝᓕᓎ");
        this.button1.Location = new Point(350, 246);
        this.button1.Name = StringDecoder.Decode("ᓈᓍᓕᓐᒯᓘᓛᓖᒫᓞᓝᓝᓘᓗᒚ");
        this.button1.Size = new Size(75, 23);
        this.button1.TabIndex = 1;
        this.button1.Text = StringDecoder.Decode("ᒫᓞᓝᓝᓘᓗᒚ");
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new EventHandler(this.Button1_Click);
        this.button2.Location = new Point(269, 246);
        this.button2.Name = StringDecoder.Decode("ᓈᓍᓕᓐᒯᓘᓛᓖᒫᓞᓝᓝᓘᓗᒛ");
        this.button2.Size = new Size(75, 23);
        this.button2.TabIndex = 2;
        this.button2.Text = StringDecoder.Decode("ᒫᓞᓝᓝᓘᓗᒛ");
        this.button2.UseVisualStyleBackColor = true;
        this.button2.Click += new EventHandler(this.Button2_Click);
        this.button3.Location = new Point(188, 246);
        this.button3.Name = StringDecoder.Decode("ᓈᓍᓕᓐᒯᓘᓛᓖᒫᓞᓝᓝᓘᓗᒜ");
        this.button3.Size = new Size(75, 23);
        this.button3.TabIndex = 3;
        this.button3.Text = StringDecoder.Decode("ᒫᓞᓝᓝᓘᓗᒜ");
        this.button3.UseVisualStyleBackColor = true;
        this.button3.Click += new EventHandler(this.Button3_Click);
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackgroundImage = SecureKBClient.Properties.Resources.DialogBackground;
        this.BackgroundImageLayout = ImageLayout.Stretch;
        this.ClientSize = new Size(428, 274);
        this.Controls.Add(rcLogo);
        this.Controls.Add(ltLogo);
        this.Controls.Add(this.button3);
        this.Controls.Add(this.button2);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.messagePanel);
        this.FormBorderStyle = FormBorderStyle.Fixed3D;
        this.Icon = ((Icon)(resources.GetObject(StringDecoder.Decode("ᒍᓝᓑᓒᓜᒗᒲᓌᓘᓗ"))));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringDecoder.Decode("ᒼᒴᒫᒭᓒᓊᓕᓘᓐᒯᓘᓛᓖ");
        this.Text = StringDecoder.Decode("ᒬᓘᒭᓎᓏᓎᓗᓍᓎᓛᒉᒶᓎᓜᓜᓊᓐᓎ");
        ((ISupportInitialize)ltLogo).EndInit();
        ((ISupportInitialize)rcLogo).EndInit();
        this.messagePanel.ResumeLayout(false);
        this.messagePanel.PerformLayout();
        ((ISupportInitialize)this.messagePic).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

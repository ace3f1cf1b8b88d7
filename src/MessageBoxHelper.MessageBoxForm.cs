using System;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class MessageBoxHelper
{
    sealed partial class MessageBoxForm
    {
        /// <summary>
        /// Longest line width of the message before it wraps.
        /// </summary>
        private const int MaxTextWidth = 400;

        /// <summary>
        /// Shows the box modally and returns the result of the button that closed it. The buttons
        /// stand left to right in the order MessageBox uses (OK Cancel, Yes No Cancel, …); the
        /// default button gets the focus, so Enter presses it.
        /// </summary>
        public static DialogResult ShowMessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            using (var form = new MessageBoxForm())
            {
                // The overloads pass an empty caption when none is given; TitleText is shown then.
                form.Text = string.IsNullOrEmpty(caption) ? TitleText : caption;
                form.MessageText.Text = text;
                form.defaultButton = defaultButton;
                form.SetIcon(icon);
                form.SetButtons(buttons);
                form.LayoutContent();
                form.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                return form.ShowDialog(owner);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.IconBox = new System.Windows.Forms.PictureBox();
            this.MessageText = new System.Windows.Forms.RichTextBox();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.PrimaryButton = new FlatButton();
            this.SecondaryButton = new FlatButton();
            this.TertiaryButton = new FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.IconBox)).BeginInit();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // IconBox
            // 
            this.IconBox.Location = new System.Drawing.Point(20, 20);
            this.IconBox.Name = "IconBox";
            this.IconBox.Size = new System.Drawing.Size(32, 32);
            this.IconBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.IconBox.TabStop = false;
            // 
            // MessageText
            // 
            this.MessageText.BackColor = ThemeColors.WhiteColor;
            this.MessageText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.MessageText.Font = MessageFont;
            this.MessageText.ForeColor = ThemeColors.BlackPrimary;
            this.MessageText.Location = new System.Drawing.Point(64, 20);
            this.MessageText.Name = "MessageText";
            this.MessageText.ReadOnly = true;
            this.MessageText.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.MessageText.TabStop = false;
            // 
            // PrimaryButton, SecondaryButton, TertiaryButton
            // 
            foreach (Button button in new[] { this.PrimaryButton, this.SecondaryButton, this.TertiaryButton })
            {
                button.Font = MessageFont;
                button.Size = new System.Drawing.Size(88, 28);
                button.Visible = false;
                this.ButtonPanel.Controls.Add(button);
            }
            this.PrimaryButton.Name = "PrimaryButton";
            this.PrimaryButton.TabIndex = 0;
            this.SecondaryButton.Name = "SecondaryButton";
            this.SecondaryButton.TabIndex = 1;
            this.TertiaryButton.Name = "TertiaryButton";
            this.TertiaryButton.TabIndex = 2;
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.BackColor = ThemeColors.Gray244;
            this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ButtonPanel.Height = 48;
            this.ButtonPanel.Name = "ButtonPanel";
            // 
            // MessageBoxForm
            // 
            this.BackColor = ThemeColors.WhiteColor;
            this.Controls.Add(this.MessageText);
            this.Controls.Add(this.IconBox);
            this.Controls.Add(this.ButtonPanel);
            this.Font = MessageFont;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageBoxForm";
            this.Opacity = DefaultOpacity;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.IconBox)).EndInit();
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

            // The box is more opaque while the pointer is over it. Leaving the form for one of its
            // controls also raises MouseLeave, so every control reports to the same handler.
            this.MouseEnter += OnHoverChanged;
            this.MouseLeave += OnHoverChanged;
            foreach (Control control in new Control[] { this.IconBox, this.MessageText, this.ButtonPanel, this.PrimaryButton, this.SecondaryButton, this.TertiaryButton })
            {
                control.MouseEnter += OnHoverChanged;
                control.MouseLeave += OnHoverChanged;
            }
        }

        private void OnHoverChanged(object sender, EventArgs e)
        {
            this.Opacity = this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)) ? HoverOpacity : DefaultOpacity;
        }

        private void SetIcon(MessageBoxIcon icon)
        {
            // MessageBoxIcon has four distinct values; Hand, Stop and Error share 16, Exclamation
            // and Warning 48, Asterisk and Information 64.
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    this.IconBox.Image = SystemIcons.Error.ToBitmap();
                    break;
                case MessageBoxIcon.Question:
                    this.IconBox.Image = SystemIcons.Question.ToBitmap();
                    break;
                case MessageBoxIcon.Warning:
                    this.IconBox.Image = SystemIcons.Warning.ToBitmap();
                    break;
                case MessageBoxIcon.Information:
                    this.IconBox.Image = SystemIcons.Information.ToBitmap();
                    break;
                default:
                    // No icon: the text takes its place.
                    this.IconBox.Visible = false;
                    this.MessageText.Left = this.IconBox.Left;
                    break;
            }
        }

        private void SetButtons(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    SetButton(this.PrimaryButton, ButtonResult.OK, DialogResult.OK);
                    SetButton(this.SecondaryButton, ButtonResult.CANCEL, DialogResult.Cancel);
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    SetButton(this.PrimaryButton, ButtonResult.ABORT, DialogResult.Abort);
                    SetButton(this.SecondaryButton, ButtonResult.RETRY, DialogResult.Retry);
                    SetButton(this.TertiaryButton, ButtonResult.IGNORE, DialogResult.Ignore);
                    break;
                case MessageBoxButtons.YesNoCancel:
                    SetButton(this.PrimaryButton, ButtonResult.YES, DialogResult.Yes);
                    SetButton(this.SecondaryButton, ButtonResult.NO, DialogResult.No);
                    SetButton(this.TertiaryButton, ButtonResult.CANCEL, DialogResult.Cancel);
                    break;
                case MessageBoxButtons.YesNo:
                    SetButton(this.PrimaryButton, ButtonResult.YES, DialogResult.Yes);
                    SetButton(this.SecondaryButton, ButtonResult.NO, DialogResult.No);
                    break;
                case MessageBoxButtons.RetryCancel:
                    SetButton(this.PrimaryButton, ButtonResult.RETRY, DialogResult.Retry);
                    SetButton(this.SecondaryButton, ButtonResult.CANCEL, DialogResult.Cancel);
                    break;
                default:
                    SetButton(this.PrimaryButton, ButtonResult.OK, DialogResult.OK);
                    break;
            }

            this.ActiveControl = GetDefaultButton();
        }

        /// <summary>
        /// A default button past the last one shown falls back to the first, as in MessageBox.
        /// </summary>
        private Button GetDefaultButton()
        {
            if (this.defaultButton == MessageBoxDefaultButton.Button2 && this.buttonCount >= 2)
                return this.SecondaryButton;
            if (this.defaultButton == MessageBoxDefaultButton.Button3 && this.buttonCount >= 3)
                return this.TertiaryButton;
            return this.PrimaryButton;
        }

        /// <summary>
        /// Labels the next button in the language of the UI culture; clicking it closes the box
        /// with result.
        /// </summary>
        private void SetButton(Button button, ButtonResult label, DialogResult result)
        {
            string[] labels;
            switch (this.language)
            {
                case Language.German:
                    labels = ButtonLabelsGerman;
                    break;
                case Language.Spanish:
                    labels = ButtonLabelsSpanish;
                    break;
                case Language.Italian:
                    labels = ButtonLabelsItalian;
                    break;
                default:
                    labels = ButtonLabelsEnglish;
                    break;
            }
            button.Text = labels[(int)label];
            button.DialogResult = result;
            button.Visible = true;
            this.buttonCount++;
        }

        /// <summary>
        /// Sizes the text box to the wrapped message and the form around the text, the icon and
        /// the buttons, which stand right-aligned in the button panel.
        /// </summary>
        private void LayoutContent()
        {
            Size textSize = TextRenderer.MeasureText(this.MessageText.Text, MessageFont, new Size(MaxTextWidth, 0), TextFormatFlags.WordBreak);
            // A little room beyond the measured size, so the text box does not wrap earlier than
            // the measurement.
            this.MessageText.Size = new Size(textSize.Width + 8, textSize.Height + 4);

            Button[] shown = { this.PrimaryButton, this.SecondaryButton, this.TertiaryButton };
            int buttonsWidth = 0;
            for (int i = 0; i < this.buttonCount; i++)
            {
                shown[i].Width = Math.Max(88, TextRenderer.MeasureText(shown[i].Text, MessageFont).Width + 24);
                buttonsWidth += shown[i].Width + ThemeColors.SpacingSmall;
            }

            int contentBottom = Math.Max(this.MessageText.Bottom, this.IconBox.Visible ? this.IconBox.Bottom : 0);
            int width = Math.Max(this.MessageText.Right + 20, buttonsWidth + 14 + 20);
            this.ClientSize = new Size(width, contentBottom + 20 + this.ButtonPanel.Height);

            int x = width - 20 - buttonsWidth + ThemeColors.SpacingSmall;
            for (int i = 0; i < this.buttonCount; i++)
            {
                shown[i].Location = new Point(x, (this.ButtonPanel.Height - shown[i].Height) / 2);
                x += shown[i].Width + ThemeColors.SpacingSmall;
            }
        }

        /// <summary>
        /// Escape closes the box when it has a Cancel button (with Cancel) or a single button (with
        /// that button's result). Enter presses the focused button, or the default button while the
        /// focus is in the text.
        /// </summary>
        private void MessageBoxForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (this.buttonCount == 1)
                {
                    this.DialogResult = this.PrimaryButton.DialogResult;
                }
                else if (this.SecondaryButton.DialogResult == DialogResult.Cancel || this.TertiaryButton.DialogResult == DialogResult.Cancel)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                ((this.ActiveControl as Button) ?? GetDefaultButton()).PerformClick();
                e.Handled = true;
            }
        }
    }
}

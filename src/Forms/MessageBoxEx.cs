/*
 * Modal message dialog with caller-defined buttons: ShowMessage fills in the text and a system
 * icon, adds one button per caption to the bottom panel and returns the index of the button
 * pressed, or -1 when the dialog closes any other way. Each button closes the dialog with OK, and
 * its click handler copies the index from its Tag into result. The index and the OK result
 * therefore arrive together.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ApiSamples.Data.Jobs;

namespace ApiSamples.Forms
{
  public class MessageBoxEx : BaseForm
  {
    #region private

    private IContainer components = null;
    private Panel panelButtons;
    private Panel panel2;
    private Label labelText;
    private Label labelIcon;

    public MessageBoxEx()
    {
      InitializeComponent();
    }

    #endregion

    /// <summary>
    /// Показать сообщение только с кнопками callback-а
    /// </summary>
    /// <param name="defaultButton">-1 -- нет кнопки по умолю</param>
    /// <param name="cancelButton">-1 -- нет кнопки для Cancel</param>
    /// <param name="icon">иконка</param>
    public static int ShowMessage(string msg, string[] buttons, int defaultButton, int cancelButton, MessageBoxSymbol icon)
    {
      var result = -1;
      using (var form = new MessageBoxEx())
      {
        form.labelText.Text = msg;
        SetIcon(form, icon);

        for (int i = 0; i < buttons.Length; i++)
        {
          // Buttons run left to right, 120 pixels apart from x 15, so the third button (i = 2)
          // sits at x 255.
          var btn = new Button
          {
            Location = new Point(i * 120 + 15, 10),
            Size = new Size(100, 23),
            Text = buttons[i],
            Parent = form.panelButtons,
            Tag = i,
            DialogResult = DialogResult.OK,
          };
          // An index that matches no button, such as -1 or one past the end, leaves the accept or
          // cancel button unset.
          if (defaultButton == i)
          {
            form.ActiveControl = btn;
            form.AcceptButton = btn;
          }
          if (cancelButton == i)
          {
            form.CancelButton = btn;
          }
          btn.Click += (o, e) => result = (int)((Button)o).Tag;
        }
        // Closing the window without pressing a button gives a result other than OK and returns -1
        // without reading result.
        if (form.ShowDialog() != DialogResult.OK) return -1;
        Debug.Assert(result >= 0);
      }
      return result;
    }
    private static void SetIcon(MessageBoxEx form, MessageBoxSymbol icon)
    {
      // Each known symbol maps to the matching system icon, and any other value hides the icon
      // label docked on the left.
      switch (icon)
      {
        case MessageBoxSymbol.Warning: form.labelIcon.Image = SystemIcons.Warning.ToBitmap();
          break;
        case MessageBoxSymbol.Information: form.labelIcon.Image = SystemIcons.Information.ToBitmap();
          break;
        case MessageBoxSymbol.Error: form.labelIcon.Image = SystemIcons.Error.ToBitmap();
          break;
        case MessageBoxSymbol.Exclamation: form.labelIcon.Image = SystemIcons.Exclamation.ToBitmap();
          break;
        case MessageBoxSymbol.Asterisk: form.labelIcon.Image = SystemIcons.Asterisk.ToBitmap();
          break;
        case MessageBoxSymbol.Question: form.labelIcon.Image = SystemIcons.Question.ToBitmap();
          break;
        case MessageBoxSymbol.Hand: form.labelIcon.Image = SystemIcons.Hand.ToBitmap();
          break;
        default: form.labelIcon.Visible = false;
          break;
      }
    }
    private void MessageBoxEx_KeyDown(object sender, KeyEventArgs e)
    {
      // KeyPreview is set in InitializeComponent, so this form-level handler sees Escape, and
      // setting DialogResult closes the modal dialog with Cancel.
      if (e.KeyCode == Keys.Escape) DialogResult = DialogResult.Cancel;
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
      this.panelButtons = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.labelText = new System.Windows.Forms.Label();
      this.labelIcon = new System.Windows.Forms.Label();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // panelButtons
      // 
      this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelButtons.Location = new System.Drawing.Point(0, 151);
      this.panelButtons.Name = "panelButtons";
      this.panelButtons.Size = new System.Drawing.Size(540, 43);
      this.panelButtons.TabIndex = 0;
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.labelText);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(94, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(446, 151);
      this.panel2.TabIndex = 1;
      // 
      // labelText
      // 
      this.labelText.Dock = System.Windows.Forms.DockStyle.Fill;
      this.labelText.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.labelText.Location = new System.Drawing.Point(0, 0);
      this.labelText.Name = "labelText";
      this.labelText.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
      this.labelText.Size = new System.Drawing.Size(446, 151);
      this.labelText.TabIndex = 0;
      this.labelText.Text = "label1";
      this.labelText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // labelIcon
      // 
      this.labelIcon.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelIcon.Location = new System.Drawing.Point(0, 0);
      this.labelIcon.Name = "labelIcon";
      this.labelIcon.Size = new System.Drawing.Size(94, 151);
      this.labelIcon.TabIndex = 2;
      // 
      // MessageBoxEx
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(540, 194);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.labelIcon);
      this.Controls.Add(this.panelButtons);
      this.KeyPreview = true;
      this.Name = "MessageBoxEx";
      this.Text = "MessageBoxEx";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MessageBoxEx_KeyDown);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}

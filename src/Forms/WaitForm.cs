using System.ComponentModel;
using System.Windows.Forms;

namespace ApiSamples.Forms
{
  /// <summary>
  /// Tells the user that the server's answer is awaited; RequestBuilder shows it over the owner
  /// while a request takes longer than 300 ms and disposes it when the answer has come.
  /// </summary>
  public class WaitForm : BaseForm
  {
    #region private

    private IContainer components = null;
    private Label label_Wait;

    #endregion

    public WaitForm(Form owner)
    {
      InitializeComponent();
      Owner = owner;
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
      this.label_Wait = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label_Wait
      // 
      this.label_Wait.Dock = System.Windows.Forms.DockStyle.Fill;
      this.label_Wait.Name = "label_Wait";
      this.label_Wait.Text = "Waiting for the server's answer...";
      this.label_Wait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // WaitForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(260, 60);
      this.ControlBox = false;
      this.Controls.Add(this.label_Wait);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "WaitForm";
      this.ShowInTaskbar = false;
      this.Text = "Please wait";
      this.ResumeLayout(false);

    }
  }
}

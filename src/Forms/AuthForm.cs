/*
 * Shows a modal dialog for a user name and password and turns the answer into a NetworkCredential.
 * GetAuthInfo creates the form, whose constructor fills both boxes, and reads the boxes only once
 * OK has closed it.
 */
using ApiSamples.Properties;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;

namespace ApiSamples.Forms
{
  /// <summary>
  /// Asks for a user name and password, prefilled from the settings DefUser and DefPass.
  /// </summary>
  public class AuthForm : BaseForm
  {
    #region private

    private IContainer components = null;
    private Label label_User;
    private Label label_Password;
    private TextBox textBox_User;
    private TextBox textBox_Password;
    private Button button_OK;
    private Button button_Cancel;

    public AuthForm()
    {
      InitializeComponent();
      textBox_User.Text = Settings.Default.DefUser;
      textBox_Password.Text = Settings.Default.DefPass;
    }

    #endregion

    /// <summary>
    /// OK gives the credentials typed in; Cancel or Escape gives null.
    /// </summary>
    public static NetworkCredential GetAuthInfo()
    {
      using (var form = new AuthForm())
      {
        // Enter also counts as OK, because button_OK is the AcceptButton. The text boxes are read
        // before the using block disposes the form.
        if (form.ShowDialog() != DialogResult.OK) return null;
        return new NetworkCredential(form.textBox_User.Text, form.textBox_Password.Text);
      }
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
      this.label_User = new System.Windows.Forms.Label();
      this.label_Password = new System.Windows.Forms.Label();
      this.textBox_User = new System.Windows.Forms.TextBox();
      this.textBox_Password = new System.Windows.Forms.TextBox();
      this.button_OK = new System.Windows.Forms.Button();
      this.button_Cancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // label_User
      // 
      this.label_User.AutoSize = true;
      this.label_User.Location = new System.Drawing.Point(12, 15);
      this.label_User.Name = "label_User";
      this.label_User.Text = "User name";
      // 
      // label_Password
      // 
      this.label_Password.AutoSize = true;
      this.label_Password.Location = new System.Drawing.Point(12, 41);
      this.label_Password.Name = "label_Password";
      this.label_Password.Text = "Password";
      // 
      // textBox_User
      // 
      this.textBox_User.Location = new System.Drawing.Point(90, 12);
      this.textBox_User.Name = "textBox_User";
      this.textBox_User.Size = new System.Drawing.Size(246, 20);
      this.textBox_User.TabIndex = 0;
      // 
      // textBox_Password
      // 
      this.textBox_Password.Location = new System.Drawing.Point(90, 38);
      this.textBox_Password.Name = "textBox_Password";
      this.textBox_Password.Size = new System.Drawing.Size(246, 20);
      this.textBox_Password.TabIndex = 1;
      this.textBox_Password.UseSystemPasswordChar = true;
      // 
      // button_OK
      // 
      this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button_OK.Location = new System.Drawing.Point(180, 72);
      this.button_OK.Name = "button_OK";
      this.button_OK.Size = new System.Drawing.Size(75, 23);
      this.button_OK.TabIndex = 2;
      this.button_OK.Text = "OK";
      this.button_OK.UseVisualStyleBackColor = true;
      // 
      // button_Cancel
      // 
      this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.button_Cancel.Location = new System.Drawing.Point(261, 72);
      this.button_Cancel.Name = "button_Cancel";
      this.button_Cancel.Size = new System.Drawing.Size(75, 23);
      this.button_Cancel.TabIndex = 3;
      this.button_Cancel.Text = "Cancel";
      this.button_Cancel.UseVisualStyleBackColor = true;
      // 
      // AuthForm
      // 
      this.AcceptButton = this.button_OK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.button_Cancel;
      this.ClientSize = new System.Drawing.Size(348, 107);
      this.Controls.Add(this.label_User);
      this.Controls.Add(this.label_Password);
      this.Controls.Add(this.textBox_User);
      this.Controls.Add(this.textBox_Password);
      this.Controls.Add(this.button_OK);
      this.Controls.Add(this.button_Cancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AuthForm";
      this.Text = "Authentication";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}

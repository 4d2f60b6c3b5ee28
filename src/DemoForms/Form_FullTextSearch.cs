/*
 * Demo form with one button that sends a GET full-text search for the text admin in the current
 * database, passing itself to Send so the request and response are logged on it.
 */
using ApiSamples.Forms;
using ApiSamples.Tools;
using System.ComponentModel;
using System.Windows.Forms;

namespace ApiSamples.DemoForms
{
  public class Form_FullTextSearch : Form_BaseDatabaseDemo
  {
    #region private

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
      this.components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Text = "Form_FullTextSearch";
    }

    private System.ComponentModel.IContainer components = null;

    #endregion
    
    public Form_FullTextSearch()
    {
      InitializeComponent();

      AddButton("Full text search query example", i => i.Enabled = true, button_Search_Click);
    }

    private void button_Search_Click()
    {
      // {0} is filled with DatabaseInfo.Id by string.Format inside Create, and this overload
      // always uses GET.
      RequestBuilder.Create("api/databases/{0}/search?query=admin", DatabaseInfo.Id).Send(this);
    }
  }
}

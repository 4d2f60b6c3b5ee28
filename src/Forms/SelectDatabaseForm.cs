/*
 * Modal picker for a database: SelectDatabase fetches the list from the server, optionally drops
 * the system database, fills the list box and returns the chosen DatabaseInfo or null. OK stays
 * disabled until an item is selected, checked on each idle pass by DoIdle, and a double click on
 * an item accepts it.
 */
using ApiSamples.Data;
using ApiSamples.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ApiSamples.Forms
{
  public class SelectDatabaseForm : BaseForm
  {
    #region private

    private IContainer components = null;
    private Button button_Cancel;
    private Button button_OK;
    private ListBox listBox1;

    public SelectDatabaseForm()
    {
      InitializeComponent();
    }
    protected override void DoIdle()
    {
      button_OK.Enabled = listBox1.SelectedItem is DatabaseInfo;

    }

    #endregion

    public static DatabaseInfo SelectDatabase(bool includeSystem = false)
    {
      using (var form = new SelectDatabaseForm())
      {
        // The system database is recognised by this fixed id and listed only when includeSystem is
        // true.
        var systemDatabaseId = new Guid("00000000-0000-0000-0000-000000000001");
        // Send gets no form here, so nothing is logged, and a failed request throws out of
        // SelectDatabase.
        var dbInfos = RequestBuilder.Create(WebMethod.GET, "api/databases").Send().GetAs<DatabaseInfo[]>();
        var ar = dbInfos
          .Where(i => includeSystem || i.Id != systemDatabaseId)
          .ToArray();
        form.listBox1.Items.AddRange(ar);
        // Null is returned on Cancel or closing the window, and also when OK arrives with nothing
        // selected.
        if (form.ShowDialog() != DialogResult.OK || form.listBox1.SelectedItem == null) return null;
        return (DatabaseInfo)form.listBox1.SelectedItem;
      }
    }
    private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (listBox1.SelectedItem is DatabaseInfo) DialogResult = DialogResult.OK;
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
      this.button_Cancel = new System.Windows.Forms.Button();
      this.button_OK = new System.Windows.Forms.Button();
      this.listBox1 = new System.Windows.Forms.ListBox();
      this.SuspendLayout();
      // 
      // button_Cancel
      // 
      this.button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.button_Cancel.Location = new System.Drawing.Point(261, 120);
      this.button_Cancel.Name = "button_Cancel";
      this.button_Cancel.Size = new System.Drawing.Size(75, 23);
      this.button_Cancel.TabIndex = 0;
      this.button_Cancel.Text = "Cancel";
      this.button_Cancel.UseVisualStyleBackColor = true;
      // 
      // button_OK
      // 
      this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.button_OK.Enabled = false;
      this.button_OK.Location = new System.Drawing.Point(180, 120);
      this.button_OK.Name = "button_OK";
      this.button_OK.Size = new System.Drawing.Size(75, 23);
      this.button_OK.TabIndex = 1;
      this.button_OK.Text = "OK";
      this.button_OK.UseVisualStyleBackColor = true;
      // 
      // listBox1
      // 
      this.listBox1.FormattingEnabled = true;
      this.listBox1.Location = new System.Drawing.Point(12, 12);
      this.listBox1.Name = "listBox1";
      this.listBox1.Size = new System.Drawing.Size(324, 95);
      this.listBox1.TabIndex = 2;
      this.listBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDoubleClick);
      // 
      // SelectDatabaseForm
      // 
      this.AcceptButton = this.button_OK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.button_Cancel;
      this.ClientSize = new System.Drawing.Size(348, 155);
      this.Controls.Add(this.listBox1);
      this.Controls.Add(this.button_OK);
      this.Controls.Add(this.button_Cancel);
      this.Name = "SelectDatabaseForm";
      this.Text = "Select database";
      this.ResumeLayout(false);

    }
  }
}

namespace ApiSamples.DemoForms
{
    using ApiSamples.Forms;
    using ApiSamples.Tools;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Shows metadata reads; both buttons are enabled only while a session is open, since each
    /// request needs the database id.
    /// </summary>
    public class Form_GetMetadata : Form_BaseDatabaseDemo
    {
        private IContainer components = null;

        public Form_GetMetadata()
        {
            this.InitializeComponent();
            base.AddButton("Get the list of entities' names", b => b.Enabled = base.IsSessionOpen, new Action(this.button_MetadataEntities_Click));
            base.AddButton("Get the list of all enums and their details", b => b.Enabled = base.IsSessionOpen, new Action(this.button_MetadataEnums_Click));
        }

        private void button_MetadataEntities_Click()
        {
            // Empty argument array: the id is already interpolated, so no format arguments remain
            // for RequestBuilder.
            RequestBuilder.Create($"api/databases/{base.DatabaseInfo.Id}/metadata/entities", new object[0]).Send(this, true, true, false);
        }

        public void button_MetadataEnums_Click()
        {
            // all=1 asks for every enum with its details, not just names.
            RequestBuilder.Create($"api/databases/{base.DatabaseInfo.Id}/metadata/enums?all=1", new object[0]).Send(this, true, true, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((ISupportInitialize) this.splitContainer1).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            base.SuspendLayout();
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Name = "Form_ConDisc";
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize) this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            base.ResumeLayout(false);
        }
    }
}

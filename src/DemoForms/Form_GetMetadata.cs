/*
 * Demo form that sends two metadata requests for the current database through RequestBuilder: one
 * for entity names and one for enums with the all=1 query. Each button's enabled state is set from
 * IsSessionOpen.
 */
namespace ApiSamples.DemoForms
{
    using ApiSamples.Forms;
    using ApiSamples.Tools;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class Form_GetMetadata : Form_BaseDatabaseDemo
    {
        private IContainer components = null;

        public Form_GetMetadata()
        {
            this.InitializeComponent();
            // The second argument is applied to the button to set Enabled from IsSessionOpen, so
            // requests that need DatabaseInfo are offered only with an open session.
            this.AddButton("Get the list of entities' names", b => b.Enabled = this.IsSessionOpen, this.button_MetadataEntities_Click);
            this.AddButton("Get the list of all enums and their details", b => b.Enabled = this.IsSessionOpen, this.button_MetadataEnums_Click);
        }

        private void button_MetadataEntities_Click()
        {
            // No format arguments: the id is already interpolated, so RequestBuilder has nothing
            // left to fill in.
            RequestBuilder.Create($"api/databases/{this.DatabaseInfo.Id}/metadata/entities").Send(this);
        }

        public void button_MetadataEnums_Click()
        {
            // all=1 is part of the literal URL, matching the button's promise of all enums with
            // their details.
            RequestBuilder.Create($"api/databases/{this.DatabaseInfo.Id}/metadata/enums?all=1").Send(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// splitContainer1 belongs to the base form; its layout is suspended before the scale
        /// settings and resumed in reverse order afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            ((ISupportInitialize) this.splitContainer1).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "Form_ConDisc";
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize) this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

namespace ApiSamples.Forms
{
    using ApiSamples.DemoForms;
    using ApiSamples.Properties;
    using ApiSamples.Tools;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Contents window that opens each sample; the Type stored with each button decides which form
    /// StartSample creates.
    /// </summary>
    public class StartForm : BaseForm
    {
        private Label label1;
        private TextBox textBox1;
        private ButtonContainer buttonContainer;
        private IContainer components = null;

        public StartForm()
        {
            this.InitializeComponent();
            // Hex values are layout sizes in pixels; SetOwnerSize lets the container grow the
            // form's height to fit its buttons while keeping the width.
            this.buttonContainer = new ButtonContainer(this, 0x29, new System.Drawing.Size(12, 12), 0x2a, System.Drawing.ContentAlignment.MiddleLeft, 12);
            this.buttonContainer.SetOwnerSize = i => base.ClientSize = new System.Drawing.Size(base.ClientSize.Width, i);
            this.buttonContainer.AddButton("How to connect, authenticate and disconnect", null, new Action<Button>(this.StartSample), typeof(Form_ConDisc), Resources.connection);
            this.buttonContainer.AddButton("How to get metadata", null, new Action<Button>(this.StartSample), typeof(Form_GetMetadata), Resources.metadata1);
            this.buttonContainer.AddButton("How to get entities data", null, new Action<Button>(this.StartSample), typeof(Form_GetEntities), Resources.entities);
            this.buttonContainer.AddButton("How to create, null, edit and delete entity within a single request", null, new Action<Button>(this.StartSample), typeof(Form_CreateEditEntity_1step), Resources.entities);
            this.buttonContainer.AddButton("How to create and edit entity within multiple requests", null, new Action<Button>(this.StartSample), typeof(Form_CreateEditEntity_EditMode), Resources.entities);
            this.buttonContainer.AddButton("How to get data with selected fields", null, new Action<Button>(this.StartSample), typeof(Form_Query), Resources.entities);
            this.buttonContainer.AddButton("How to get and edit notifications", null, new Action<Button>(this.StartSample), typeof(Form_Notifications), Resources.notification);
            this.buttonContainer.AddButton("How to get analytics data", null, new Action<Button>(this.StartSample), typeof(Form_OLAP), Resources.olap);
            this.buttonContainer.AddButton("How to make full text search query", null, new Action<Button>(this.StartSample), typeof(Form_FullTextSearch), Resources.search);
            this.buttonContainer.AddButton("How to manage jobs", null, new Action<Button>(this.StartSample), typeof(Form_Jobs), Resources.job);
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
            this.label1 = new Label();
            this.textBox1 = new TextBox();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0x4e, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Server address";
            this.textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox1.DataBindings.Add(new Binding("Text", Settings.Default, "BaseAddress", true, DataSourceUpdateMode.OnPropertyChanged));
            this.textBox1.Location = new System.Drawing.Point(0x60, 0x11);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(0x1d3, 20);
            this.textBox1.TabIndex = 3;
            this.textBox1.Text = Settings.Default.BaseAddress;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(0x23f, 670);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.textBox1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.Name = "StartForm";
            this.Text = "Contents";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Hides this window while a sample runs modally and always shows it again in finally, even
        /// after an error.
        /// </summary>
        private void StartSample(Button button)
        {
            base.Hide();
            try
            {
                try
                {
                    // The button Tag must hold a Form type with a public parameterless
                    // constructor, or CreateInstance or the cast throws and the error box appears.
                    using (Form form = (Form) Activator.CreateInstance((Type) button.Tag))
                    {
                        form.Text = button.Text;
                        form.ShowDialog();
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exception)
                {
                    MessageBox.Show("Error: " + exception);
                }
            }
            finally
            {
                base.Show();
            }
        }
    }
}

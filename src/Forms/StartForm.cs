/*
 * Start window that lists every sample form as a button and lets the user edit the server address
 * kept in application settings. StartSample hides this window, creates the form type held by the
 * clicked button by reflection, shows it modally with the button's text as title, and shows this
 * window again however the sample ends.
 */
namespace ApiSamples.Forms
{
    using ApiSamples.DemoForms;
    using ApiSamples.Properties;
    using ApiSamples.Tools;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class StartForm : BaseForm
    {
        private Label label1;
        private TextBox textBox1;
        private ButtonContainer buttonContainer;
        private IContainer components = null;

        public StartForm()
        {
            this.InitializeComponent();
            // The numbers are layout sizes in pixels; SetOwnerSize lets the container grow the
            // form's height to fit its buttons while keeping the width.
            this.buttonContainer = new ButtonContainer(this, 41, new System.Drawing.Size(12, 12), 42, System.Drawing.ContentAlignment.MiddleLeft, 12);
            this.buttonContainer.SetOwnerSize = i => this.ClientSize = new System.Drawing.Size(this.ClientSize.Width, i);
            // StartSample casts the button's Tag to Type and passes it to
            // Activator.CreateInstance, so each type given here must derive from Form and have a
            // public parameterless constructor.
            this.buttonContainer.AddButton("How to connect, authenticate and disconnect", null, this.StartSample, typeof(Form_ConDisc), Resources.connection);
            this.buttonContainer.AddButton("How to get metadata", null, this.StartSample, typeof(Form_GetMetadata), Resources.metadata1);
            this.buttonContainer.AddButton("How to get entities data", null, this.StartSample, typeof(Form_GetEntities), Resources.entities);
            this.buttonContainer.AddButton("How to create, null, edit and delete entity within a single request", null, this.StartSample, typeof(Form_CreateEditEntity_1step), Resources.entities);
            this.buttonContainer.AddButton("How to create and edit entity within multiple requests", null, this.StartSample, typeof(Form_CreateEditEntity_EditMode), Resources.entities);
            this.buttonContainer.AddButton("How to get data with selected fields", null, this.StartSample, typeof(Form_Query), Resources.entities);
            this.buttonContainer.AddButton("How to get and edit notifications", null, this.StartSample, typeof(Form_Notifications), Resources.notification);
            this.buttonContainer.AddButton("How to get analytics data", null, this.StartSample, typeof(Form_OLAP), Resources.olap);
            this.buttonContainer.AddButton("How to make full text search query", null, this.StartSample, typeof(Form_FullTextSearch), Resources.search);
            this.buttonContainer.AddButton("How to manage jobs", null, this.StartSample, typeof(Form_Jobs), Resources.job);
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
        /// The address box is bound to Settings.Default.BaseAddress with OnPropertyChanged, so each
        /// edit updates the setting at once; the fixed border and disabled maximize leave the
        /// height to the button container.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.textBox1 = new TextBox();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Server address";
            this.textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox1.DataBindings.Add(new Binding("Text", Settings.Default, "BaseAddress", true, DataSourceUpdateMode.OnPropertyChanged));
            this.textBox1.Location = new System.Drawing.Point(96, 17);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(467, 20);
            this.textBox1.TabIndex = 3;
            this.textBox1.Text = Settings.Default.BaseAddress;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(575, 670);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "StartForm";
            this.Text = "Contents";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void StartSample(Button button)
        {
            // Hiding first leaves only the sample on screen; the outer finally brings this window
            // back even when creating or showing the sample throws.
            this.Hide();
            try
            {
                try
                {
                    // The using disposes the sample after ShowDialog returns, because a form shown
                    // modally is not disposed when it closes.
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
                    // OperationCanceledException is swallowed silently just above; any other
                    // failure, such as a failed Tag cast or a constructor error, is shown with its
                    // full text.
                    MessageBox.Show("Error: " + exception);
                }
            }
            finally
            {
                this.Show();
            }
        }
    }
}

/*
 * Lays out a vertical stack of full-width buttons on an owner control and keeps their enabled
 * state current by polling on Application.Idle. On each idle pass, every button runs its update
 * delegate, or is enabled when it has none, but all buttons are disabled while a click handler
 * runs. Clicks go through one wrapper that BeforeButtonHandler can veto, that turns exceptions
 * into a message box, and that always clears the running flag afterwards.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using System.Windows.Forms;

namespace ApiSamples.Tools
{
    public class ButtonContainer
    {
        private List<ButtonInfo> buttons = new List<ButtonInfo>();
        private readonly int buttonSize;
        private readonly Control owner;
        private readonly Size margins;
        private readonly ContentAlignment textAlignment;
        private readonly int textSize;
        private readonly int top;
        /// <summary>
        /// True only from after the veto check until the handler and any error message have
        /// finished.
        /// </summary>
        private bool isInButtonHandler = false;

        public ButtonContainer(Control owner, int buttonSize, Size margins, int top, ContentAlignment textAlignment, int textSize)
        {
            this.owner = owner;
            this.buttonSize = buttonSize;
            this.margins = margins;
            this.top = top;
            this.textAlignment = textAlignment;
            this.textSize = textSize;

            // Application.Idle is a static event, so the handler is removed on the first idle pass
            // after the owner is disposed.
            Application.Idle += Application_Idle;
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            if (this.owner.IsDisposed)
            {
                Application.Idle -= Application_Idle;
                return;
            }

            buttons.ForEach(i =>
            {
                if (this.IsInButtonHandler)
                    i.Button.Enabled = false;
                else if (i.Update != null)
                    i.Update(i.Button);
                else if (!i.Button.Enabled)
                    i.Button.Enabled = true;
            });
        }

        public void AddButton(string text, Action<Button> update, Action<Button> handler, object tag = null, Image image = null)
        {
            var button = new Button();
            button.TextAlign = this.textAlignment;
            button.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Rows are spaced by the button height plus half the vertical margin. With top 0,
            // margins (10, 8) and size 30, the third button sits at 8 + 2 × 34 = 76.
            button.Location = new Point(margins.Width, top + margins.Height + buttons.Count * (buttonSize + (margins.Height >> 1)));
            button.Font = new Font(button.Font.FontFamily, textSize);
            button.Name = "button_" + buttons.Count;
            // The width leaves the horizontal margin on both sides, and the right anchor keeps the
            // button stretched when the owner resizes.
            button.Size = new Size(owner.ClientSize.Width - (margins.Width << 1), buttonSize);
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            button.Click += (object o, EventArgs e) => RaiseButtonHandler(button, handler);
            button.Tag = tag;
            button.ImageAlign = ContentAlignment.MiddleLeft;
            button.TextImageRelation = TextImageRelation.ImageBeforeText;
            button.Image = image;
            buttons.Add(new ButtonInfo(button, update));
            owner.Controls.Add(button);

            // Reports the owner height needed: the new bottom edge plus one vertical margin.
            if (this.SetOwnerSize != null)
                this.SetOwnerSize(button.Bounds.Bottom + margins.Height);
        }

        public bool IsInButtonHandler
        {
            get { return this.isInButtonHandler; }
            private set { this.isInButtonHandler = value; }
        }

        private void RaiseButtonHandler(Button button, Action<Button> handler)
        {
            try
            {
                // A false result cancels the click before the running flag is set; the finally
                // block still resets the flag.
                if (BeforeButtonHandler != null && !BeforeButtonHandler(button))
                    return;

                this.IsInButtonHandler = true;

                handler(button);
            }
            catch(Exception e)
            {
                string message;
                // The delegate can supply its own text through the out parameter; otherwise the
                // full exception text is shown.
                if (ButtonExecuteException != null)
                    ButtonExecuteException(e, out message);
                else
                    message = e.ToString();

                MessageBox.Show("Error: " + message);
            }
            finally
            {
                this.IsInButtonHandler = false;
            }
        }

        private class ButtonInfo
        {
            public Button Button { get; private set; }
            public Action<Button> Update { get; private set; }
            public ButtonInfo(Button button, Action<Button> update)
            {
                this.Button = button;
                this.Update = update;
            }
        }

        public OnButtonExecuteException ButtonExecuteException { get; set; }
        public Func<Button, bool> BeforeButtonHandler { get; set; }
        public Action<int> SetOwnerSize { get; set; }
    }
}

/*
 * Base window that centres itself, sets the application icon and forwards Application.Idle to a
 * virtual DoIdle hook.
 */
using System;
using System.Windows.Forms;

namespace ApiSamples.Forms
{
  public partial class BaseForm : Form
  {
    protected BaseForm()
    {
      StartPosition = FormStartPosition.CenterScreen;
      Application.Idle += Application_Idle;
      Icon = Properties.Resources.MainIcon;
    }

    /// <summary>
    /// Application.Idle is static, so the handler unsubscribes once the form is disposed or closed.
    /// </summary>
    void Application_Idle(object sender, EventArgs e)
    {
      if (!IsDisposed)
        DoIdle(); 
      else
        Application.Idle -= Application_Idle;

    }

    protected virtual void DoIdle() { }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      Application.Idle -= Application_Idle;
      base.OnFormClosed(e);
    }

  }
}

using ApiSamples.Forms;
using System;
using System.Windows.Forms;

namespace ApiSamples
{
  /// <summary>
  /// Entry point; STAThread is needed because the forms host a WebBrowser control, which uses COM.
  /// </summary>
  class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      Application.EnableVisualStyles();
      Application.Run(new StartForm());
    }
  }
}

using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;

using Ui.Data;

/// <summary>
/// Ui Project's Define Class
/// </summary>
namespace Ui {
  /// <summary>
  /// Application Class
  /// </summary>
  public partial class App : ISingleInstanceApp {
    private const string Unique = "UNIQUE_Application";

    public static string[] Args;

    /// <summary>
    /// Application`s Main Entry Point
    /// </summary>
    [STAThread]
    public static void Main() {            
      // Only the presence of the registry key is checked, not a service pack level; a missing key
      // ends startup before any window exists.
      RegistryKey vKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\NET Framework Setup\\NDP\\v3.5");
      if (vKey == null) {
        MessageBox.Show("Please install .Net Framework 3.5 SP1 first !");
        return;
      }

      // Only the first instance runs the app; later launches hand their arguments to it and exit.
      if (SingleInstance<App>.InitializeAsFirstInstance(Unique)) {
        var application = new App();
        application.InitializeComponent();
        #region Exception Catch

        try {
          application.Run();
        }                
        catch (Exception ex) {
          string path = Share.GetTempPath();
          string Exceptiondir = string.Format("{0}\\Exception", path);
          string Exceptionpath = System.IO.Path.Combine(Exceptiondir, "CMS_DUMP.log");
          if (!Directory.Exists(Exceptiondir)) {
            Directory.CreateDirectory(Exceptiondir);
          }
          using (FileStream fs = new FileStream(Exceptionpath, FileMode.Append)) {
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine("Exception Time: " + DateTime.Now);
            // Only the inner exception and the outer stack trace are written; an exception with no
            // inner one logs an empty line here.
            sw.WriteLine("Exception: " + ex.InnerException);
            sw.WriteLine("Callstack:");
            sw.WriteLine(ex.StackTrace);
            sw.WriteLine();
            sw.WriteLine("---------------------------------------------------------------------------------------------------------");
            sw.Flush();
          }
          MessageBox.Show("CMS OCCUR EXCEPTION ERROR");
        }
        #endregion
        // Runs after a normal exit and after a logged crash, so the single-instance claim is
        // always released.
        SingleInstance<App>.Cleanup();}
    }
    
    /// <summary>
    /// Notify that another instance of the application tried to launch
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public bool SignalExternalCommandLineArgs(System.Collections.Generic.IList<string> args)
    {
        // Called when a second launch is made; the arguments passed are ignored and the running
        // window is brought forward.
        MainWindow.Activate();
    
        //Return true to show that we want to wake the original instance of our application.
        return true;
    }

    /// <summary>
    /// Application Startup Event Handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Application_Startup(object sender, StartupEventArgs e) {
      Current.Resources = Themes.ThemeManager.GetThemeResourceDictionary(AppDomain.CurrentDomain.BaseDirectory, "ExpressionDark");
      // Args stays null unless at least two arguments are given.
      if (e.Args.Length >= 2)
      {
          Args = e.Args;
      }
    }
  }
}

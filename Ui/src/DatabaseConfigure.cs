/*
 * Makes sure a Cms.mdb file exists in a Database folder under Share.GetTempPath(), writes the
 * embedded Cms resource there only when the file is missing, then passes the path to
 * DatabaseConfig.SetDabaseConfig; any failure is shown in a message box over owner.
 */
using System;
using Ui.Systems;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using DataLayer;

#pragma warning disable 1591

namespace Ui
{
    class DatabaseConfigure
    {
        internal static void SetDabaseConfiguration(Window owner)
        {
            try
            {
                string savePath = Path.Combine(Share.GetTempPath(), "Database");
                string filePath = Path.Combine(savePath, "Cms.mdb");
                if (!File.Exists(filePath))
                {
                    if (!Directory.Exists(savePath))
                    {
                        Directory.CreateDirectory(savePath);
                    }

                    // An existing file is never overwritten, so changes made to it persist across
                    // later calls.
                    byte[] fileBuffer = global::Ui.Properties.Resources.Cms;
                    FileStream fs = new FileStream(filePath, FileMode.Create);
                    fs.Write(fileBuffer, 0, fileBuffer.Length);
                    fs.Close();
                }
                DatabaseConfig.SetDabaseConfig(filePath);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(owner, string.Concat("Error Code: ", 0, " ", ex.Message), "Error",
               MessageBoxButtonEx.OK, MessageBoxImage.Hand);
            }
        }
    }
}

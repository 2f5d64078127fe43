/*
 * Starts the Windows Forms client only when no other instance in the same session holds the named
 * mutex; otherwise it warns and exits. The first instance marks the execution context as client
 * and makes sure a non-empty configuration file sits beside the entry assembly. It then
 * initializes XML persistence from that file and runs MainForm. Any exception from that setup or
 * from the form loop is logged and shown in a message box.
 */
#region namespace declarations

using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using Zaldano.SqlBak.Installation;
using ZALDANO;

#endregion

namespace Zaldano.SqlBak
{
    static class Program
    {
        /// <summary>
        /// The out argument sets firstInstance while the static fields initialize. firstInstance
        /// has no initializer of its own, so nothing resets it afterwards.
        /// </summary>
        static Mutex mutex =
            new Mutex (false, "Local\\SQLBAKAPP", out firstInstance);
        static bool firstInstance;
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (firstInstance)
            {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    try
                    {
                        CurrentContext.Execution = ExecutionContext.Client;

                        string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                        string configFile = Path.Combine(path, @"SqlBak.Configuration.xml");

                        Debug.WriteLine(configFile);

                        FileInfo config = new FileInfo(configFile);
                        // A missing or zero-length file is replaced with a newly written one
                        // before persistence reads it.
                        if (!config.Exists || config.Length == 0)
                        {
                            //Create a config file in the current directory
                            CreateConfig.WriteConfig(configFile);
                        }

                        // This must run after the file check, so persistence always loads a file
                        // that exists.
                        XmlPersistence.InitializeXmlPersistence(configFile);
                        Application.Run(new MainForm());
                    }
                    catch (System.Xml.XmlException xex)
                    {
                        Logger.Log(xex);
                        MessageBox.Show("Invalid configuration file; error is not recoverable.\nPlease contact technical support", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);

                    }
                    catch (InvalidOperationException xex)
                    {
                        Logger.Log(xex);
                        MessageBox.Show("Invalid configuration file; error is not recoverable.\nPlease contact technical support", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {
                        // Unlike the two configuration cases, this message includes the full
                        // exception text.
                        Logger.Log(ex);
                        MessageBox.Show("A runtime exception has occurred within SqlBak; error is not recoverable.\nPlease restart SqlBak " + ex.ToString(), "Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
            }
            else
            {
                MessageBox.Show("SqlBak is already running!", "Alert", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            
            
            
        }
    }
}

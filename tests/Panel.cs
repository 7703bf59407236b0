using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GraphTest;
using Xunit;
using DataObject = RaldaVia.Communication.DataObject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InfoPanel.Tests
{
    /// <summary>
    /// Test helpers: the stand-in started on the address of the test config's "MsgService"
    /// endpoint, and a real MainForm run from the output folder.
    /// </summary>
    internal static class Panel
    {
        /// <summary>
        /// Starts the stand-in as it runs beside the panel, a process of its own listening on the
        /// address of its own config, and returns once it listens.
        /// </summary>
        public static IDisposable Host()
        {
            var stub = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MsgService.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Assert.StartsWith("Listening", stub.StandardOutput.ReadLine());
            return new Stub { Process = stub };
        }

        private sealed class Stub : IDisposable
        {
            public Process Process;

            public void Dispose()
            {
                Process.Kill();
                Process.WaitForExit();
                Process.Dispose();
            }
        }

        /// <summary>Shows a MainForm (its Load loads and draws) with its own scrolling stopped.</summary>
        public static MainForm Show()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var form = new MainForm();
            form.Show();
            form.StopTimer();
            Application.DoEvents();
            return form;
        }

        public static DataObject Data()
        {
            return DataObject.Deserialize(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schedule.xml")));
        }

        public static T Get<T>(this MainForm form, string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Call(this object target, string name, params object[] args)
        {
            target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        public static void Tick(this MainForm form, string timer)
        {
            form.Call(timer, form, EventArgs.Empty);
        }
    }
}

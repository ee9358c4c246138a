using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using IndustryReferences;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the app as a fresh install (an empty local data folder and no open database), the web
    /// service stand-in on localhost:5080, and the phone stand-in in this process.
    /// </summary>
    public static class AppHost
    {
        static Process service;

        public static void FreshInstall()
        {
            var folder = Path.Combine(Path.GetTempPath(), "siref-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Globals.isLoadingNews = false;
            Globals.isLoadingVideos = false;
        }

        /// <summary>A fresh install started on the phone; the first screen is in Screen.</summary>
        public static Phone.Phone StartPhone(out string screen, params string[] extras)
        {
            FreshInstall();
            return StartAgain(out screen, extras);
        }

        /// <summary>The app started again on the same install (its data folder kept), as after a quit.</summary>
        public static Phone.Phone StartAgain(out string screen, params string[] extras)
        {
            var phone = new Phone.Phone();
            screen = phone.Start(Phone.Phone.LauncherActivity(typeof(IndustryReferences.Droid.MainActivity).Assembly), extras);
            return phone;
        }

        /// <summary>Sends commands one by one and returns the last screen.</summary>
        public static string Send(this Phone.Phone phone, params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
                screen = phone.Send(command);
            return screen;
        }

        public static void StartService()
        {
            if (service != null && !service.HasExited)
                return;
            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "WebService", "bin", configuration, "net10.0", "WebService.dll"));
            service = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://localhost:5080") { RedirectStandardOutput = true, UseShellExecute = false });
            service.OutputDataReceived += (s, e) => { };
            service.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => StopService();
            using (var client = new HttpClient())
            {
                for (var i = 0; i < 100; i++)
                {
                    try
                    {
                        client.GetStringAsync("http://localhost:5080/filter?language=en&key=").Wait();
                        return;
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            throw new InvalidOperationException("The web service stand-in did not start");
        }

        public static void StopService()
        {
            if (service != null && !service.HasExited)
            {
                service.Kill();
                service.WaitForExit();
            }
            service = null;
        }
    }
}

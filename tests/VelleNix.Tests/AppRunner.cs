using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelleNix.Tests
{
    /// <summary>Starts the program as the host does, on a fresh settings folder and a server data folder.</summary>
    public static class AppRunner
    {
        public static string SampleData = Path.Combine(AppContext.BaseDirectory, "ServerData");

        public static MainPage Start(string dataFolder = null, bool newStorage = true)
        {
            if (newStorage)
                Environment.SetEnvironmentVariable("VELLENIX_STORAGE", Path.Combine(Path.GetTempPath(), "VelleNixTests", Guid.NewGuid().ToString()));
            Environment.SetEnvironmentVariable("GIS_SERVER_DATA", dataFolder ?? SampleData);
            MessageBox.Shown.Clear();
            Host.Program.Start();
            Dispatcher.Run();
            return Page;
        }

        public static MainPage Page { get { return (MainPage)Application.Current.RootVisual; } }

        /// <summary>A copy of the sample data, so that saved edits stay in one test; files may replace services.</summary>
        public static string CopyData(params (string Service, string Json)[] services)
        {
            string folder = Path.Combine(Path.GetTempPath(), "VelleNixTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(SampleData))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            foreach ((string service, string json) in services)
                File.WriteAllText(Path.Combine(folder, service + ".json"), json);
            return folder;
        }

        public static T Find<T>(this FrameworkElement element, string name)
        {
            return (T)element.FindName(name);
        }
    }
}

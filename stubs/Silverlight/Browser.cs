// Stand-in for what the Silverlight plug-in gets from the browser and the machine: HtmlPage
// (confirm and submit), IsolatedStorageSettings (a file in the folder that VELLENIX_STORAGE
// names) and the UI thread's Dispatcher queue.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
        public static HtmlDocument Document { get; } = new HtmlDocument();
    }

    public class HtmlWindow
    {
        /// <summary>The answer the user gives to every confirm; the host sets it.</summary>
        public static bool ConfirmAnswer { get; set; }

        public bool Confirm(string confirmText)
        {
            Console.WriteLine("Confirm: " + confirmText + " " + (ConfirmAnswer ? "yes" : "no"));
            return ConfirmAnswer;
        }
    }

    public class HtmlDocument
    {
        /// <summary>The host reloads the page on it.</summary>
        public static event Action Submitted;

        public void Submit() { Submitted?.Invoke(); }
    }
}

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageSettings : Dictionary<string, object>
    {
        static string FilePath
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("VELLENIX_STORAGE") ?? Path.Combine(Path.GetTempPath(), "VelleNix");
                return Path.Combine(folder, "ApplicationSettings.txt");
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                IsolatedStorageSettings settings = new IsolatedStorageSettings();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                        settings[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                return settings;
            }
        }

        public bool Contains(string key) { return ContainsKey(key); }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, this.Select(o => o.Key + "=" + o.Value));
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>The UI thread's queue: asynchronous completions wait here until the host runs it.</summary>
    public class Dispatcher
    {
        static readonly Queue<Action> Queue = new Queue<Action>();

        public static void BeginInvoke(Action a) { Queue.Enqueue(a); }

        public static void Run()
        {
            while (Queue.Count > 0)
                Queue.Dequeue()();
        }
    }
}

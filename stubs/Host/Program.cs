// Stand-in for the Silverlight plug-in: creates VelleNix.App, raises Startup, raises Loaded for
// the root visual, runs the Dispatcher queue, starts a new App when the page is submitted (a
// reload) and exits when nothing is queued. VELLENIX_CONFIRM=yes answers the browser's confirm.
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Threading;

namespace Host
{
    public static class Program
    {
        public static int Main()
        {
            HtmlWindow.ConfirmAnswer = Environment.GetEnvironmentVariable("VELLENIX_CONFIRM") == "yes";
            Start();
            Dispatcher.Run();
            return 0;
        }

        /// <summary>Loads the page; a reload is queued each time the page is submitted.</summary>
        public static VelleNix.App Start()
        {
            HtmlDocument.Submitted -= Reload;
            HtmlDocument.Submitted += Reload;
            VelleNix.App app = new VelleNix.App();
            app.RaiseStartup();
            Console.WriteLine("Root visual: " + app.RootVisual);
            ((FrameworkElement)app.RootVisual).RaiseLoaded();
            return app;
        }

        static void Reload()
        {
            Console.WriteLine("Page submitted: reloading");
            Dispatcher.BeginInvoke(() => Start());
        }
    }
}

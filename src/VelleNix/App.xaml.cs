using System;
using System.IO;
using System.Windows;
using System.Windows.Resources;
using VelleNix.Classes;

namespace VelleNix
{
    public partial class App : Application
    {
        /// <summary>
        /// The query layers that the searches and the report use.
        /// </summary>
        public ApplicationConfig AppConfig { get; set; }

        public App()
        {
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The configuration ships embedded in the application, as app.config does.
            StreamResourceInfo info = Application.GetResourceStream(new Uri("VelleNix;component/ApplicationConfig.xml", UriKind.Relative));
            using (StreamReader reader = new StreamReader(info.Stream))
            {
                this.AppConfig = ApplicationConfig.Deserialize(reader.ReadToEnd());
            }

            this.RootVisual = new MainPage();
        }
    }
}

/*
 * Exposes one shared resource object as a bindable property; assigning the property raises a
 * change notification so bound views read its strings again.
 */
using System.ComponentModel;
using VelleNix.Resources;

namespace VelleNix.Common
{
    public class CustomLocalization : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every instance hands out the same resource object.
        /// </summary>
        static SollenexResource _string = new SollenexResource();
        public SollenexResource GetStringLibrary
        {
            get { return _string; }

            set
            {
                // The assigned value is not stored; only the notification is raised.
                OnPropertyChanged("GetStringLibrary");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

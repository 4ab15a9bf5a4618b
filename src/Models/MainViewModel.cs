/*
 * View model that exposes a bindable collection of three Image views and a Command. It implements
 * INotifyPropertyChanged so that bindings refresh when MyItemsSource is replaced.
 */
using System.ComponentModel;

namespace ZenroRix.Models
{
    public class MainViewModel : INotifyPropertyChanged
    {
        public MainViewModel()
        {
            // Each image loads a bundled file by name and uses AspectFit, which scales it to fit
            // inside its bounds without cropping. Because the list is an ObservableCollection,
            // adds and removes raise their own change events without going through
            // PropertyChanged.
            MyItemsSource = new System.Collections.ObjectModel.ObservableCollection<View>
            {
                  new Microsoft.Maui.Controls.Image { 
                        Source = "banner_01.png",
                        Aspect = Aspect.AspectFit,
                    },
                  new Microsoft.Maui.Controls.Image
                    {
                        Source = "banner_02.png",
                        Aspect = Aspect.AspectFit,
                    },
                  new Microsoft.Maui.Controls.Image
                    {
                        Source = "banner_03.png",
                        Aspect = Aspect.AspectFit,
                    }
            };
            MyCommand = new Command(() => { 
            });
        }

        private System.Collections.ObjectModel.ObservableCollection<View> _myItemsSource;

        public System.Collections.ObjectModel.ObservableCollection<View> MyItemsSource
        {
            get { return _myItemsSource; }
            // PropertyChanged fires only when the whole collection is swapped. The name passed
            // must match the property name exactly, or bound views will not update.
            set { _myItemsSource = value; OnPropertyChanged("MyItemsSource"); }
        }

        public Command MyCommand { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call makes raising the event a no-op when nothing is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}

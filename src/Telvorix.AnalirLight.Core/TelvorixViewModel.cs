using System.Collections.Generic;
using System.ComponentModel;

namespace Telvorix.AnalirLight.Core
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a field takes a new value.
    /// </summary>
    public class TelvorixViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

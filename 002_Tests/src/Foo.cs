/*
 * Serves as the change-notifying source for the binding tests: each setter stores a new value and
 * raises PropertyChanged with the property's name, Next links instances into chains, and both
 * Method overloads return results built from Property.
 */
using System.ComponentModel;

namespace Tests
{
    internal sealed class Foo : INotifyPropertyChanged
    {
        private string _property;
        private int _intProperty;
        private Foo _next;

        public string Property
        {
            get { return _property; }
            set
            {
                // An equal value returns before raising the event, so assigning the same value
                // never causes a refresh.
                if (Property == value) return;
                _property = value;
                OnPropertyChanged("Property");
            }
        }

        public int IntProperty
        {
            get { return _intProperty; }
            set
            {
                if (IntProperty == value) return;
                _intProperty = value;
                OnPropertyChanged("IntProperty");
            }
        }

        public Foo Next
        {
            get { return _next; }
            set
            {
                if (Next == value) return;
                _next = value;
                OnPropertyChanged("Next");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null) propertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public string Method()
        {
            return Property + Property;
        }

        public string Method(string parameter)
        {
            return Property + parameter;
        }
    }
}

/*
 * A list entry with a name and an Available flag that raises PropertyChanged, carrying the
 * property's name, whenever either one is set to a different value; setting the same value again
 * raises nothing.
 */
using System;
using System.ComponentModel;

namespace GuiTemplates
{
    public class CheckableListItem : INotifyPropertyChanged
    {
        private String name;
        private Boolean available;
        public event PropertyChangedEventHandler PropertyChanged;

        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                if (this.name == value)
                    return;
                this.name = value;
                OnNotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// AbstractFilterMethod listens for the "Available" name on PropertyChanged to raise its
        /// own FilterChanged.
        /// </summary>
        public virtual Boolean Available
        {
            get { return available; }
            set
            {
                if (this.available == value)
                    return;
                this.available = value;
                OnNotifyPropertyChanged("Available");
            }
        }

        private void OnNotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }


    }
}

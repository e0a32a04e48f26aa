using System.ComponentModel;

namespace AlarmWPF
{
    /// <summary>
    /// One row of dgTagResult. TagRead updates Rssi, Count, Ant and Data of a row already shown,
    /// so each setter raises PropertyChanged.
    /// </summary>
    class Tag : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private int id;
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        private string epc;
        public string Epc
        {
            get
            {
                return epc;
            }

            set
            {
                epc = value;
                OnPropertyChanged("Epc");
            }
        }

        private int ant;
        public int Ant
        {
            get
            {
                return ant;
            }

            set
            {
                ant = value;
                OnPropertyChanged("Ant");
            }
        }

        private string data;
        public string Data
        {
            get
            {
                return data;
            }

            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        private int rssi;
        public int Rssi
        {
            get
            {
                return rssi;
            }

            set
            {
                rssi = value;
                OnPropertyChanged("Rssi");
            }
        }

        private int count;
        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                count = value;
                OnPropertyChanged("Count");
            }
        }
    }
}

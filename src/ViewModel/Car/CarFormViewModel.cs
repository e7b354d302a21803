/*
 * Abstract form for entering a car. The user edits Consumption in metric units; the value is
 * clamped, then stored on Car converted to the unit chosen in settings. Subclasses call InitCar to
 * create the Car and hook its PropertyChanged, so SaveCommand re-checks whether saving is allowed.
 * Subclasses also implement the navigation, journal and save steps the commands invoke. InitCar
 * must run before Consumption is set, because the setter writes to Car.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using CarTracking.Model;
using CarTracking.Services;
using CarTracking.Units;

namespace CarTracking.ViewModel.Car
{
    public abstract class CarFormViewModel : ViewModelBaseEx
    {
        #region Protected Properties

        protected double _consumption;

        protected CarConsumption carConsumption;

        #endregion Protected Properties

        #region Public Properties

        public Model.Car Car
        {
            get;
            protected set;
        }

        public double Consumption
        {
            get
            {
                return _consumption;
            }

            set
            {
                // Clamps to 0.1..500.0, e.g. 0 becomes 0.1 and 800 becomes 500, so a value set
                // through this property always passes SaveCanExecute's range check.
                double val = value < 0.1 ? 0.1 : value > 500.0 ? 500.0 : value;
                _consumption = val;
                RaisePropertyChanged(() => Consumption);
                // Car holds the value converted from metric to Settings.Unit and rounded to five
                // decimals; Car must be non-null here.
                Car.Consumption = Math.Round(carConsumption.ConvertFromMetric(val, Settings.Unit), 5);
            }
        }

        public string ConsumptionUnit
        {
            get
            {
                return CarConsumption.GetUnitName(Settings.Unit);
            }
        }

        public RelayCommand NavigatedToCommand
        {
            get;
            private set;
        }

        public RelayCommand RemovedFromJournalCommand
        {
            get;
            private set;
        }

        public RelayCommand SaveCommand
        {
            get;
            protected set;
        }

        public Boolean SaveCanExecute
        {
            get
            {
                // Saving needs a car with a non-blank name and a consumption inside the same
                // 0.1..500.0 range the setter clamps to.
                return (Car != null && !String.IsNullOrWhiteSpace(Car.Name) && _consumption >= 0.1 && _consumption <= 500.0);
            }
        }

        #endregion Public Properties

        #region Constructors

        public CarFormViewModel(INavigationService navigationService, SettingsService settingsService)
        {
            navigation = navigationService;
            Settings = settingsService;
            Init();
            InitCommands();
        }

        #endregion Constructors

        #region Methods

        protected void CarPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any car property change re-queries SaveCanExecute, so a bound save control is
            // enabled or disabled to match.
            SaveCommand.RaiseCanExecuteChanged();
        }

        private void Init()
        {
            carConsumption = new CarConsumption();
        }

        protected void InitCar()
        {
            Car = new Model.Car();
            // Subscribing lets edits to the car's own properties, such as Name, update
            // SaveCommand.
            Car.PropertyChanged += CarPropertyChanged;
        }

        protected void InitCommands()
        {
            NavigatedToCommand = new RelayCommand(() => { NavigatedTo(); });
            RemovedFromJournalCommand = new RelayCommand(() => { RemovedFromJournal(); });
            // SaveCommand wraps the abstract Save and is allowed only while SaveCanExecute is
            // true.
            SaveCommand = new RelayCommand(Save, () => SaveCanExecute);
        }

        protected abstract void NavigatedTo();

        protected abstract void RemovedFromJournal();

        protected abstract void Save();

        #endregion Methods
    }
}

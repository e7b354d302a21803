/*
 * Computes yearly and per-month driving totals (distance, time, fuel, cost) for the year of Date.
 * It lets the view step between years and switch between a distance display and a consumption
 * display. Changing Date starts Refresh, which saves pending database changes, then either takes
 * the year from a per-year cache or builds it month by month from the trip stats, and then
 * restores a valid selected month. While a refresh runs, CommandsCanExecute is false and every
 * command is disabled.
 */
using CarTracking.Logs;
using CarTracking.Model.Stats;
using CarTracking.Resources;
using CarTracking.Services;
using CarTracking.Units;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CarTracking.ViewModel
{
    public class StatsViewModel : ViewModelBaseEx
    {
        #region Fields

        private bool _commandsCanExecute;
        private DateTime _date;
        private bool _isDistance;
        private int _selectedIndex;
        private YearStats _year;
        private CarConsumption carConsumption;
        private FuelPriceConverter fuelPriceConverter;
        private LengthConverter lengthConverter;
        #endregion

        public StatsViewModel(INavigationService navigationService, DatabaseService dbService, SettingsService settingsService)
        {
            navigation = navigationService;
            db = dbService;
            Settings = settingsService;
            // Commands are created before Init because Init sets Date and IsDistance, and their
            // setters start Refresh and raise CanExecuteChanged on these commands.
            InitCommands();
            Init();
            Refresh();
        }

        #region Properties

        public bool ConsumptionCanExecute
        {
            get { return CommandsCanExecute && IsDistance; }
        }

        public bool CommandsCanExecute
        {
            get
            {
                return _commandsCanExecute;
            }

            private set
            {
                // Every command's CanExecute reads this value, so each one is told to re-query it
                // when it changes.
                if (Set(() => CommandsCanExecute, ref _commandsCanExecute, value))
                {
                    RefreshCommand.RaiseCanExecuteChanged();
                    DistanceCommand.RaiseCanExecuteChanged();
                    ConsumptionCommand.RaiseCanExecuteChanged();
                    NextYearCommand.RaiseCanExecuteChanged();
                    PrevYearCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand ConsumptionCommand { get; set; }

        public string CurrencySymbol
        {
            get { return RegionInfo.CurrentRegion.CurrencySymbol; }
        }

        public bool DistanceCanExecute
        {
            get { return CommandsCanExecute && !IsDistance; }
        }

        public RelayCommand DistanceCommand { get; private set; }

        public DateTime Date
        {
            get { return _date; }
            private set
            {
                if (Set(() => Date, ref _date, value))
                {
                    Refresh();
                }
            }
        }

        public string DistanceUnit
        {
            get { return lengthConverter.GetUnitName(Settings.Unit); }
        }

        public string FuelUnit
        {
            get
            {
                return Settings.Unit == Unit.Metric ? AppResources.Litre : AppResources.Gallon;
            }
        }

        public bool NextYearCanExecute
        {
            // Only years before the current one can move forward, so Date never goes past this
            // year; going back stops at 2000.
            get { return CommandsCanExecute ? Date.Year < DateTime.Now.Year : false; }
        }

        public RelayCommand NextYearCommand { get; private set; }

        public bool PrevYearCanExecute
        {
            get { return CommandsCanExecute ?  Date.Year > 2000 : false; }
        }

        public RelayCommand PrevYearCommand { get; private set; }

        public RelayCommand RefreshCommand { get; private set; }

        public RelayCommand RemovedFromJournalCommand { get; private set; }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // A -1 from the view is ignored so the chosen month survives; CheckSelectedIndex
                // writes the field directly.
                if (value == -1)
                    return;

                Set(() => SelectedIndex, ref _selectedIndex, value);
            }
        }

        public bool IsDistance
        {
            get { return _isDistance; }
            set
            {
                if (Set(() => IsDistance, ref _isDistance, value))
                {
                    DistanceCommand.RaiseCanExecuteChanged();
                    ConsumptionCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public YearStats Year
        {
            get { return _year; }
            set
            {
                Set(() => Year, ref _year, value);
            }
        }

        /// <summary>
        /// Computed years keyed by year number; Refresh fills it and reuses an entry unless it is
        /// forced to recompute.
        /// </summary>
        private IDictionary<int, YearStats> Years { get; set; }

        #endregion

        #region Methods

        private double CalcDistancePerc(double distance, double totalDistance)
        {
            // A year with no distance gives 0 instead of dividing by zero.
            if (totalDistance <= 0)
                return 0;

            return (100 * distance) / totalDistance;
        }

        private MonthStats CalcMonth(DateTime from, DateTime to)
        {
            double distance = 0;
            double elapsedTime = 0;
            double fuel = 0;
            double tripFuel = 0;
            double price = 0;

            var results = db.GetStatsAsync(from, to);
            var stats = results.ToList();

            // With no trips in the range, every total stays 0.
            if (stats.Count() > 0)
            {
                // Distances are summed in metric units and converted once to the unit chosen in
                // Settings.
                distance = lengthConverter.ConvertFromMetric(
                    stats.Sum(s => s.Distance), Settings.Unit);
                elapsedTime = stats.Sum(s => s.ElapsedTime);

                // Fuel is worked out per trip because each trip carries its own consumption and
                // fuel price. For example, trips using 3 and 2 at prices 1.5 and 2 give fuel 5 and
                // cost 4.5 + 4 = 8.5.
                for (int i = 0; i < stats.Count; i++)
                {
                    tripFuel = carConsumption.Calculate(stats[i].Distance, stats[i].CarConsumption, Settings.Unit);
                    fuel += tripFuel;
                    price += tripFuel * fuelPriceConverter.ConvertFromMetric(stats[i].FuelPrice, Settings.Unit);
                }
            }

            return new MonthStats(distance, elapsedTime, fuel, price, from);
        }

        private YearStats CalcYear()
        {
            double distance = 0;
            double fuel = 0;
            double price = 0;
            double elapsedTime = 0;

            // Calculate for the current month and not the next
            int monthsCount = Date.Year >= DateTime.Now.Year ? DateTime.Now.Month : 12;

            var fromDate = new DateTime(Date.Year, 1, 1);
            // Each range runs from the first of the month to one second before the next, e.g. 1
            // January 00:00:00 to 31 January 23:59:59.
            var toDate = fromDate.AddMonths(1).AddSeconds(-1);

            var months = new List<MonthStats>();

            for (int i = 0; i < monthsCount; i++)
            {
                var month = CalcMonth(fromDate, toDate);

                distance += month.Distance;
                fuel += month.Fuel;
                price += month.Price;
                elapsedTime += month.ElapsedSeconds;

                months.Add(month);

                fromDate = fromDate.AddMonths(1);
                toDate = fromDate.AddMonths(1).AddSeconds(-1);
            }

            // Shares need the finished year total, so they are filled in a second pass; a month of
            // 150 in a year of 600 gets 25.
            for (int i = 0; i < months.Count; i++)
            {
                months[i].DistancePerc = CalcDistancePerc(months[i].Distance, distance);
            }

            return new YearStats(distance, elapsedTime, fuel, price, months);
        }

        private void CheckSelectedIndex()
        {
            // This happens when moving from a past year of 12 months to the current year with
            // fewer, e.g. index 10 when only 3 months exist. The field is then set to the last
            // month, which in the current year is the current month.
            if (SelectedIndex >= Year.Months.Count)
                _selectedIndex = Year.Months.Count - 1;

            RaisePropertyChanged(() => SelectedIndex);
        }
        
        private void ToggleDistance()
        {
            IsDistance = !IsDistance;
        }

        private void Init()
        {
            carConsumption = new CarConsumption();
            fuelPriceConverter = new FuelPriceConverter();
            lengthConverter = new LengthConverter();
            Years = new Dictionary<int, YearStats>();
            // Years must exist before this line, since the Date setter starts Refresh; that
            // refresh yields at its first await, so _selectedIndex and IsDistance are set before
            // it reads them.
            Date = DateTime.Now.Date;
            _selectedIndex = -1;
            IsDistance = true;
        }

        private void InitCommands()
        {
            RemovedFromJournalCommand = new RelayCommand(RemovedFromJournal);

            PrevYearCommand = new RelayCommand(PrevYear, () => PrevYearCanExecute);

            NextYearCommand = new RelayCommand(NextYear, () => NextYearCanExecute);

            // DistanceCommand is enabled only while IsDistance is false and ConsumptionCommand
            // only while it is true; both run ToggleDistance, so the pair acts as a two-way switch.
            DistanceCommand = new RelayCommand(ToggleDistance, () => DistanceCanExecute);

            ConsumptionCommand = new RelayCommand(ToggleDistance, () => ConsumptionCanExecute);

            RefreshCommand = new RelayCommand(
                () => { Refresh(true); },
                () => CommandsCanExecute);

            CommandsCanExecute = true;
        }

        private void NextYear()
        {
            Date = Date.AddYears(1);
        }

        private void PrevYear()
        {
            Date = Date.AddYears(-1);
        }

        private async void Refresh(bool force = false)
        {
            SetProgressBar(AppResources.Loading, true);
            CommandsCanExecute = false;

            // Yields once so the loading state can be shown before the year calculation, which
            // runs synchronously.
            await Task.Delay(50);

            try
            {
                // Pending changes are saved first so the stats queries see them; a failure is only
                // logged, and the stats are still computed.
                db.SubmitChanges(ConflictMode.ContinueOnConflict);                
            }
            catch (Exception e)
            {
                Log.Write(e);
            }

            if (!Years.ContainsKey(Date.Year) || force)
            {
                Year = CalcYear();
                Years[Date.Year] = Year;
            }
            else
                Year = Years[Date.Year];

            if (SelectedIndex == -1)
                SetCurrentMonth();
            else
                CheckSelectedIndex();

            // Each refresh returns the view to the distance display.
            IsDistance = true;
            CommandsCanExecute = true;
            ResetProgressBar();                       
        }

        private void RemovedFromJournal()
        {
            // Resets to today. The setter starts Refresh only if the date actually changes, while
            // the current month is selected either way.
            Date = DateTime.Now.Date;
            SetCurrentMonth();
        }

        private void SetCurrentMonth()
        {
            SelectedIndex = DateTime.Now.Month - 1;
        }

        #endregion
    }
}

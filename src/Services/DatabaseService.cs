/*
 * Runs a LINQ to SQL data context over an on-device SQL CE file and gives the app its trip data.
 * Constructing it runs Init, which either builds a new database with three default pins or, for an
 * existing file, reloads those pins by ids 1, 2 and 3 and adds the navigation tables while the
 * schema version is still 0. The list methods run their queries at once on the calling thread and
 * return tasks that are already complete. The stats methods return deferred queries that group
 * waypoints per trip over a date range, and the today, week and month variants all end the range
 * at the current time.
 */
using CarTracking.Model;
using CarTracking.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Phone.Data.Linq;
using CarTracking.Model.Stats;
using CarTracking.Logs;
using CarTracking.Resources;

namespace CarTracking.Services
{
    public class DatabaseService : DataContext
    {
        public const string ConnectionString = "Data Source=isostore:/CarTracking.sdf";
        public Pin FinishPin { get; private set; }
        public Pin NonePin { get; private set; }
        public Pin StartPin { get; private set; }

        public const string DatabaseName = "CarTracking.sdf";
        public Table<Car> Cars;
        public Table<Navigation> Navigation;
        public Table<NavigationWaypoint> NavigationWaypoints;
        public Table<Pin> Pins;
        public Table<Trip> Trips;
        public Table<Waypoint> Waypoints;

        public DatabaseService() : base(ConnectionString)
        {
            Init();
        }

        /// <summary>
        /// Inserted in the order none, start, finish, because InitPins later reads these pins back
        /// as ids 1, 2 and 3, and GetPinsAsync(int) leaves out waypoints whose pin id is 1.
        /// </summary>
        private void CreateDefaultPins()
        {
            this.NonePin = new Pin(AppResources.NonePin, AccentColor.Black);
            this.StartPin = new Pin(AppResources.Start, AccentColor.Black);
            this.FinishPin = new Pin(AppResources.Finish, AccentColor.Black);
            Pins.InsertOnSubmit(this.NonePin);
            Pins.InsertOnSubmit(this.StartPin);
            Pins.InsertOnSubmit(this.FinishPin);
            SubmitChanges();
        }

        /// <summary>
        /// SingleOrDefault returns null when no car has the name and throws when more than one
        /// does.
        /// </summary>
        public Car GetCar(string name)
        {
            return Cars.SingleOrDefault(c => c.Name == name);
        }

        public Task<IList<Car>> GetCarsAsync()
        {
            var result = new TaskCompletionSource<IList<Car>>();

            var list = Cars.ToList();

            result.SetResult(list);
            return result.Task;
        }

        public Task<IList<Trip>> GetFavouriteTripsAsync()
        {
            var result = new TaskCompletionSource<IList<Trip>>();

            // Favourites come back newest first.
            var list = Trips.Where(t => t.Favourite == true).OrderByDescending(t => t.Created).ToList();

            result.SetResult(list);
            return result.Task;
        }

        public IQueryable<CurrentStats> GetMonthStatsAsync()
        {
            var now = DateTime.Now;
            // Moves back to the 1st of the current month: on the 17th, AddDays(1 - 17) goes back
            // 16 days, and Date drops the time of day.
            return GetStatsAsync(now.AddDays(1 - DateTime.Today.Day).Date);
        }

        public Task<IList<Navigation>> GetNavigationAsync()
        {
            var result = new TaskCompletionSource<IList<Navigation>>();
            var list = Navigation.OrderByDescending(n => n.Created).ToList();

            result.SetResult(list);
            return result.Task;
        }

        private Task<Pin> GetPinAsync(int id)
        {
            var result = new TaskCompletionSource<Pin>();

            var pin = Pins.SingleOrDefault(p => p.Id == id);

            result.SetResult(pin);
            return result.Task;
        }

        /// <summary>
        /// Throws if two pins share a title.
        /// </summary>
        public Pin GetPin(string title)
        {
            return Pins.SingleOrDefault(p => p.Title == title);
        }

        public Task<IList<Pin>> GetPinsAsync()
        {
            var result = new TaskCompletionSource<IList<Pin>>();
            result.SetResult(Pins.ToList());
            return result.Task;
        }

        public Task<IList<Waypoint>> GetPinsAsync(int tripId)
        {
            var result = new TaskCompletionSource<IList<Waypoint>>();

            // Skips waypoints on pin id 1, the none pin that InitPins loads, so only real markers
            // are listed.
            var list = Waypoints.Where(w => w.tripId == tripId && w.Pin.Id !=1).ToList();

            result.SetResult(list);
            return result.Task;
        }

        private IQueryable<CurrentStats> GetStatsAsync(DateTime from)
        {
            return GetStatsAsync(from, DateTime.Now);
        }

        public IQueryable<CurrentStats> GetStatsAsync(DateTime dtFrom, DateTime dtTo)
        {
            // The query is not run until enumerated. Each waypoint's date is compared with the
            // bounds converted to UTC. Each trip yields its span inside the range, so distance
            // readings of 12.5 and 40.0 give 27.5. Fuel price and consumption come from the
            // group's first waypoint, and every waypoint in the group belongs to the same trip.
            return Waypoints
                .Where(w => w.AbsoluteTime.Date >= dtFrom.ToUniversalTime()
                            && w.AbsoluteTime.Date <= dtTo.ToUniversalTime())
                .GroupBy(w => w.tripId)
                .Select(t => new CurrentStats
            {
                Distance = t.Max(d => d.Distance) - t.Min(d => d.Distance),
                ElapsedTime = t.Max(d => d.ElapsedSeconds) - t.Min(d => d.ElapsedSeconds),
                FuelPrice = t.Select(d=>d.Trip.FuelPrice).First(),
                CarConsumption = t.Select(d=>d.Trip.Car.Consumption).First(),
            });
        }

        public IQueryable<CurrentStats> GetTodayStatsAsync()
        {
            // Local midnight today, so the range runs from midnight to now.
            return GetStatsAsync(DateTime.Today.Date);
        }

        public Task<IList<TripsGroup<Trip>>> GetTripsAsync()
        {
            var taskCompletion = new TaskCompletionSource<IList<TripsGroup<Trip>>>();

            // Trips are grouped under the 1st of their creation month, so a trip made on the 23rd
            // falls in that month's group. Groups are newest month first, and the trips inside
            // each group are newest first.
            var lst = Trips.GroupBy(t => new DateTime(t.Created.Date.Year, t.Created.Date.Month, 1))
                .OrderByDescending(t => t.Key).Select(t => new TripsGroup<Trip>(t.Key, t.OrderByDescending(o => o.Created))).ToList();

            taskCompletion.SetResult(lst);

            return taskCompletion.Task;
        }

        public Task<IList<Waypoint>> GetWaypointsAsync(int tripId)
        {
            var result = new TaskCompletionSource<IList<Waypoint>>();

            var list = Waypoints.Where(w => w.tripId == tripId).ToList();

            result.SetResult(list);
            return result.Task;
        }

        public IQueryable<CurrentStats> GetWeekStatsAsync()
        {
            return GetStatsAsync(DateTime.Now.StartOfWeek().Date);
        }

        private void Init()
        {
            if (DatabaseExists() == false)
            {
                try
                {
                    //Create the database
                    this.CreateDatabase();

                    // Create a new database schema updater using the CreateDatabaseSchemaUpdater() 
                    // extension method on the data context.
                    var dbUpdater = this.CreateDatabaseSchemaUpdater();

                    // Get the database schema version.
                    int dbSchemaVersion = dbUpdater.DatabaseSchemaVersion;

                    // CreateDatabase has already built every mapped table, navigation included.
                    // Stamping version 1 here stops the upgrade branch from adding those tables
                    // again on a later start.
                    if (dbSchemaVersion == 0)
                    {
                        dbUpdater.DatabaseSchemaVersion = 1;
                        dbUpdater.Execute();
                    }

                    CreateDefaultPins();

                    this.SubmitChanges();
                }
                catch (Exception ex)
                {
                    // The error is only logged, so construction finishes and the default pins may
                    // be left unset.
                    Log.Write(ex);
                }
            }
            else
            {
                // GetPinAsync returns completed tasks, so each await carries on synchronously and
                // the pins are set before Init goes on.
                InitPins();

                var dbUpdater = this.CreateDatabaseSchemaUpdater();

                // Get the database schema version.
                int dbSchemaVersion = dbUpdater.DatabaseSchemaVersion;

                // Add the navigation tables
                if (dbSchemaVersion == 0)
                {
                    // Upgrades databases created at schema version 0 with the navigation tables.
                    // Execute applies the tables and the new version together.
                    dbUpdater.AddTable<Navigation>();
                    dbUpdater.AddTable<NavigationWaypoint>();
                    dbUpdater.DatabaseSchemaVersion = 1;
                    dbUpdater.Execute();
                }
            }
        }

        private async void InitPins()
        {
            this.NonePin = await this.GetPinAsync(1);
            this.StartPin = await this.GetPinAsync(2);
            this.FinishPin = await this.GetPinAsync(3);
        }

        public bool IsCarUsed(int carId)
        {
            // True when at least one trip refers to the car.
            var trips = Trips.Where(t => t.Car.Id == carId);
            return trips.Count() > 0;
        }

        public bool IsPinUsed(int pinId)
        {
            var waypoints = Waypoints.Where(w => w.Pin.Id == pinId).ToList();
            return waypoints.Count() > 0;
        }

        public void StopRunningTrip()
        {
            // Throws if more than one trip is marked running. The cleared flag is only tracked
            // here and is saved when SubmitChanges is next called on this context.
            var trip = Trips.SingleOrDefault(t => t.IsRunning == true);
            if (trip != null)
            {
                trip.IsRunning = false;
            }
        }
    }
}

/*
 * Base class for trip statistics: it stores distance, elapsed seconds, fuel and price, and renders
 * the seconds as text through TimeHelper.Format. Only subclasses can change distance and time,
 * while fuel and price stay publicly settable.
 */
namespace CarTracking.Model.Stats
{
    using CarTracking.Common;

    public abstract class Stats
    {
        public Stats(double distance, double elapsedSeconds, double fuel, double price)
        {
            this.Distance = distance;
            this.ElapsedSeconds = elapsedSeconds;
            this.Fuel = fuel;
            this.Price = price;
        }

        public double Distance { get; protected set; }

        public double ElapsedSeconds { get; protected set; }

        public string ElapsedTime
        {
            get
            {
                return TimeHelper.Format(ElapsedSeconds);
            }
        }

        public double Fuel { get; set; }

        public double Price { get; set; }
    }
}

/*
 * Drives the new-car form: a car is created on first navigation, and Save unhooks its property
 * handler, sends it as an "Add" notification for CarsViewModel, then drops it so the next visit
 * starts a fresh car. Leaving without saving only clears name and consumption.
 */
using CarTracking.Services;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.Car
{
  public class NewCarViewModel : CarFormViewModel
  {
    public NewCarViewModel(INavigationService navigationService, SettingsService settingsService)
      : base(navigationService, settingsService)
    {
    }

    protected override void NavigatedTo()
    {
      // InitCar only if New Car
      if (this.Car == null)
      {
        this.InitCar();
      }
    }

    protected override void RemovedFromJournal()
    {
      // Page was opened.
      if (this.Car != null)
      {
        this.ResetValues();
      }
    }

    private void ResetValues()
    {
      this.Consumption = 0;
      this.Car.Name = string.Empty;
    }

    protected override void Save()
    {
      this.Car.PropertyChanged -= CarPropertyChanged;
      Messenger.Default.Send(new NotificationMessage<Model.Car>(this.Car, "Add"));
      this.Car = null;
      this._consumption = 0;

      this.navigation.GoBack();
    }
  }
}

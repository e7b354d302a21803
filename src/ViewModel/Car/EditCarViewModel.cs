/*
 * Fills the edit form from the car picked in CarsViewModel, converting its stored metric
 * consumption into the user's unit, and Save sends the form's car back as an "Update"
 * notification. The init flag fills the form once per visit, so coming back from another page
 * keeps unsaved input; leaving the back stack clears it.
 */
using CarTracking.Services;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.ViewModel.Car
{
  public class EditCarViewModel : CarFormViewModel
  {
    private bool init;

    public EditCarViewModel(INavigationService navigationService, SettingsService settingsService)
      : base(navigationService, settingsService)
    {
      this.InitCar();
    }

    private void InitValues()
    {
      if (this.init)
      {
        return;
      }

      var car = SimpleIoc.Default.GetInstance<CarsViewModel>().EditedCar;
      this.Car.Name = car.Name;
      this.Consumption = this.carConsumption.ConvertFromMetric(car.Consumption, this.Settings.Unit);
      this.init = true;
    }

    protected override void NavigatedTo()
    {
      this.InitValues();
    }

    protected override void RemovedFromJournal()
    {
      this.init = false;
    }

    protected override void Save()
    {
      Messenger.Default.Send(new NotificationMessage<Model.Car>(this.Car, "Update"));
      this.navigation.GoBack();
    }
  }
}

/*
 * Keeps the car list page in step with the database and with the other car pages. The list is
 * loaded lazily by the Loaded command, and from then on every add or remove on Cars is written to
 * the database by a CollectionChanged handler. Other view models talk to it only through the MVVM
 * Light messenger: new and edited cars arrive as "Add" and "Update" notifications, a picked online
 * file arrives as a file notification, and a "Reload" notification drops the list so that the next
 * load rereads it. Importing shares a cancel flag and a token source with RemovedFromJournal,
 * which stops a running import.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data.Linq;
using System.Threading;
using System.Threading.Tasks;
using CarTracking.Common;
using CarTracking.Extensions;
using CarTracking.Logs;
using CarTracking.Model;
using CarTracking.Model.Xml;
using CarTracking.Resources;
using CarTracking.Services;
using CarTracking.Units;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Live;

namespace CarTracking.ViewModel.Car
{
  public class CarsViewModel : ViewModelBaseEx
  {
    private ObservableCollection<Model.Car> _cars;
    private bool _commandsCanExecute;
    private Unit _units;
    /// <summary>
    /// Set by RemovedFromJournal and cleared by Loaded; AddLoadedCar checks it before each car, so
    /// an import stops partway once the page leaves the back stack.
    /// </summary>
    private bool cancel;
    private CarReader carReader;
    /// <summary>
    /// Non-null only while a download runs; RemovedFromJournal cancels it, and the finally block in
    /// Download(file) clears it.
    /// </summary>
    private CancellationTokenSource cts;
    /// <summary>
    /// Together with procedure, holds the pending request between Download() and the "Callback"
    /// message; both are cleared once the callback runs, so a later callback is ignored.
    /// </summary>
    private FileFormat? fileFormat;
    private Procedure? procedure;

    public CarsViewModel(INavigationService navigationService, ISkyDriveService skyDriveService,
                         DatabaseService dbService, SettingsService settingsService)
    {
      this.navigation = navigationService;
      this.db = dbService;
      this.SkyDrive = skyDriveService;
      this.Settings = settingsService;
      this.Init();
      this.InitCommands();
      this.RegisterMessenger();
    }

    public ObservableCollection<Model.Car> Cars
    {
      get
      {
        return this._cars;
      }

      private set
      {
        this.Set(() => this.Cars, ref this._cars, value);
      }
    }

    public RelayCommand<Model.Car> CarTapCommand { get; private set; }

    public bool CommandsCanExecute
    {
      get
      {
        return this._commandsCanExecute;
      }

      private set
      {
        // Set returns true only when the value changes, so the commands re-query CanExecute only
        // then; the setter needs all commands to exist, which is why InitCommands assigns it last.
        if (this.Set(() => this.CommandsCanExecute, ref this._commandsCanExecute, value))
        {
          this.CarTapCommand.RaiseCanExecuteChanged();
          this.NewCommand.RaiseCanExecuteChanged();
          this.EditCommand.RaiseCanExecuteChanged();
          this.DownloadCommand.RaiseCanExecuteChanged();
          this.DeleteCommand.RaiseCanExecuteChanged();
        }
      }
    }

    public RelayCommand<Model.Car> DeleteCommand { get; private set; }
    public RelayCommand DownloadCommand { get; private set; }
    public RelayCommand<Model.Car> EditCommand { get; private set; }
    public Model.Car EditedCar { get; private set; }
    public RelayCommand LoadedCommand { get; private set; }
    public RelayCommand NewCommand { get; private set; }
    public RelayCommand RemovedFromJournalCommand { get; set; }

    public Unit Units
    {
      get
      {
        return this._units;
      }

      private set
      {
        this.Set(() => this.Units, ref this._units, value);
      }
    }

    /// <summary>
    /// Duplicates are found with Contains, so the Car type's own equality decides; a new car fires
    /// CarsCollectionChanged, which saves it. Only user-entered cars get the dialog, and imports
    /// skip duplicates silently.
    /// </summary>
    private void Add(Model.Car car, bool message = false)
    {
      if (!this.Cars.Contains(car))
      {
        this.Cars.Add(car);
      }
      else if (message)
      {
        this.DialogMessage(car.Name, AppResources.CarNameExists);
      }
    }

    private void AddLoadedCar(System.Collections.Generic.IList<Model.Car> cars)
    {
      for (var i = 0; i < cars.Count && !this.cancel; i++)
      {
        this.Add(cars[i]);
      }
    }

    /// <summary>
    /// Handles one item per event, which matches the single Add and Remove calls made here; each
    /// change is submitted at once, and a failed submit is logged, not rethrown.
    /// </summary>
    private void CarsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        this.db.Cars.InsertOnSubmit((Model.Car)e.NewItems[0]);
      }
      else if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        this.db.Cars.DeleteOnSubmit((Model.Car)e.OldItems[0]);
      }

      try
      {
        this.db.SubmitChanges(ConflictMode.ContinueOnConflict);
      }
      catch (Exception ex)
      {
        Log.Write(ex);
      }
    }

    private void CarTap(Model.Car car)
    {
      // The receiver registered for the "SelectedCar" token takes the car, and the page then
      // returns to where the pick started.
      Messenger.Default.Send(car, "SelectedCar");
      this.navigation.GoBack();
    }

    /// <summary>
    /// A car the database reports as used stays in the list and false is returned; otherwise Remove
    /// fires CarsCollectionChanged, which deletes the row, and a "Delete" notification informs
    /// other listeners.
    /// </summary>
    private bool Delete(Model.Car car, bool message = true)
    {
      if (this.db.IsCarUsed(car.Id))
      {
        if (message)
        {
          this.DialogMessage(car.Name, AppResources.CarIsUsed);
        }

        return false;
      }

      this.Cars.Remove(car);
      Messenger.Default.Send(new NotificationMessage<Model.Car>(car, "Delete"));
      return true;
    }

    /// <summary>
    /// After sign-in, announces an XML load, keeps the request for the "Callback" message and opens
    /// the folder view; the chosen file returns through the file notification registered in
    /// RegisterMessenger.
    /// </summary>
    private void Download()
    {
      if (!this.SignIn())
      {
        return;
      }

      Messenger.Default.Send(new SkyDriveMessage(this.GetType(), Procedure.Load, FileFormat.Xml));
      this.procedure = Procedure.Load;
      this.fileFormat = FileFormat.Xml;
      this.navigation.NavigateTo("/View/SkyDrive/FoldersView.xaml", false);
    }
    private async void Download(Model.SkyDrive.File file)
    {
      this.SetProgressBar(AppResources.Downloading, true);
      // Commands stay disabled for the whole download, so no edit or delete runs while cars are
      // being added.
      this.CommandsCanExecute = false;
      this.cts = new CancellationTokenSource();
      var progressIndicator = new Progress<LiveOperationProgress>(progress =>
      {
      });

      try
      {
        var stream = await this.SkyDrive.DownloadFileAsync(file.Id, this.cts.Token, progressIndicator);

        // A null stream adds nothing and ends like a success.
        if (stream != null)
        {
          this.ProgressText = AppResources.Working;

          using (var reader = new System.IO.StreamReader(stream))
          {
            // Add only that loaded car model which does not exist yet.
            this.AddLoadedCar(this.carReader.Read(reader.ReadToEnd()));
          }
        }
      }
      catch (LiveConnectException e)
      {
        Log.Write(e);
        this.DialogMessage(AppResources.SkyDrive, AppResources.NoInternet);
      }
      catch (TaskCanceledException e)
      {
        Log.Write(e);
      }
      catch (System.Xml.XmlException e)
      {
        Log.Write(e);
        this.DialogMessage(AppResources.Xml, AppResources.IncorrectFileFormat);
      }
      catch (Exception e)
      {
        Log.Write(e);
      }
      finally
      {
        this.cts = null;
      }

      // Runs after the finally block, so commands come back after any caught error too.
      this.CommandsCanExecute = true;
      this.ResetProgressBar();
    }

    private void Edit(Model.Car car)
    {
      // The edit page reads this instance in InitValues, and Update later changes it in place.
      this.EditedCar = car;
      this.navigation.NavigateTo("/View/Car/EditCarView.xaml", false);
    }

    private void Init()
    {
      this.carReader = new CarReader();
    }

    /// <summary>
    /// The handler is attached only after the collection is built, so filling it with loaded cars
    /// does not insert them again.
    /// </summary>
    private async Task InitCarsAsync()
    {
      var itemsList = await this.db.GetCarsAsync();
      this.Cars = new ObservableCollection<Model.Car>(itemsList);

      // Register CollectionChanged event after database is loaded and collection is created.
      this.Cars.CollectionChanged += this.CarsCollectionChanged;
    }

    private void InitCommands()
    {
      this.RemovedFromJournalCommand = new RelayCommand(this.RemovedFromJournal);
      this.LoadedCommand = new RelayCommand(this.Loaded);
      this.NewCommand = new RelayCommand(() =>
      {
        this.navigation.NavigateTo("/View/Car/NewCarView.xaml", false);
      },
        () => this.CommandsCanExecute);
      this.CarTapCommand = new RelayCommand<Model.Car>(this.CarTap, c => this.CommandsCanExecute);
      this.EditCommand = new RelayCommand<Model.Car>(this.Edit, c => this.CommandsCanExecute);
      this.DownloadCommand = new RelayCommand(this.Download, () => this.CommandsCanExecute);
      this.DeleteCommand = new RelayCommand<Model.Car>(
            car =>
            {
              this.DialogMessage(car.Name, AppResources.DeleteCarConfirm, car, c =>
              {
                this.Delete(car);
              });
            },
            car => this.CommandsCanExecute);

      // Must come after all commands exist, since the setter calls RaiseCanExecuteChanged on each.
      this.CommandsCanExecute = true;
    }

    /// <summary>
    /// Loads only when Cars is null, which happens on first use or after a "Reload" message;
    /// otherwise the cached list is kept.
    /// </summary>
    private async void Loaded()
    {
      this.SetProgressBar(AppResources.Loading, true);
      this.cancel = false;

      // If user cached ViewModel data are already loaded.
      if (this.Cars == null)
      {
        await this.InitCarsAsync();
      }

      this.ResetProgressBar();
    }

    private void RegisterMessenger()
    {
      Messenger.Default.Register<NotificationMessage<Model.Car>>(this, msg =>
      {
        switch (msg.Notification)
        {
          case "Add":
            this.Add(msg.Content, true);
            break;
          case "Update":
            this.Update(msg.Content);
            break;
        }
      });

      Messenger.Default.Register<NotificationMessage<Model.SkyDrive.File>>(this, f =>
      {
        // File notifications reach every registered view model; Target picks the one that asked.
        if (f.Target == this.GetType())
        {
          this.Download(f.Content);
        }
      });

      Messenger.Default.Register<SkyDriveMessage>(this, "Callback", m =>
      {
        // The folder view asks through this callback what was requested; only a pending request
        // from Download() is answered.
        if (this.fileFormat.HasValue && this.procedure.HasValue)
        {
          m.Callback.Invoke(this.GetType(), this.procedure, this.fileFormat);
          this.procedure = null;
          this.fileFormat = null;
        }
      });

      Messenger.Default.Register<PropertyChangedMessage<Unit>>(
        this,
        units => this.Units = units.NewValue);

      Messenger.Default.Register<NotificationMessage>(
        this,
        "Cars",
        msg =>
        {
          if (msg.Notification == "Reload")
          {
            // Dropping the list makes the next Loaded call read the cars from the database again.
            this.Cars = null;
          }
        });
    }

    /// <summary>
    /// Stops both the add loop, through cancel, and a running download, through the token.
    /// </summary>
    private void RemovedFromJournal()
    {
      this.cancel = true;

      // Cancel skydrive download async. operation.
      if (this.cts != null)
      {
        this.cts.Cancel();
        this.cts = null;
        this.ResetProgressBar();
      }
    }

    /// <summary>
    /// car is the edit page's copy. Its values are copied onto EditedCar, the loaded database
    /// object, so SubmitChanges updates the existing row and adds none. A car that matches another
    /// listed car, other than the edited one, is rejected.
    /// </summary>
    private void Update(Model.Car car)
    {
      if (!this.EditedCar.Equals(car) && this.Cars.Contains(car))
      {
        this.DialogMessage(car.Name, AppResources.CarNameExists);
        return;
      }

      var currentCarConsumption = this.EditedCar.Consumption;
      this.EditedCar.Name = car.Name;
      this.EditedCar.Consumption = car.Consumption;

      try
      {
        this.db.SubmitChanges(ConflictMode.ContinueOnConflict);
      }
      catch (Exception ex)
      {
        Log.Write(ex);
      }

      // Only if car consumption has been modified.
      if (currentCarConsumption != car.Consumption)
      {
        Messenger.Default.Send(new PropertyChangedMessage<double>(currentCarConsumption, car.Consumption, "CarConsumption"));
      }
    }
  }
}

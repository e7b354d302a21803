/*
 * Browses the user's cloud folders one level at a time and returns either a picked file or the
 * current folder to whichever screen asked for it. The constructor registers messenger handlers,
 * builds the commands and then opens the root folder. Each opened folder is pushed onto Path and
 * becomes Parent, and its Items are loaded from the storage service on first visit only. Incoming
 * SkyDriveMessage requests set the target type, the procedure and the file format, and the format
 * decides which file names are listed. The selection goes back as a NotificationMessage addressed
 * to the stored target type, followed by navigating back.
 */
using Microsoft.Live;

namespace CarTracking.ViewModel.SkyDrive
{
    #region

    using CarTracking.Common;
    using CarTracking.Logs;
    using CarTracking.Model.SkyDrive;
    using CarTracking.Resources;
    using CarTracking.Services;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Object = CarTracking.Model.SkyDrive.Object;

    #endregion

    public class FoldersViewModel : ViewModelBaseEx
    {
        #region Fields (7) 

        /// <summary>
        /// Gates the folder commands while a load, create or delete is in progress, so a second
        /// request can't start on a half-updated Parent.
        /// </summary>
        private bool _commandsCanExecute;

        private FileFormat? _fileFormat;

        private Folder _parent;

        private Folder _selectedFolder;

        private Procedure? procedure;

        /// <summary>
        /// Name filter for listed files, rebuilt each time FileFormat changes; while it is still
        /// null, file entries can't be filtered.
        /// </summary>
        private string regPattern;

        /// <summary>
        /// Used as the target of the NotificationMessage that carries the selected file or folder
        /// back to the requesting screen.
        /// </summary>
        private Type targetType;

        #endregion Fields 

        #region Constructors (1) 

        public FoldersViewModel(INavigationService navigationService, ISkyDriveService skyDriveService)
        {
            // The order below matters: InitCommands must run before InitFolders, because
            // BrowseFolder sets CommandsCanExecute and its setter calls RaiseCanExecuteChanged on
            // every command.
            this.navigation = navigationService;
            this.SkyDrive = skyDriveService;

            this.RegisterMessenger();
            this.InitCommands();
            this.InitFolders();
        }

        #endregion Constructors 

        #region Properties (14) 

        public bool CommandsCanExecute
        {
            get
            {
                return this._commandsCanExecute;
            }

            private set
            {
                // Set returns true only when the value actually changes, so the five commands
                // re-query CanExecute only on a real toggle.
                if (this.Set(() => this.CommandsCanExecute, ref this._commandsCanExecute, value))
                {
                    this.SaveFolderCommand.RaiseCanExecuteChanged();
                    this.ParentFolderCommand.RaiseCanExecuteChanged();
                    this.RefreshFolderCommand.RaiseCanExecuteChanged();
                    this.NewFolderCommand.RaiseCanExecuteChanged();
                    this.DeleteObjectCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand<Object> DeleteObjectCommand { get; private set; }

        private FileFormat? FileFormat
        {
            get
            {
                return this._fileFormat;
            }

            set
            {
                // For example, FileFormat.Gpx gives ".\.(gpx)$", and any value without its own case
                // gives ".\.(gpx|kml)$".
                if (this.Set(() => this.FileFormat, ref this._fileFormat, value))
                {
                    this.regPattern = String.Format(@".\.({0})$", this.GetExtensions());
                }
            }
        }

        public bool FileTapCanExecute
        {
            get
            {
                // Files can be tapped only when the request is Load; for any other procedure the
                // list shows files but only a folder can be chosen.
                return this.procedure == Procedure.Load;
            }
        }

        public RelayCommand<File> FileTapCommand { get; private set; }

        public RelayCommand<Folder> FolderTapCommand { get; private set; }

        public RelayCommand NewFolderCommand { get; private set; }

        public Folder Parent
        {
            get
            {
                return this._parent;
            }

            private set
            {
                this.Set(() => this.Parent, ref this._parent, value);
            }
        }

        public RelayCommand ParentFolderCommand { get; private set; }

        public List<Folder> Path { get; private set; }

        public RelayCommand RefreshFolderCommand { get; private set; }

        public RelayCommand SaveFolderCommand { get; private set; }

        public bool SaveParentCanExecute
        {
            get
            {
                // False at any folder whose ParentId is null, which disables both going up and
                // saving the folder there.
                return this.CommandsCanExecute && this.Parent.ParentId != null;
            }
        }

        public Folder SelectedFolder
        {
            get
            {
                return this._selectedFolder;
            }

            set
            {
                this.Set(() => this.SelectedFolder, ref this._selectedFolder, value);
            }
        }

        #endregion Properties 

        #region Methods (13) 

        #region Private Methods (13) 

        private async void BrowseFolder(Folder folder)
        {
            this.SetProgressBar(AppResources.Loading, true);
            this.CommandsCanExecute = false;

            // Path records the way down from the root; ParentFolder pops from it, so every browse
            // must push here.
            this.Path.Add(folder);
            this.Parent = folder;

            // Items already loaded are kept on the Folder, so revisiting a folder shows the cached
            // list and only RefreshFolder reloads it.
            if (folder.Items == null)
            {
                await this.GetFoldersAsync(folder.Id);
            }

            this.CommandsCanExecute = true;
            this.ResetProgressBar();
        }

        private async void CreateFolder(string name)
        {
            this.SetProgressBar(String.Empty, true);
            this.CommandsCanExecute = false;

            try
            {
                var result = await this.SkyDrive.CreateFolderAsync(this.Parent.Id, name);
                var info = result as IDictionary<string, object>;
                // The service result is read as a dictionary; a missing key throws and lands in
                // the general catch, so nothing is added.
                var shared = (IDictionary<string, object>)info["shared_with"];

                DateTime updated;
                // If parsing fails, updated stays DateTime.MinValue.
                DateTime.TryParse(info["updated_time"].ToString(), out updated);

                var folder = new Folder(info["id"].ToString(), info["parent_id"].ToString(), info["name"].ToString(), 0, 0, shared["access"].ToString(), updated);
                // An empty collection instead of null means BrowseFolder below treats the new
                // folder as loaded and makes no service call for it.
                folder.Items = new ObservableCollection<Object>();
                this.Parent.Items.Add(folder);
                this.BrowseFolder(folder);
            }
            catch (LiveConnectException ex)
            {
                // Only the duplicate-name error is reported to the user; any other service error
                // is logged.
                if (ex.ErrorCode == "resource_already_exists")
                {
                    this.DialogMessage(name, AppResources.FolderNameExists);
                }
                else
                {
                    ex.Write();
                }
            }
            catch (Exception ex)
            {
                ex.Write();
            }

            this.CommandsCanExecute = true;
            this.ResetProgressBar();
        }

        private async void Delete(Object obj)
        {
            this.SetProgressBar(AppResources.Deleting, true);
            this.CommandsCanExecute = false;

            try
            {
                await this.SkyDrive.DeleteObjectAsync(obj.Id);
                // Removal from the list happens only after the service call returns without
                // throwing, so a failed delete leaves the list unchanged.
                this.Parent.Items.Remove(obj);
            }
            catch (Exception ex)
            {
                ex.Write();
            }

            this.CommandsCanExecute = true;
            this.ResetProgressBar();
        }

        private void DeleteObject(Object obj)
        {
            string message;
            if (obj is File)
            {
                message = AppResources.DeleteFileConfirm;
            }
            else
            {
                message = AppResources.DeleteFolderConfirm;
            }

            // Nothing is deleted until the user confirms; the dialog then passes obj back to
            // Delete.
            this.DialogMessage(obj.Name, message, obj, this.Delete);
        }

        private string GetExtensions()
        {
            // Requires FileFormat to have a value, since Value throws on null.
            switch (this.FileFormat.Value)
            {
                case Common.FileFormat.Xml:
                    return "xml";
                case Common.FileFormat.Gpx:
                    return "gpx";
                case Common.FileFormat.Kml:
                    return "kml";
                default:
                    return "gpx|kml";
            }
        }

        private async Task GetFoldersAsync(String path)
        {
            // For example, id "me/skydrive" with culture en-US becomes
            // "me/skydrive/files?locale=en-US".
            path += "/files?locale=" + CultureInfo.CurrentCulture.Name;
            var items = new ObservableCollection<Object>();
            // Kept before the await, since a folder tap may change Parent while the list loads.
            var parent = this.Parent;

            try
            {
                dynamic result = await this.SkyDrive.GetFolderAsync(path);

                foreach (IDictionary<string, object> entry in result)
                {
                    int size = 0;
                    // A size that fails to parse stays 0.
                    Int32.TryParse(entry["size"].ToString(), out size);

                    DateTime updated;
                    DateTime.TryParse(entry["updated_time"].ToString(), out updated);

                    var shared = (IDictionary<string, object>)entry["shared_with"];

                    string type = entry["type"].ToString();
                    // Folders are always listed; files only if their name matches regPattern,
                    // case-insensitively; any other entry type is skipped.
                    if (type == "folder")
                    {
                        int count = 0;
                        Int32.TryParse(entry["count"].ToString(), out count);

                        var folder = new Folder(entry["id"].ToString(), entry["parent_id"].ToString(), entry["name"].ToString(), size, count, shared["access"].ToString(), updated);
                        items.Add(folder);
                    }
                    else if (type == "file")
                    {
                        bool match = Regex.IsMatch(entry["name"].ToString(), this.regPattern, RegexOptions.IgnoreCase);
                        if (match)
                        {
                            var file = new File(entry["id"].ToString(), entry["parent_id"].ToString(), entry["name"].ToString(), size, shared["access"].ToString(), updated);
                            items.Add(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Write();
            }

            // Assigned even after an exception, so the folder shows whatever entries were read
            // before the failure, possibly none.
            parent.Items = items;
            // Raised explicitly so bindings on Parent, including its Items, are refreshed after
            // the collection is replaced.
            this.RaisePropertyChanged(() => this.Parent);
        }

        private void InitCommands()
        {
            this.FolderTapCommand = new RelayCommand<Folder>(this.ObjectTap);
            this.FileTapCommand = new RelayCommand<File>(this.ObjectTap,
                f => this.FileTapCanExecute);

            this.ParentFolderCommand = new RelayCommand(this.ParentFolder,
                () => this.SaveParentCanExecute);

            this.SaveFolderCommand = new RelayCommand(this.SaveFolder,
                () => this.SaveParentCanExecute);

            this.RefreshFolderCommand = new RelayCommand(this.RefreshFolder,
                () => this.CommandsCanExecute);

            this.NewFolderCommand = new RelayCommand(() =>
                {
                    // The name typed on that page comes back through the "NewFolder" message
                    // handled by CreateFolder.
                    this.navigation.NavigateTo(@"/View/SkyDrive/NewFolderView.xaml", false);
                },
                () => this.CommandsCanExecute);

            this.DeleteObjectCommand = new RelayCommand<Object>(this.DeleteObject,
                data => this.CommandsCanExecute);

            this.CommandsCanExecute = true;
        }

        private void InitFolders()
        {
            this.Path = new List<Folder>();

            // Root entry of Path; the remaining folders come from the service listing.
            var root = new Folder("me/skydrive", "SkyDrive");
            this.BrowseFolder(root);
        }

        private void ObjectTap(Object obj)
        {
            if (obj is File)
            {
                // The tapped file is sent to the stored target type before going back, so the
                // requester receives it before it is shown again.
                Messenger.Default.Send(new NotificationMessage<File>(this, this.targetType, (File)obj, String.Empty));
                this.navigation.GoBack();
            }
            else
            {
                this.BrowseFolder((Folder)obj);
            }
        }

        private void ParentFolder()
        {
            this.SetProgressBar(string.Empty, true);
            this.CommandsCanExecute = false;

            // For example, with Path [root, A, B], position is 2, the new Parent is A and B is
            // removed; A keeps its loaded Items, so no reload occurs.
            var position = this.Path.Count - 1;
            // Needs at least two entries in Path; the command allows this only when the current
            // folder has a ParentId.
            var parent = this.Path[position - 1];

            this.Path.RemoveAt(position);
            this.Parent = parent;

            this.CommandsCanExecute = true;
            this.ResetProgressBar();
        }

        private async void RefreshFolder()
        {
            this.SetProgressBar(AppResources.Loading, true);
            this.CommandsCanExecute = false;

            // Reloads the current folder unconditionally, replacing any cached Items.
            await this.GetFoldersAsync(this.Parent.Id);

            this.CommandsCanExecute = true;
            this.ResetProgressBar();
        }

        private void RegisterMessenger()
        {
            // A string message sent with the "NewFolder" token is taken as the new folder's name.
            Messenger.Default.Register<string>(this, "NewFolder", this.CreateFolder);

            Messenger.Default.Register<SkyDriveMessage>(this,
                m =>
                {
                    this.targetType = m.Type;
                    // targetType is always updated, but the listing is reloaded only when the
                    // procedure or the format changed from the previous request.
                    if (m.Procedure != this.procedure || m.FileFormat != this.FileFormat)
                    {
                        this.procedure = m.Procedure;
                        // Setting FileFormat rebuilds regPattern before RefreshFolder filters the
                        // reloaded listing with it.
                        this.FileFormat = m.FileFormat;

                        this.RefreshFolder();
                    }
                });

            // Sends a delegate with the "Callback" token so its receiver can fill in the type,
            // procedure and format; unlike the handler above, this does not reload the listing.
            Messenger.Default.Send(new SkyDriveMessage((type, procedure, fileFormat) =>
                {
                    this.targetType = type;
                    this.procedure = procedure;
                    this.FileFormat = fileFormat;
                }), "Callback");
        }

        private void SaveFolder()
        {
            // The current Parent is the chosen folder; the save command is disabled at a folder
            // without a ParentId.
            Messenger.Default.Send(new NotificationMessage<Folder>(this, this.targetType, this.Parent, String.Empty));
            this.navigation.GoBack();
        }

        #endregion Private Methods 

        #endregion Methods 
    }
}

namespace CarTracking.Resources {
using System;


    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CarTracking.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Account {
            get {
                return ResourceManager.GetString("Account", resourceCulture);
            }
        }
        
        public static string ActiveTrip {
            get {
                return ResourceManager.GetString("ActiveTrip", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AllTrips {
            get {
                return ResourceManager.GetString("AllTrips", resourceCulture);
            }
        }
        
        public static string Altitude {
            get {
                return ResourceManager.GetString("Altitude", resourceCulture);
            }
        }
        
        public static string AppBarButtonText {
            get {
                return ResourceManager.GetString("AppBarButtonText", resourceCulture);
            }
        }
        
        public static string AppBarMenuItemText {
            get {
                return ResourceManager.GetString("AppBarMenuItemText", resourceCulture);
            }
        }
        
        public static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        public static string AutoCenter {
            get {
                return ResourceManager.GetString("AutoCenter", resourceCulture);
            }
        }
        
        public static string AutoHeading {
            get {
                return ResourceManager.GetString("AutoHeading", resourceCulture);
            }
        }
        
        public static string Business {
            get {
                return ResourceManager.GetString("Business", resourceCulture);
            }
        }
        
        public static string Byte {
            get {
                return ResourceManager.GetString("Byte", resourceCulture);
            }
        }
        
        public static string CalculateRoute {
            get {
                return ResourceManager.GetString("CalculateRoute", resourceCulture);
            }
        }
        
        public static string Calculating {
            get {
                return ResourceManager.GetString("Calculating", resourceCulture);
            }
        }
        
        public static string Calendar {
            get {
                return ResourceManager.GetString("Calendar", resourceCulture);
            }
        }
        
        public static string Car {
            get {
                return ResourceManager.GetString("Car", resourceCulture);
            }
        }
        
        public static string CarEditing {
            get {
                return ResourceManager.GetString("CarEditing", resourceCulture);
            }
        }
        
        public static string CarIsUsed {
            get {
                return ResourceManager.GetString("CarIsUsed", resourceCulture);
            }
        }
        
        public static string CarNameExists {
            get {
                return ResourceManager.GetString("CarNameExists", resourceCulture);
            }
        }
        
        public static string Cars {
            get {
                return ResourceManager.GetString("Cars", resourceCulture);
            }
        }
        
        public static string CarsAreUsing {
            get {
                return ResourceManager.GetString("CarsAreUsing", resourceCulture);
            }
        }
        
        public static string ClearMap {
            get {
                return ResourceManager.GetString("ClearMap", resourceCulture);
            }
        }
        
        public static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        public static string ColorAmber {
            get {
                return ResourceManager.GetString("ColorAmber", resourceCulture);
            }
        }
        
        public static string ColorBlack {
            get {
                return ResourceManager.GetString("ColorBlack", resourceCulture);
            }
        }
        
        public static string ColorBrown {
            get {
                return ResourceManager.GetString("ColorBrown", resourceCulture);
            }
        }
        
        public static string ColorCobalt {
            get {
                return ResourceManager.GetString("ColorCobalt", resourceCulture);
            }
        }
        
        public static string ColorCrimson {
            get {
                return ResourceManager.GetString("ColorCrimson", resourceCulture);
            }
        }
        
        public static string ColorCyan {
            get {
                return ResourceManager.GetString("ColorCyan", resourceCulture);
            }
        }
        
        public static string ColorEmerald {
            get {
                return ResourceManager.GetString("ColorEmerald", resourceCulture);
            }
        }
        
        public static string ColorGreen {
            get {
                return ResourceManager.GetString("ColorGreen", resourceCulture);
            }
        }
        
        public static string ColorIndigo {
            get {
                return ResourceManager.GetString("ColorIndigo", resourceCulture);
            }
        }
        
        public static string ColorLime {
            get {
                return ResourceManager.GetString("ColorLime", resourceCulture);
            }
        }
        
        public static string ColorMagenta {
            get {
                return ResourceManager.GetString("ColorMagenta", resourceCulture);
            }
        }
        
        public static string ColorMauve {
            get {
                return ResourceManager.GetString("ColorMauve", resourceCulture);
            }
        }
        
        public static string ColorMode {
            get {
                return ResourceManager.GetString("ColorMode", resourceCulture);
            }
        }
        
        public static string ColorOlive {
            get {
                return ResourceManager.GetString("ColorOlive", resourceCulture);
            }
        }
        
        public static string ColorOrange {
            get {
                return ResourceManager.GetString("ColorOrange", resourceCulture);
            }
        }
        
        public static string ColorPink {
            get {
                return ResourceManager.GetString("ColorPink", resourceCulture);
            }
        }
        
        public static string ColorRed {
            get {
                return ResourceManager.GetString("ColorRed", resourceCulture);
            }
        }
        
        public static string Colors {
            get {
                return ResourceManager.GetString("Colors", resourceCulture);
            }
        }
        
        public static string ColorStell {
            get {
                return ResourceManager.GetString("ColorStell", resourceCulture);
            }
        }
        
        public static string ColorTaupe {
            get {
                return ResourceManager.GetString("ColorTaupe", resourceCulture);
            }
        }
        
        public static string ColorTeal {
            get {
                return ResourceManager.GetString("ColorTeal", resourceCulture);
            }
        }
        
        public static string ColorViolet {
            get {
                return ResourceManager.GetString("ColorViolet", resourceCulture);
            }
        }
        
        public static string ColorYellow {
            get {
                return ResourceManager.GetString("ColorYellow", resourceCulture);
            }
        }
        
        public static string Consumption {
            get {
                return ResourceManager.GetString("Consumption", resourceCulture);
            }
        }
        
        public static string Contract {
            get {
                return ResourceManager.GetString("Contract", resourceCulture);
            }
        }
        
        public static string Create {
            get {
                return ResourceManager.GetString("Create", resourceCulture);
            }
        }
        
        public static string DailyMode {
            get {
                return ResourceManager.GetString("DailyMode", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string DeleteCarConfirm {
            get {
                return ResourceManager.GetString("DeleteCarConfirm", resourceCulture);
            }
        }
        
        public static string DeleteCarsConfirm {
            get {
                return ResourceManager.GetString("DeleteCarsConfirm", resourceCulture);
            }
        }
        
        public static string DeleteFileConfirm {
            get {
                return ResourceManager.GetString("DeleteFileConfirm", resourceCulture);
            }
        }
        
        public static string DeleteFolderConfirm {
            get {
                return ResourceManager.GetString("DeleteFolderConfirm", resourceCulture);
            }
        }
        
        public static string DeleteNavigationConfirm {
            get {
                return ResourceManager.GetString("DeleteNavigationConfirm", resourceCulture);
            }
        }
        
        public static string DeletePinConfirm {
            get {
                return ResourceManager.GetString("DeletePinConfirm", resourceCulture);
            }
        }
        
        public static string DeleteTripConfirm {
            get {
                return ResourceManager.GetString("DeleteTripConfirm", resourceCulture);
            }
        }
        
        public static string DeleteTripsConfirm {
            get {
                return ResourceManager.GetString("DeleteTripsConfirm", resourceCulture);
            }
        }
        
        public static string DeleteWaypointConfirm {
            get {
                return ResourceManager.GetString("DeleteWaypointConfirm", resourceCulture);
            }
        }
        
        public static string Deleting {
            get {
                return ResourceManager.GetString("Deleting", resourceCulture);
            }
        }
        
        public static string Directions {
            get {
                return ResourceManager.GetString("Directions", resourceCulture);
            }
        }
        
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        public static string DistanceUnit {
            get {
                return ResourceManager.GetString("DistanceUnit", resourceCulture);
            }
        }
        
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        public static string Downloading {
            get {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }
        
        public static string DownloadWaypoints {
            get {
                return ResourceManager.GetString("DownloadWaypoints", resourceCulture);
            }
        }
        
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        public static string EditPin {
            get {
                return ResourceManager.GetString("EditPin", resourceCulture);
            }
        }
        
        public static string ElapsedTime {
            get {
                return ResourceManager.GetString("ElapsedTime", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Expand {
            get {
                return ResourceManager.GetString("Expand", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string FavouriteTrips {
            get {
                return ResourceManager.GetString("FavouriteTrips", resourceCulture);
            }
        }
        
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        public static string FolderNameExists {
            get {
                return ResourceManager.GetString("FolderNameExists", resourceCulture);
            }
        }
        
        public static string FoundLocations {
            get {
                return ResourceManager.GetString("FoundLocations", resourceCulture);
            }
        }
        
        public static string FreeOf {
            get {
                return ResourceManager.GetString("FreeOf", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string FromLocation {
            get {
                return ResourceManager.GetString("FromLocation", resourceCulture);
            }
        }
        
        public static string Fuel {
            get {
                return ResourceManager.GetString("Fuel", resourceCulture);
            }
        }
        
        public static string FuelPrice {
            get {
                return ResourceManager.GetString("FuelPrice", resourceCulture);
            }
        }
        
        public static string Gallon {
            get {
                return ResourceManager.GetString("Gallon", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string GiByte {
            get {
                return ResourceManager.GetString("GiByte", resourceCulture);
            }
        }
        
        public static string Gps {
            get {
                return ResourceManager.GetString("Gps", resourceCulture);
            }
        }
        
        public static string GpsFileFormat {
            get {
                return ResourceManager.GetString("GpsFileFormat", resourceCulture);
            }
        }
        
        public static string GpsFileName {
            get {
                return ResourceManager.GetString("GpsFileName", resourceCulture);
            }
        }
        
        public static string GpsStatus {
            get {
                return ResourceManager.GetString("GpsStatus", resourceCulture);
            }
        }
        
        public static string Gpx {
            get {
                return ResourceManager.GetString("Gpx", resourceCulture);
            }
        }
        
        public static string Heading {
            get {
                return ResourceManager.GetString("Heading", resourceCulture);
            }
        }
        
        public static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        public static string Icons {
            get {
                return ResourceManager.GetString("Icons", resourceCulture);
            }
        }
        
        public static string ImperialUk {
            get {
                return ResourceManager.GetString("ImperialUk", resourceCulture);
            }
        }
        
        public static string ImperialUs {
            get {
                return ResourceManager.GetString("ImperialUs", resourceCulture);
            }
        }
        
        public static string IncorrectFileFormat {
            get {
                return ResourceManager.GetString("IncorrectFileFormat", resourceCulture);
            }
        }
        
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        public static string Internet {
            get {
                return ResourceManager.GetString("Internet", resourceCulture);
            }
        }
        
        public static string KiByte {
            get {
                return ResourceManager.GetString("KiByte", resourceCulture);
            }
        }
        
        public static string Kilometer {
            get {
                return ResourceManager.GetString("Kilometer", resourceCulture);
            }
        }
        
        public static string Kph {
            get {
                return ResourceManager.GetString("Kph", resourceCulture);
            }
        }
        
        public static string Landmarks {
            get {
                return ResourceManager.GetString("Landmarks", resourceCulture);
            }
        }
        
        public static string Litre {
            get {
                return ResourceManager.GetString("Litre", resourceCulture);
            }
        }
        
        public static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        public static string LocationNotFound {
            get {
                return ResourceManager.GetString("LocationNotFound", resourceCulture);
            }
        }
        
        public static string LocationServices {
            get {
                return ResourceManager.GetString("LocationServices", resourceCulture);
            }
        }
        
        public static string LocationServicesDisabled {
            get {
                return ResourceManager.GetString("LocationServicesDisabled", resourceCulture);
            }
        }
        
        public static string LockScreen {
            get {
                return ResourceManager.GetString("LockScreen", resourceCulture);
            }
        }
        
        public static string Lpk {
            get {
                return ResourceManager.GetString("Lpk", resourceCulture);
            }
        }
        
        public static string Map {
            get {
                return ResourceManager.GetString("Map", resourceCulture);
            }
        }
        
        public static string MapLink {
            get {
                return ResourceManager.GetString("MapLink", resourceCulture);
            }
        }
        
        public static string Me {
            get {
                return ResourceManager.GetString("Me", resourceCulture);
            }
        }
        
        public static string Metric {
            get {
                return ResourceManager.GetString("Metric", resourceCulture);
            }
        }
        
        public static string MiByte {
            get {
                return ResourceManager.GetString("MiByte", resourceCulture);
            }
        }
        
        public static string Mile {
            get {
                return ResourceManager.GetString("Mile", resourceCulture);
            }
        }
        
        public static string MinimizeDistance {
            get {
                return ResourceManager.GetString("MinimizeDistance", resourceCulture);
            }
        }
        
        public static string MinimizeTime {
            get {
                return ResourceManager.GetString("MinimizeTime", resourceCulture);
            }
        }
        
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        public static string Mpg {
            get {
                return ResourceManager.GetString("Mpg", resourceCulture);
            }
        }
        
        public static string Mph {
            get {
                return ResourceManager.GetString("Mph", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string Navigation {
            get {
                return ResourceManager.GetString("Navigation", resourceCulture);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        public static string NewCar {
            get {
                return ResourceManager.GetString("NewCar", resourceCulture);
            }
        }
        
        public static string NewCarButton {
            get {
                return ResourceManager.GetString("NewCarButton", resourceCulture);
            }
        }
        
        public static string NewFolder {
            get {
                return ResourceManager.GetString("NewFolder", resourceCulture);
            }
        }
        
        public static string NewPin {
            get {
                return ResourceManager.GetString("NewPin", resourceCulture);
            }
        }
        
        public static string NewProject {
            get {
                return ResourceManager.GetString("NewProject", resourceCulture);
            }
        }
        
        public static string NewTrip {
            get {
                return ResourceManager.GetString("NewTrip", resourceCulture);
            }
        }
        
        public static string NightlyMode {
            get {
                return ResourceManager.GetString("NightlyMode", resourceCulture);
            }
        }
        
        public static string NoCars {
            get {
                return ResourceManager.GetString("NoCars", resourceCulture);
            }
        }
        
        public static string NoDirections {
            get {
                return ResourceManager.GetString("NoDirections", resourceCulture);
            }
        }
        
        public static string NoFavouriteTrips {
            get {
                return ResourceManager.GetString("NoFavouriteTrips", resourceCulture);
            }
        }
        
        public static string NoInternet {
            get {
                return ResourceManager.GetString("NoInternet", resourceCulture);
            }
        }
        
        public static string NoNavigation {
            get {
                return ResourceManager.GetString("NoNavigation", resourceCulture);
            }
        }
        
        public static string NonePin {
            get {
                return ResourceManager.GetString("NonePin", resourceCulture);
            }
        }
        
        public static string NoOtherFolders {
            get {
                return ResourceManager.GetString("NoOtherFolders", resourceCulture);
            }
        }
        
        public static string NoRouteFound {
            get {
                return ResourceManager.GetString("NoRouteFound", resourceCulture);
            }
        }
        
        public static string NoTrips {
            get {
                return ResourceManager.GetString("NoTrips", resourceCulture);
            }
        }
        
        public static string NoWaypoints {
            get {
                return ResourceManager.GetString("NoWaypoints", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string Optimization {
            get {
                return ResourceManager.GetString("Optimization", resourceCulture);
            }
        }
        
        public static string Parent {
            get {
                return ResourceManager.GetString("Parent", resourceCulture);
            }
        }
        
        public static string Pin {
            get {
                return ResourceManager.GetString("Pin", resourceCulture);
            }
        }
        
        public static string PinIsUsed {
            get {
                return ResourceManager.GetString("PinIsUsed", resourceCulture);
            }
        }
        
        public static string Pins {
            get {
                return ResourceManager.GetString("Pins", resourceCulture);
            }
        }
        
        public static string PinTitleExists {
            get {
                return ResourceManager.GetString("PinTitleExists", resourceCulture);
            }
        }
        
        public static string Pitch {
            get {
                return ResourceManager.GetString("Pitch", resourceCulture);
            }
        }
        
        public static string Planning {
            get {
                return ResourceManager.GetString("Planning", resourceCulture);
            }
        }
        
        public static string PointAdded {
            get {
                return ResourceManager.GetString("PointAdded", resourceCulture);
            }
        }
        
        public static string PositionDisabled {
            get {
                return ResourceManager.GetString("PositionDisabled", resourceCulture);
            }
        }
        
        public static string Price {
            get {
                return ResourceManager.GetString("Price", resourceCulture);
            }
        }
        
        public static string PrivacyPolicy {
            get {
                return ResourceManager.GetString("PrivacyPolicy", resourceCulture);
            }
        }
        
        public static string PrivacyPolicyPart1 {
            get {
                return ResourceManager.GetString("PrivacyPolicyPart1", resourceCulture);
            }
        }
        
        public static string PrivacyPolicyPart2 {
            get {
                return ResourceManager.GetString("PrivacyPolicyPart2", resourceCulture);
            }
        }
        
        public static string Private {
            get {
                return ResourceManager.GetString("Private", resourceCulture);
            }
        }
        
        public static string Recorded {
            get {
                return ResourceManager.GetString("Recorded", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemovePin {
            get {
                return ResourceManager.GetString("RemovePin", resourceCulture);
            }
        }
        
        public static string ResourceFlowDirection {
            get {
                return ResourceManager.GetString("ResourceFlowDirection", resourceCulture);
            }
        }
        
        public static string ResourceLanguage {
            get {
                return ResourceManager.GetString("ResourceLanguage", resourceCulture);
            }
        }
        
        public static string Route {
            get {
                return ResourceManager.GetString("Route", resourceCulture);
            }
        }
        
        public static string Running {
            get {
                return ResourceManager.GetString("Running", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Share {
            get {
                return ResourceManager.GetString("Share", resourceCulture);
            }
        }
        
        public static string Sharing {
            get {
                return ResourceManager.GetString("Sharing", resourceCulture);
            }
        }
        
        public static string SkyDrive {
            get {
                return ResourceManager.GetString("SkyDrive", resourceCulture);
            }
        }
        
        public static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        public static string SpeedUnit {
            get {
                return ResourceManager.GetString("SpeedUnit", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string StartTrip {
            get {
                return ResourceManager.GetString("StartTrip", resourceCulture);
            }
        }
        
        public static string Stats {
            get {
                return ResourceManager.GetString("Stats", resourceCulture);
            }
        }
        
        public static string StopTrip {
            get {
                return ResourceManager.GetString("StopTrip", resourceCulture);
            }
        }
        
        public static string Storage {
            get {
                return ResourceManager.GetString("Storage", resourceCulture);
            }
        }
        
        public static string Sync {
            get {
                return ResourceManager.GetString("Sync", resourceCulture);
            }
        }
        
        public static string TiByte {
            get {
                return ResourceManager.GetString("TiByte", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        public static string ToLocation {
            get {
                return ResourceManager.GetString("ToLocation", resourceCulture);
            }
        }
        
        public static string Trip {
            get {
                return ResourceManager.GetString("Trip", resourceCulture);
            }
        }
        
        public static string TripEditing {
            get {
                return ResourceManager.GetString("TripEditing", resourceCulture);
            }
        }
        
        public static string TripFileName {
            get {
                return ResourceManager.GetString("TripFileName", resourceCulture);
            }
        }
        
        public static string Trips {
            get {
                return ResourceManager.GetString("Trips", resourceCulture);
            }
        }
        
        public static string TripType {
            get {
                return ResourceManager.GetString("TripType", resourceCulture);
            }
        }
        
        public static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        public static string Unselect {
            get {
                return ResourceManager.GetString("Unselect", resourceCulture);
            }
        }
        
        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
        
        public static string Uploading {
            get {
                return ResourceManager.GetString("Uploading", resourceCulture);
            }
        }
        
        public static string Waypoint {
            get {
                return ResourceManager.GetString("Waypoint", resourceCulture);
            }
        }
        
        public static string Waypoints {
            get {
                return ResourceManager.GetString("Waypoints", resourceCulture);
            }
        }
        
        public static string Week {
            get {
                return ResourceManager.GetString("Week", resourceCulture);
            }
        }
        
        public static string Working {
            get {
                return ResourceManager.GetString("Working", resourceCulture);
            }
        }
        
        public static string Xml {
            get {
                return ResourceManager.GetString("Xml", resourceCulture);
            }
        }
        
        public static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }
    }
}

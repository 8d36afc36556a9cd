/*
 * Makes SimpleIoc the container behind the common ServiceLocator, registers the services and view
 * models, and exposes each view model as a property that resolves through that locator. Types
 * registered without a factory are built on first request, with constructor parameters filled from
 * other registrations. SimpleIoc then returns the same default instance on later requests, so all
 * the view models share one DataProvider and one StateService. A few registrations use factories
 * to pass extra arguments or to build an instance from another service.
 */
using CommonServiceLocator;
using VallaTro.Models;
using VallaTro.Services;
using VallaTro.Services.NotificationServices;
using VallaTro.ViewModels.Status;
using GalaSoft.MvvmLight.Ioc;

namespace VallaTro.ViewModels
{

    /// <summary>
    /// This class registers the services and view models of the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {

        public ViewModelLocator()
        {
            // This must run before any GetInstance call, including those inside the factories
            // below, because ServiceLocator.Current uses this provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<GalaSoft.MvvmLight.Views.INavigationService>(() => new NavigationService());
            SimpleIoc.Default.Register<LocationWatcherService>();
            SimpleIoc.Default.Register<DataProvider>();
            SimpleIoc.Default.Register<StateService>();
            SimpleIoc.Default.Register<MockLocationDataProvider>();
            SimpleIoc.Default.Register<BluetoothService>();
            SimpleIoc.Default.Register<UsbService>();
            // A factory is needed because the constructor also takes two notification services,
            // which are created here rather than registered. StateService comes from the
            // container, so it is the shared instance.
            SimpleIoc.Default.Register<AlarmNotificationService>(()=> new AlarmNotificationService(ServiceLocator.Current.GetInstance<StateService>(),new SoundNotificationService(), new LocalNotificationService()));
            SimpleIoc.Default.Register<ComPortService>();
            SimpleIoc.Default.Register<Services.Nmea.NmeaParser>();
            SimpleIoc.Default.Register<SettingsProvider>();
            // Settings is whatever SettingsProvider.Read() returns when it is first requested.
            // AlarmSettings is the AlarmSettings member of that same cached Settings object, so
            // both come from one read.
            SimpleIoc.Default.Register<Settings>(() => ServiceLocator.Current.GetInstance<SettingsProvider>().Read());
            SimpleIoc.Default.Register<AlarmSettings>(() => ServiceLocator.Current.GetInstance<Settings>().AlarmSettings);
            SimpleIoc.Default.Register<PipeService>();
            SimpleIoc.Default.Register<NtripClient>();
            SimpleIoc.Default.Register<DipClient>();
            SimpleIoc.Default.Register<RadioClient>();
            SimpleIoc.Default.Register<OrthometricProvider>();
            SimpleIoc.Default.Register<UpdatingService>();
            SimpleIoc.Default.Register<DifferentialProfilesProvider>();
            SimpleIoc.Default.Register<DifferentialProfiles>();
            SimpleIoc.Default.Register<UTCTimeSync>();

            // WebViewModel takes MainWindowViewModel in its constructor, so resolving Web also
            // builds Main if it does not exist yet.
            SimpleIoc.Default.Register<MainWindowViewModel>();
            SimpleIoc.Default.Register<StatusViewModel>();
            SimpleIoc.Default.Register<AlarmViewModel>();
            SimpleIoc.Default.Register<DifferentialViewModel>();
            SimpleIoc.Default.Register<TerminalViewModel>();
            SimpleIoc.Default.Register<WebViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();

            SimpleIoc.Default.Register<PositionViewModel>();
            SimpleIoc.Default.Register<SatellitesViewModel>();
            SimpleIoc.Default.Register<RtkStatusViewModel>();
            SimpleIoc.Default.Register<MapViewViewModel>();
        }


        /// <summary>
        /// Each property resolves on every read but returns the cached instance, so two bindings to
        /// Status see the same object.
        /// </summary>
        public MainWindowViewModel Main => ServiceLocator.Current.GetInstance<MainWindowViewModel>();
        public StatusViewModel Status => ServiceLocator.Current.GetInstance<StatusViewModel>();
        public AlarmViewModel Alarm => ServiceLocator.Current.GetInstance<AlarmViewModel>();
        public DifferentialViewModel Differential => ServiceLocator.Current.GetInstance<DifferentialViewModel>();
        public TerminalViewModel Terminal => ServiceLocator.Current.GetInstance<TerminalViewModel>();
        public WebViewModel Web => ServiceLocator.Current.GetInstance<WebViewModel>();
        public AboutViewModel About => ServiceLocator.Current.GetInstance<AboutViewModel>();

        public PositionViewModel Position => ServiceLocator.Current.GetInstance<PositionViewModel>();
        public SatellitesViewModel Satellites => ServiceLocator.Current.GetInstance<SatellitesViewModel>();
        public RtkStatusViewModel RtkStatus => ServiceLocator.Current.GetInstance<RtkStatusViewModel>();
        public MapViewViewModel MapView => ServiceLocator.Current.GetInstance<MapViewViewModel>();


        /// <summary>
        /// Only MainWindowViewModel is cleaned up here; the other registered instances are left as
        /// they are.
        /// </summary>
        public static void Cleanup()
        {
            ServiceLocator.Current.GetInstance<MainWindowViewModel>().Cleanup();
        }
    }
}

/*
 * Switches the status area between four child view models (position, satellites, RTK status and
 * map view) and restyles four tab buttons to show which one is active. Each click command resolves
 * its child from the service locator and assigns it to CurrentStatusView, whose change
 * notification lets the bound view swap content. It then calls ChangeBtnStyle with the matching
 * enum member. ChangeBtnStyle rewrites all sixteen style strings on every call, so exactly one
 * button has the active style afterwards. InitializeCommand picks the position view only when
 * nothing is shown yet.
 */
using CommonServiceLocator;
using VallaTro.Services;
using VallaTro.ViewModels.Status;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VallaTro.Enums;
using Point = System.Windows.Point;

namespace VallaTro.ViewModels
{
    public class StatusViewModel : ViewModelBase
    {
        public StateService StateService { get; set; }
        public DataProvider Data { get; set; }


        /// <summary>
        /// Nothing in this class reads the injected StateService or DataProvider; they are only
        /// exposed as properties.
        /// </summary>
        public StatusViewModel(StateService stateService, DataProvider dataProvider)
        {
            StateService = stateService;
            Data = dataProvider;
        }

        #region Commands

        /// <summary>
        /// Holds the child view model the status area currently shows; it is null until Initialize
        /// or a click command first sets it.
        /// </summary>
        private ViewModelBase _currentStatusView;
        private RelayCommand _initializeCommand;
        private RelayCommand _positionClickCommand;
        private RelayCommand _satellitesClickCommand;
        private RelayCommand _rtkStatusClickCommand;
        private RelayCommand _mapViewClickCommand;

        /// <summary>
        /// The setter has no equality check, so assigning the same instance again still raises
        /// change notification for the bound content.
        /// </summary>
        public ViewModelBase CurrentStatusView
        {
            get => _currentStatusView;
            set
            {
                _currentStatusView = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each command is built on first read and cached in its backing field, so a binding gets
        /// the same RelayCommand instance every time.
        /// </summary>
        public RelayCommand InitializeCommand => _initializeCommand ??
                                                 (_initializeCommand =
                                                     new RelayCommand(Initialize));

        /// <summary>
        /// No canExecute delegate is given, so each click command takes no parameter and is always
        /// executable.
        /// </summary>
        public RelayCommand PositionClickCommand => _positionClickCommand ??
                                            (_positionClickCommand =
                                                new RelayCommand(ChangeViewToPosition));
        public RelayCommand SatellitesClickCommand => _satellitesClickCommand ??
                                                   (_satellitesClickCommand =
                                                       new RelayCommand(ChangeViewToSatellites));
        public RelayCommand RtkStatusClickCommand => _rtkStatusClickCommand ??
                                                   (_rtkStatusClickCommand =
                                                       new RelayCommand(ChangeViewToRtkStatus));
        public RelayCommand MapViewClickCommand => _mapViewClickCommand ??
                                                     (_mapViewClickCommand =
                                                         new RelayCommand(ChangeViewToMapView));

        /// <summary>
        /// The null check means running the command again keeps the last selected tab instead of
        /// resetting to Position.
        /// </summary>
        private void Initialize()
        {
            if (CurrentStatusView == null)
                ChangeViewToPosition();

        }

        /// <summary>
        /// The child comes from the service locator rather than a constructor call. With the
        /// SimpleIoc registrations in ViewModelLocator, the same instance and its state are reused
        /// each time the user switches to it.
        /// </summary>
        private void ChangeViewToPosition()
        {
            CurrentStatusView = ServiceLocator.Current.GetInstance<PositionViewModel>();
            ChangeBtnStyle(BtnName.Position); }
        private void ChangeViewToSatellites()
        {
            CurrentStatusView = ServiceLocator.Current.GetInstance<SatellitesViewModel>();
            ChangeBtnStyle(BtnName.Satellites);
        }
        private void ChangeViewToRtkStatus()
        {
            CurrentStatusView = ServiceLocator.Current.GetInstance<RtkStatusViewModel>();
            ChangeBtnStyle(BtnName.RtkStatus);
        }
        private void ChangeViewToMapView()
        {
            // The map view child is the same resolved instance each time, so its StateService
            // subscription keeps its column opacity current even while another tab is shown.
            CurrentStatusView = ServiceLocator.Current.GetInstance<MapViewViewModel>();
            ChangeBtnStyle(BtnName.MapView);
        }

        /// <summary>
        /// Names the button that ChangeBtnStyle should mark as active; it is private because only
        /// the four ChangeViewTo methods use it.
        /// </summary>
        private enum BtnName
        {
            Position,
            Satellites, 
            RtkStatus,
            MapView
        }

        /// <summary>
        /// Gives the named button the active style (background "#FFFFFF", foreground "#2A3F52",
        /// opacity "1", weight "Medium") and the other three the inactive style ("#F0F0F6",
        /// "#426382", "0.9", "Normal"). Every case assigns all sixteen properties, so the previous
        /// selection never keeps its active look. For example, after MapView and then Satellites,
        /// MapViewBtnBackground is back to "#F0F0F6".
        /// </summary>
        private void ChangeBtnStyle(BtnName name)
        {
            // A BtnName value outside the four cases matches no case and leaves every style
            // unchanged.
            switch (name)
            {
                // Each case sets the active button first and then the other three; the order has
                // no effect, since each property is set exactly once per call.
                case BtnName.Position:
                    PositionBtnBackground = "#FFFFFF";
                    PositionTextForeground = "#2A3F52";
                    PositionTextOpacity = "1";
                    PositionTextWeight = "Medium";

                    SatellitesBtnBackground = "#F0F0F6";
                    SatellitesTextForeground = "#426382";
                    SatellitesTextOpacity = "0.9";
                    SatellitesTextWeight = "Normal";

                    RtkStatusBtnBackground = "#F0F0F6";
                    RtkStatusTextForeground = "#426382";
                    RtkStatusTextOpacity = "0.9";
                    RtkStatusTextWeight = "Normal";

                    MapViewBtnBackground = "#F0F0F6";
                    MapViewTextForeground = "#426382";
                    MapViewTextOpacity = "0.9";
                    MapViewTextWeight = "Normal";
                    break;
                case BtnName.Satellites:
                    SatellitesBtnBackground = "#FFFFFF";
                    SatellitesTextForeground = "#2A3F52";
                    SatellitesTextOpacity = "1";
                    SatellitesTextWeight = "Medium";

                    PositionBtnBackground = "#F0F0F6";
                    PositionTextForeground = "#426382";
                    PositionTextOpacity = "0.9";
                    PositionTextWeight = "Normal";

                    RtkStatusBtnBackground = "#F0F0F6";
                    RtkStatusTextForeground = "#426382";
                    RtkStatusTextOpacity = "0.9";
                    RtkStatusTextWeight = "Normal";

                    MapViewBtnBackground = "#F0F0F6";
                    MapViewTextForeground = "#426382";
                    MapViewTextOpacity = "0.9";
                    MapViewTextWeight = "Normal";
                    break;
                case BtnName.RtkStatus:
                    RtkStatusBtnBackground = "#FFFFFF";
                    RtkStatusTextForeground = "#2A3F52";
                    RtkStatusTextOpacity = "1";
                    RtkStatusTextWeight = "Medium";

                    PositionBtnBackground = "#F0F0F6";
                    PositionTextForeground = "#426382";
                    PositionTextOpacity = "0.9";
                    PositionTextWeight = "Normal";

                    SatellitesBtnBackground = "#F0F0F6";
                    SatellitesTextForeground = "#426382";
                    SatellitesTextOpacity = "0.9";
                    SatellitesTextWeight = "Normal";

                    MapViewBtnBackground = "#F0F0F6";
                    MapViewTextForeground = "#426382";
                    MapViewTextOpacity = "0.9";
                    MapViewTextWeight = "Normal";
                    break;
                case BtnName.MapView:
                    MapViewBtnBackground = "#FFFFFF";
                    MapViewTextForeground = "#2A3F52";
                    MapViewTextOpacity = "1";
                    MapViewTextWeight = "Medium";

                    PositionBtnBackground = "#F0F0F6";
                    PositionTextForeground = "#426382";
                    PositionTextOpacity = "0.9";
                    PositionTextWeight = "Normal";

                    SatellitesBtnBackground = "#F0F0F6";
                    SatellitesTextForeground = "#426382";
                    SatellitesTextOpacity = "0.9";
                    SatellitesTextWeight = "Normal";

                    RtkStatusBtnBackground = "#F0F0F6";
                    RtkStatusTextForeground = "#426382";
                    RtkStatusTextOpacity = "0.9";
                    RtkStatusTextWeight = "Normal";
                    break;
            }
        }

        /// <summary>
        /// Every style value is kept as the text ChangeBtnStyle writes. All sixteen stay null until
        /// ChangeBtnStyle first runs, which is through Initialize or a click command.
        /// </summary>
        private string _positionBtnBackground;
        public string PositionBtnBackground
        {
            get => _positionBtnBackground;
            set
            {
                _positionBtnBackground = value;
                // The setter notifies on every assignment, even when the value is unchanged, so
                // each ChangeBtnStyle call raises sixteen change events.
                RaisePropertyChanged();
            }
        }

        private string _positionTextForeground;
        public string PositionTextForeground
        {
            get => _positionTextForeground;
            set
            {
                _positionTextForeground = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Opacity is stored as the string "1" or "0.9" rather than a number, so the binding target
        /// receives the text exactly as written.
        /// </summary>
        private string _positionTextOpacity;
        public string PositionTextOpacity
        {
            get => _positionTextOpacity;
            set
            {
                _positionTextOpacity = value;
                RaisePropertyChanged();
            }
        }

        private string _positionTextWeight;
        public string PositionTextWeight
        {
            get => _positionTextWeight;
            set
            {
                _positionTextWeight = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// The satellites group follows the same pattern as the position group: four notifying
        /// properties that, within this class, only ChangeBtnStyle writes.
        /// </summary>
        private string _satellitesBtnBackground;
        public string SatellitesBtnBackground
        {
            get => _satellitesBtnBackground;
            set
            {
                _satellitesBtnBackground = value;
                RaisePropertyChanged();
            }
        }

        private string _satellitesTextForeground;
        public string SatellitesTextForeground
        {
            get => _satellitesTextForeground;
            set
            {
                _satellitesTextForeground = value;
                RaisePropertyChanged();
            }
        }

        private string _satellitesTextOpacity;
        public string SatellitesTextOpacity
        {
            get => _satellitesTextOpacity;
            set
            {
                _satellitesTextOpacity = value;
                RaisePropertyChanged();
            }
        }

        private string _satellitesTextWeight;
        public string SatellitesTextWeight
        {
            get => _satellitesTextWeight;
            set
            {
                _satellitesTextWeight = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// The RTK status group follows the same pattern. RtkStatusTextOpacity holds "1" only while
        /// the RTK status view is the most recently selected one.
        /// </summary>
        private string _rtkStatusBtnBackground;
        public string RtkStatusBtnBackground
        {
            get => _rtkStatusBtnBackground;
            set
            {
                _rtkStatusBtnBackground = value;
                RaisePropertyChanged();
            }
        }

        private string _rtkStatusTextForeground;
        public string RtkStatusTextForeground
        {
            get => _rtkStatusTextForeground;
            set
            {
                _rtkStatusTextForeground = value;
                RaisePropertyChanged();
            }
        }

        private string _rtkStatusTextOpacity;
        public string RtkStatusTextOpacity
        {
            get => _rtkStatusTextOpacity;
            set
            {
                _rtkStatusTextOpacity = value;
                RaisePropertyChanged();
            }
        }

        private string _rtkStatusTextWeight;
        public string RtkStatusTextWeight
        {
            get => _rtkStatusTextWeight;
            set
            {
                _rtkStatusTextWeight = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// The map view group takes the active style only after MapViewClickCommand runs, because
        /// Initialize never selects the map view.
        /// </summary>
        private string _mapViewBtnBackground;
        public string MapViewBtnBackground
        {
            get => _mapViewBtnBackground;
            set
            {
                _mapViewBtnBackground = value;
                RaisePropertyChanged();
            }
        }

        private string _mapViewTextForeground;
        public string MapViewTextForeground
        {
            get => _mapViewTextForeground;
            set
            {
                _mapViewTextForeground = value;
                RaisePropertyChanged();
            }
        }

        private string _mapViewTextOpacity;
        public string MapViewTextOpacity
        {
            get => _mapViewTextOpacity;
            set
            {
                _mapViewTextOpacity = value;
                RaisePropertyChanged();
            }
        }

        private string _mapViewTextWeight;
        public string MapViewTextWeight
        {
            get => _mapViewTextWeight;
            set
            {
                _mapViewTextWeight = value;
                RaisePropertyChanged();
            }
        }

        #endregion

    }
}

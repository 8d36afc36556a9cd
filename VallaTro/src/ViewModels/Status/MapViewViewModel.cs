/*
 * Keeps a column opacity in step with the mock-location flag of the shared StateService: 1 when
 * the flag is on, 0.5 when it is off. InitializeCommand sets the value once, and after that a
 * PropertyChanged handler that the constructor attaches to StateService updates it.
 */
using System.ComponentModel;
using VallaTro.Enums;
using VallaTro.Models;
using VallaTro.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace VallaTro.ViewModels.Status
{
    public class MapViewViewModel : ViewModelBase
    {
        #region Properties
        public DataProvider Data { get; set; }
        public StateService StateService { get; set; }
        public MockLocationDataProvider MockLocationData { get; set; }
        /// <summary>
        /// Starts at 1, so the columns are fully opaque until Initialize or a change to the flag
        /// sets the real value.
        /// </summary>
        private double _columnsOpacity = 1;

        public RelayCommand InitializeCommand => _initializeCommand ??
                                                 (_initializeCommand =
                                                     new RelayCommand(Initialize));

        public double ColumnsOpacity
        {
            get => _columnsOpacity;
            set
            {
                _columnsOpacity = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Constructor

        public MapViewViewModel(DataProvider data, StateService stateService, MockLocationDataProvider mockLocationData)
        {
            Data = data;
            StateService = stateService;
            // Subscribing here lets later changes to the flag move ColumnsOpacity without running
            // Initialize again.
            StateService.PropertyChanged += StateServiceOnPropertyChanged;
            MockLocationData = mockLocationData;
        }

        #endregion

        #region Methods

        private RelayCommand _initializeCommand;

        private void Initialize()
        {
            ColumnsOpacity = StateService.IsMockLocationEnabled ? 1 : 0.5;
        }

        private void StateServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other StateService property changes are ignored, because only the mock-location flag
            // affects the opacity.
            if (e.PropertyName == nameof(StateService.IsMockLocationEnabled))
            {
                if (StateService.IsMockLocationEnabled)
                {
                    ColumnsOpacity = 1;
                }

                else
                {
                    ColumnsOpacity = 0.5;

                }
            }
        }

        #endregion
    }
}

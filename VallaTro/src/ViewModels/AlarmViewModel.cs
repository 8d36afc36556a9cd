/*
 * Backs an alarm-settings screen. It builds the option list for each alarm threshold, tracks the
 * selected item in each list, and copies every selection into an AlarmSettings object that is
 * saved through SettingsProvider. Construction fills the lists, selects the reset items, restores
 * any saved AlarmSettings read from the provider, and writes the result back. Choosing a preset in
 * SelectedDefaults calls ApplyPreset, which drives the individual Selected setters, so one choice
 * cascades into several others. Each setter mirrors its value into Settings and into
 * _settings.AlarmSettings, some also push it to StateService, and the unload command saves the
 * whole settings object again.
 */
using System.Collections.Generic;
using System.Linq;
using VallaTro.Enums;
using VallaTro.Models;
using VallaTro.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace VallaTro.ViewModels
{
    /// <summary>
    /// Selections are AlertComboItem objects taken from prebuilt lists. Setters and lookups find
    /// items by Value or DisplayName, so a stored value is restored only if an equal item exists in
    /// the matching list.
    /// </summary>
    public class AlarmViewModel : ViewModelBase
    {
        /// <summary>
        /// Working alarm settings, taken from the constructor's alarmDefaults. The selection
        /// setters skip their writes while it is null. After construction, _settings.AlarmSettings
        /// refers to this same instance.
        /// </summary>
        public readonly AlarmSettings Settings;
        /// <summary>
        /// Backing field for the lazily created UnloadCommand.
        /// </summary>
        private RelayCommand _unloadCommand;

        /// <summary>
        /// Backing fields for the selected items. Each is exposed through a setter that also
        /// updates both settings objects.
        /// </summary>
        private AlertComboItem _selectedDefaults;
        private AlertComboItem _selectedDifferential;
        private AlertComboItem _selectedHRmsLimit;
        private AlertComboItem _selected_3DRmsLimit;
        private AlertComboItem _selectedPdopMask;
        private AlertComboItem _selectedNumberOfSats;
        private AlertComboItem _selectedDifferentialAge;
        private AlertComboItem _selectedLowBatteryAlert;
        private bool _isLostConnectionAlert;
        private bool _isContinuousAlert;
        private bool _isLocalNotification;
        /// <summary>
        /// Whole settings object passed to SettingsProvider.Write. Its AlarmSettings is updated
        /// alongside Settings by every setter.
        /// </summary>
        private Settings _settings;
        /// <summary>
        /// Read once in the constructor to restore saved values, and written both at the end of
        /// construction and on unload.
        /// </summary>
        private readonly SettingsProvider _settingsProvider;

        /// <summary>
        /// Created on first access and reused afterwards, so every binding gets the same command
        /// instance.
        /// </summary>
        public RelayCommand UnloadCommand => _unloadCommand ?? (_unloadCommand = new RelayCommand(OnUnload, true));

        /// <summary>
        /// Points the settings object's AlarmSettings at Settings before writing, so all current
        /// selections are saved in one call.
        /// </summary>
        private void OnUnload()
        {
            _settings.AlarmSettings = Settings;
            _settingsProvider.Write(_settings);
        }

        /// <summary>
        /// Preset choices, one per entry in _alarmPresets, with the preset Id as Value.
        /// </summary>
        public List<AlertComboItem> Defaults { get; set; }

        public List<AlertComboItem> Differentials { get; set; }

        public List<AlertComboItem> HRmsLimits { get; set; }

        public List<AlertComboItem> Rms_3DLimits { get; set; }

        public List<AlertComboItem> PdopMasks { get; set; }

        public List<AlertComboItem> NumberOfSats { get; set; }

        public List<AlertComboItem> DifferentialAges { get; set; }

        public List<AlertComboItem> LowBatteryAlerts { get; set; }

        /// <summary>
        /// Unlike the other selection properties, this setter does not call Set, so no property
        /// change is raised for it. ApplyPreset runs before the Settings null check, so the preset
        /// still reaches the other selections when Settings is null.
        /// </summary>
        public AlertComboItem SelectedDefaults
        {
            get => _selectedDefaults;
            set
            {
                _selectedDefaults = value;
                // The preset's values go through the other Selected setters here, so those
                // selections change before Default itself is stored.
                ApplyPreset((int) value.Value);
                
                if (Settings == null) return;
                Settings.Default = (int) value.Value;
                _settings.AlarmSettings.Default = Settings.Default;
            }
        }

        public AlertComboItem SelectedDifferential
        {
            get => _selectedDifferential;
            set
            {
                Set(ref _selectedDifferential, value);
                if (Settings == null) return;
                // Value holds the enum member's integer, so it is cast to int first and then to
                // DifferentialType.
                Settings.Differential = (DifferentialType) (int) value.Value;
                _settings.AlarmSettings.Differential = Settings.Differential;
            }
        }

        public AlertComboItem SelectedHRmsLimit
        {
            get => _selectedHRmsLimit;
            set
            {
                Set(ref _selectedHRmsLimit, value);
                if (Settings == null) return;
                // The limit is stored in meters. Items built from the centimeter list carry
                // value/100, so selecting "2.5 cm" stores 0.025.
                Settings.H_RMS_Limit = value.Value;
                _settings.AlarmSettings.H_RMS_Limit = Settings.H_RMS_Limit;
            }
        }

        public AlertComboItem Selected_3DRmsLimit
        {
            get => _selected_3DRmsLimit;
            set
            {
                Set(ref _selected_3DRmsLimit, value);
                if (Settings == null) return;
                Settings.D_RMS_Limit = value.Value;
                _settings.AlarmSettings.D_RMS_Limit = Settings.D_RMS_Limit;
            }
        }

        public AlertComboItem SelectedPdopMask
        {
            get => _selectedPdopMask;
            set
            {
                Set(ref _selectedPdopMask, value);
                if (Settings == null) return;
                Settings.PDOP_Mask = (int) value.Value;
                _settings.AlarmSettings.PDOP_Mask = Settings.PDOP_Mask;
            }
        }

        public AlertComboItem SelectedNumberOfSats
        {
            get => _selectedNumberOfSats;
            set
            {
                Set(ref _selectedNumberOfSats, value);
                if (Settings == null) return;
                Settings.SatsNumber = (int) value.Value;
                _settings.AlarmSettings.SatsNumber = Settings.SatsNumber;
            }
        }

        public AlertComboItem SelectedDifferentialAge
        {
            get => _selectedDifferentialAge;
            set
            {
                Set(ref _selectedDifferentialAge, value);
                if (Settings == null) return;
                Settings.DifferentialAge = (int) value.Value;
                _settings.AlarmSettings.DifferentialAge = Settings.DifferentialAge;
            }
        }

        public AlertComboItem SelectedLowBatteryAlert
        {
            get => _selectedLowBatteryAlert;
            set
            {
                Set(ref _selectedLowBatteryAlert, value);
                if (Settings == null) return;
                // Besides the two settings objects, the threshold is also pushed to StateService.
                Settings.LowBattteryAlert = (int) value.Value;
                
                StateService.LowBatteryAlert = Settings.LowBattteryAlert;
                
                _settings.AlarmSettings.LowBattteryAlert = Settings.LowBattteryAlert;
            }
        }

        /// <summary>
        /// The three flag setters push the value to StateService as well as to both settings
        /// objects, then raise property change themselves instead of going through Set.
        /// </summary>
        public bool IsLostConnectionAlert
        {
            get => _isLostConnectionAlert;
            set
            {
                _isLostConnectionAlert = value;
                StateService.IsLostConnectionAlert = _isLostConnectionAlert;
                Settings.IsLostConnectionAlert = _isLostConnectionAlert;
                _settings.AlarmSettings.IsLostConnectionAlert = _isLostConnectionAlert;
                RaisePropertyChanged();
            }
        }

        public bool IsContinuousAlert
        {
            get => _isContinuousAlert;
            set
            {
                _isContinuousAlert = value;
                StateService.IsContinuousAlert = _isContinuousAlert;
                Settings.IsContiniousAlert = _isContinuousAlert;
                _settings.AlarmSettings.IsContiniousAlert = _isContinuousAlert;
                RaisePropertyChanged();
            }
        }

        public bool IsLocalNotification
        {
            get => _isLocalNotification;
            set
            {
                _isLocalNotification = value;
                StateService.IsLocalNotification = _isLocalNotification;
                Settings.IsLocalNotification = _isLocalNotification;
                _settings.AlarmSettings.IsLocalNotification = _isLocalNotification;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Receives the low-battery threshold and the three flag values whenever they are set.
        /// </summary>
        public StateService StateService { get; set; }

        /// <summary>
        /// Centimeter values. Fill3DRmsLimitComboboxItems and FillHRmsLimitComboboxItems convert
        /// each one to meters, so 2.5 becomes 0.025.
        /// </summary>
        private readonly float[] _hRmsLimitsCentimeters =
        {
            2.5f,
            3f,
            5f,
            10f,
            15f,
            30f,
            50f
        };

        /// <summary>
        /// Meter values, used unchanged. They follow the centimeter entries in HRmsLimits, after
        /// the "Off" item.
        /// </summary>
        private readonly float[] _hRmsLimitsMeters =
        {
            1f,
            1.5f,
            2f,
            3f,
            5f,
            10f,
            25f
        };

        /// <summary>
        /// Centimeter values for the 3D limit, divided by 100 when the list is built, so 50 becomes
        /// 0.5.
        /// </summary>
        private readonly float[] _rms3DCentimeters =
        {
            2.5f,
            3f,
            5f,
            10f,
            15f,
            30f,
            50f
        };

        /// <summary>
        /// Meter values for the 3D limit, appended after the converted centimeter entries.
        /// </summary>
        private readonly float[] _rms3DMeters =
        {
            1f,
            1.5f,
            2f,
            3f,
            5f,
            10f,
            25f
        };

        /// <summary>
        /// PDOP choices, listed after an "Off" item whose value is 0.
        /// </summary>
        private int[] _pdopMask =
        {
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10
        };

        /// <summary>
        /// Satellite-count choices, listed after an "Off" item whose value is 0.
        /// </summary>
        private int[] _numberOfSats =
        {
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10
        };

        /// <summary>
        /// Differential age choices. The "Off" item with value 0 comes first, so the Forestry
        /// preset's DifferentialAge of 0 selects "Off".
        /// </summary>
        private int[] _differentialAges =
        {
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10,
            15,
            20,
            25,
            30,
            45,
            60,
            120,
            180,
            240,
            300,
            600,
            900,
            1200,
            1500,
            1800,
            2400,
            3600
        };

        /// <summary>
        /// Listed from highest to lowest and shown as "20 %", "15 %" and so on. There is no "Off"
        /// item, and LoadDefaults picks "20 %" by its display text.
        /// </summary>
        private int[] _lowBatteryAlerts =
        {
            20,
            15,
            10,
            3,
            2,
            1
        };

        /// <summary>
        /// Presets offered in Defaults. Id is both the combo Value and the key that ApplyPreset and
        /// the constructor search for. Presets set no low-battery threshold and no alert flags, so
        /// those keep their current values when a preset is applied.
        /// </summary>
        private List<AlarmPreset> _alarmPresets = new List<AlarmPreset>
        {
            new AlarmPreset
            {
                // Presets are found by Id with FirstOrDefault, so with a duplicate Id the later
                // preset could never be reached.
                Id = 1,
                Title = "Submeter",
                PreSetSettings = new AlarmSettings
                {
                    Differential = DifferentialType.Any_DGNSS,
                    H_RMS_Limit = 1.0f,
                    D_RMS_Limit = 1.5f,
                    PDOP_Mask = 3,
                    SatsNumber = 6,
                    DifferentialAge = 1800
                }
            },
            new AlarmPreset
            {
                Id = 2,
                Title = "Forestry",
                PreSetSettings = new AlarmSettings
                {
                    Differential = DifferentialType.Any_DGNSS,
                    H_RMS_Limit = 3f,
                    D_RMS_Limit = 5f,
                    PDOP_Mask = 3,
                    SatsNumber = 4,
                    DifferentialAge = 0
                }
            },
            new AlarmPreset
            {
                Id = 3,
                Title = "Subfoot",
                PreSetSettings = new AlarmSettings
                {
                    Differential = DifferentialType.RTK_FixedOrFloat,
                    H_RMS_Limit = 0.3f,
                    D_RMS_Limit = 0.5f,
                    PDOP_Mask = 5,
                    SatsNumber = 6,
                    DifferentialAge = 30
                }
            },
            new AlarmPreset
            {
                Id = 4,
                Title = "RTK",
                PreSetSettings = new AlarmSettings
                {
                    Differential = DifferentialType.RTK_Fixed,
                    H_RMS_Limit = 0.03f,
                    D_RMS_Limit = 0.05f,
                    PDOP_Mask = 3,
                    SatsNumber = 7,
                    DifferentialAge = 10
                }
            },
            new AlarmPreset
            {
                Id = 5,
                Title = "All Off",
                PreSetSettings = null
            }
        };

        /// <summary>
        /// The steps run in a fixed order. Settings must be assigned before the lists are built and
        /// the defaults selected, because the setters skip their writes while Settings is null. The
        /// lists must exist before LoadDefaults and the restore step look items up in them.
        /// </summary>
        public AlarmViewModel(StateService stateService,Settings settings, SettingsProvider settingsProvider, AlarmSettings alarmDefaults)
        {
            StateService = stateService;
            _settings = settings;
            _settingsProvider = settingsProvider;
            Settings = alarmDefaults;
            BuildComboboxItems();
            // Starts from "Off" for every threshold and "20 %" for low battery, so anything not
            // found in the saved data keeps these values.
            LoadDefaults();
            
            // Restored values come from a fresh Read of the provider, not from the settings object
            // passed in.
            var checkedSettings = _settingsProvider.Read().AlarmSettings;

            if (checkedSettings != null)
            {
                // The preset is restored first. Its setter applies the preset, and the saved
                // individual values below then override whatever the preset chose. A saved Default
                // matching no preset Id leaves SelectedDefaults unset.
                var defaults = Defaults.FirstOrDefault(x => (int) x.Value == checkedSettings.Default);
                
                if (defaults != null)  SelectedDefaults = defaults;
                
                var differential = Differentials.FirstOrDefault(x => (int) x.Value == (int) checkedSettings.Differential);
                
                if (differential != null) SelectedDifferential = differential;
                
                // Limits are matched by exact float equality. A saved limit that is not one of the
                // listed meter values, such as 0.04, finds no item, and the current selection
                // stays.
                var hRmsLimit = HRmsLimits.FirstOrDefault(x => x.Value?.Equals(checkedSettings.H_RMS_Limit) ?? false);
                
                if (hRmsLimit != null) SelectedHRmsLimit = hRmsLimit;
                
                var rmsLimit = Rms_3DLimits.FirstOrDefault(x => x.Value?.Equals(checkedSettings.D_RMS_Limit) ?? false);
                
                if (rmsLimit != null) Selected_3DRmsLimit = rmsLimit;
                
                var pdopMask = PdopMasks.FirstOrDefault(x => (int) x.Value == checkedSettings.PDOP_Mask);
                
                if (pdopMask != null) SelectedPdopMask = pdopMask;
                
                var numberOfSats = NumberOfSats.FirstOrDefault(x => (int) x.Value == checkedSettings.SatsNumber);
                
                if(numberOfSats != null) SelectedNumberOfSats = numberOfSats;
                
                var differentialAge = DifferentialAges.FirstOrDefault(x =>(int) x.Value == checkedSettings.DifferentialAge);
                
                if(differentialAge != null) SelectedDifferentialAge = differentialAge;
                
                var lowBatteryAlert = LowBatteryAlerts.FirstOrDefault(x => (int) x.Value == checkedSettings.LowBattteryAlert);
                
                if(lowBatteryAlert != null) SelectedLowBatteryAlert = lowBatteryAlert;

                // The flags are copied directly because they are plain booleans with no list to
                // look up.
                IsLostConnectionAlert = checkedSettings.IsLostConnectionAlert;

                IsContinuousAlert = checkedSettings.IsContiniousAlert;

                IsLocalNotification = checkedSettings.IsLocalNotification;
            }

            // From here on, _settings.AlarmSettings and Settings are the same object, and the
            // restored state is saved immediately.
            _settings.AlarmSettings = Settings;
            _settingsProvider.Write(_settings);

        }

        /// <summary>
        /// Every list must be built before any selection is made, since the setters and
        /// LoadDefaults search these lists.
        /// </summary>
        private void BuildComboboxItems()
        {
            FillDefaultsComboboxItems();
            FillDifferentialComboboxItems();
            FillHRmsLimitComboboxItems();
            Fill3DRmsLimitComboboxItems();
            FillPdopMaskComboboxItems();
            FillNumberOfSatsComboboxItems();
            FillDifferentialAgesComboboxItems();
            FillLowBatteryAlertsComboboxItems();
        }

        private void FillLowBatteryAlertsComboboxItems()
        {
            LowBatteryAlerts = new List<AlertComboItem>();

            FillComboboxItems(LowBatteryAlerts, _lowBatteryAlerts, "{0} %");
        }

        /// <summary>
        /// Rebuilds Defaults from _alarmPresets in list order. Unit is empty because presets carry
        /// no unit.
        /// </summary>
        public void FillDefaultsComboboxItems()
        {
            Defaults = new List<AlertComboItem>();

            foreach (var val in _alarmPresets)
            {
                Defaults.Add(new AlertComboItem
                {
                    DisplayName = val.Title,
                    Unit = string.Empty,
                    Value = val.Id
                });
            }
        }

        /// <summary>
        /// Builds one item per DifferentialType member, in declaration order, with the member's
        /// integer as Value.
        /// </summary>
        private void FillDifferentialComboboxItems()
        {
            Differentials = new List<AlertComboItem>();

            foreach (var val in typeof(DifferentialType).GetEnumValues())
            {
                // Underscores become spaces and "Or" becomes "/", so RTK_FixedOrFloat is shown as
                // "RTK Fixed/Float" and Any_DGNSS as "Any DGNSS".
                var item = new AlertComboItem
                {
                    DisplayName = val.ToString()?.Replace('_', ' ')
                        .Replace("Or", "/"),
                    Unit = string.Empty,
                    Value = (int) val
                };

                Differentials.Add(item);
            }
        }

        /// <summary>
        /// Produces a single list in meters: "Off" (0), then the seven centimeter values divided by
        /// 100, then the seven meter values, fifteen items in all.
        /// </summary>
        private void FillHRmsLimitComboboxItems()
        {
            HRmsLimits = new List<AlertComboItem>
            {
                new AlertComboItem {DisplayName = "Off", Unit = string.Empty, Value = 0f}
            };

            FillComboboxItems(HRmsLimits, _hRmsLimitsCentimeters, UnitType.Centimeters);

            FillComboboxItems(HRmsLimits, _hRmsLimitsMeters, UnitType.Meters);
        }

        /// <summary>
        /// Same layout as HRmsLimits. For example, the RTK preset's D_RMS_Limit of 0.05 is looked
        /// up against the "5 cm" item, whose Value is 5/100.
        /// </summary>
        private void Fill3DRmsLimitComboboxItems()
        {
            Rms_3DLimits = new List<AlertComboItem>
            {
                new AlertComboItem {DisplayName = "Off", Unit = string.Empty, Value = 0f}
            };

            FillComboboxItems(Rms_3DLimits, _rms3DCentimeters, UnitType.Centimeters);

            FillComboboxItems(Rms_3DLimits, _rms3DMeters, UnitType.Meters);
        }

        private void FillPdopMaskComboboxItems()
        {
            PdopMasks = new List<AlertComboItem>
            {
                new AlertComboItem {DisplayName = "Off", Unit = string.Empty, Value = 0f}
            };

            FillComboboxItems(PdopMasks, _pdopMask);
        }

        private void FillNumberOfSatsComboboxItems()
        {
            NumberOfSats = new List<AlertComboItem>
            {
                new AlertComboItem {DisplayName = "Off", Unit = string.Empty, Value = 0f}
            };

            FillComboboxItems(NumberOfSats, _numberOfSats);
        }

        private void FillDifferentialAgesComboboxItems()
        {
            DifferentialAges = new List<AlertComboItem>
            {
                new AlertComboItem {DisplayName = "Off", Unit = string.Empty, Value = 0f}
            };

            FillComboboxItems(DifferentialAges, _differentialAges);
        }

        /// <summary>
        /// A null or empty array adds nothing. Each value keeps its own unit in DisplayName and
        /// Unit, while Value is converted to meters.
        /// </summary>
        private void FillComboboxItems(List<AlertComboItem> itemsList, float[] unitsValues, UnitType type)
        {
            if (unitsValues == null || unitsValues.Length == 0)
                return;
            itemsList?.AddRange(unitsValues
                .Select(limit => new AlertComboItem
                {
                    DisplayName = ResolveValueByUnit(type, limit),
                    Unit = type.ToString(),
                    Value = ToMetersConverter(limit, type)
                }));
        }

        /// <summary>
        /// Plain integers: the number itself is both the display text and the Value.
        /// </summary>
        private void FillComboboxItems(List<AlertComboItem> itemsList, int[] limits)
        {
            itemsList.AddRange(limits.Select(limit => new AlertComboItem
            {
                DisplayName = limit.ToString(),
                Unit = string.Empty,
                Value = limit
            }));
        }

        /// <summary>
        /// displayPattern receives the value as argument {0}, so "{0} %" turns 15 into "15 %".
        /// </summary>
        private void FillComboboxItems(List<AlertComboItem> itemsList, int[] limits, string displayPattern)
        {
            itemsList.AddRange(limits.Select(limit => new AlertComboItem
            {
                DisplayName = string.Format(displayPattern, limit),
                Unit = string.Empty,
                Value = limit
            }));
        }
        
        /// <summary>
        /// Selects the reset state: "Off" for each threshold and "20 %" for low battery. Each
        /// lookup that finds nothing returns at once, leaving all later selections untouched.
        /// </summary>
        private void LoadDefaults()
        {
            // Differential items are found by display text. "Off" contains no underscore and no
            // "Or", so its display name equals DifferentialType.Off.ToString().
            var defDif = Differentials.FirstOrDefault(x => x.DisplayName == DifferentialType.Off.ToString());
            
            if(defDif == null)return;
            SelectedDifferential = defDif;

            var defHRmsLimit = HRmsLimits.FirstOrDefault(x => x.DisplayName == "Off");
            
            if(defHRmsLimit == null)return;
            SelectedHRmsLimit = defHRmsLimit;

            var def3DRmsLimit = Rms_3DLimits.FirstOrDefault(x => x.DisplayName == "Off");
            
            if(def3DRmsLimit == null)return;
            Selected_3DRmsLimit = def3DRmsLimit;

            var defPdopMask = PdopMasks.FirstOrDefault(x => x.DisplayName == "Off");
            
            if(defPdopMask == null)return;
            SelectedPdopMask = defPdopMask;

            var defNumberOfSats = NumberOfSats.FirstOrDefault(x => x.DisplayName == "Off");
            
            if(defNumberOfSats == null)return;
            SelectedNumberOfSats = defNumberOfSats;

            var defDifferentialAge = DifferentialAges.FirstOrDefault(x => x.DisplayName == "Off");
            
            if(defDifferentialAge == null)return;
            SelectedDifferentialAge = defDifferentialAge;
            
            var defLowBatteryAlert = LowBatteryAlerts.FirstOrDefault(x => x.DisplayName == "20 %");
            
            if(defLowBatteryAlert == null)return;
            SelectedLowBatteryAlert = defLowBatteryAlert;
        }

        /// <summary>
        /// Builds the visible label. Meters get no space before the unit ("1m"), while the other
        /// units do ("2.5 cm"). Units not listed yield an empty string. The float is turned into
        /// text using the current culture's formatting.
        /// </summary>
        string ResolveValueByUnit(UnitType type, float value)
        {
            var display = string.Empty;

            switch (type)
            {
                case UnitType.Meters:
                    display = value + "m";
                    break;
                case UnitType.Centimeters:
                    display = value + " cm";
                    break;
                case UnitType.Feet:
                    display = value + " ft";
                    break;
                case UnitType.Inches:
                    display = value + " in";
                    break;
            }

            return display;
        }

        /// <summary>
        /// Only Centimeters is scaled, by dividing by 100. Every other unit, including Feet and
        /// Inches, is returned unchanged.
        /// </summary>
        static float ToMetersConverter(float value, UnitType type)
        {
            switch (type)
            {
                case UnitType.Meters:
                    return value;
                case UnitType.Centimeters:
                    return value / 100;
                case UnitType.Feet:
                    return value;
                case UnitType.Inches:
                    return value;
                default:
                    return value;
            }
        }

        
        
        /// <summary>
        /// Looks the preset up by Id, and an unknown Id does nothing. A preset without
        /// PreSetSettings resets through LoadDefaults. Otherwise each of its six values is matched
        /// to a list item and applied through the Selected setters, which also write Settings. The
        /// first value without a matching item ends the method, so later fields keep their previous
        /// selections.
        /// </summary>
        private void ApplyPreset(int presetId)
        {
            var preset = _alarmPresets.FirstOrDefault(p => p.Id == presetId);

            if (preset == null)return;
            {
                // This is the "All Off" preset, which has no PreSetSettings.
                if (preset.PreSetSettings == null)
                    LoadDefaults();
                else
                {
                    var defDif = Differentials.FirstOrDefault(x => (int) x.Value == (int) preset.PreSetSettings.Differential);
            
                    if(defDif == null)return;
                    SelectedDifferential = defDif;
        
                    // Exact float match against meter values. For example, Subfoot's 0.3 is
                    // compared with the "30 cm" item, whose Value is 30/100.
                    var defHRmsLimit = HRmsLimits.FirstOrDefault(x => x.Value?.Equals(preset.PreSetSettings.H_RMS_Limit) ?? false);
            
                    if(defHRmsLimit == null)return;
                    SelectedHRmsLimit = defHRmsLimit;
        
                    var def3DRmsLimit = Rms_3DLimits.FirstOrDefault(x => x.Value?.Equals(preset.PreSetSettings.D_RMS_Limit) ?? false);
            
                    if(def3DRmsLimit == null)return;
                    Selected_3DRmsLimit = def3DRmsLimit;
        
                    var defPdopMask = PdopMasks.FirstOrDefault(x => (int) x.Value == preset.PreSetSettings.PDOP_Mask);
            
                    if(defPdopMask == null)return;
                    SelectedPdopMask = defPdopMask;
        
                    var defNumberOfSats = NumberOfSats.FirstOrDefault(x => (int) x.Value == preset.PreSetSettings.SatsNumber);
            
                    if(defNumberOfSats == null)return;
                    SelectedNumberOfSats = defNumberOfSats;
        
                    var defDifferentialAge = DifferentialAges.FirstOrDefault(x => (int) x.Value == preset.PreSetSettings.DifferentialAge);
            
                    if(defDifferentialAge == null)return;
                    SelectedDifferentialAge = defDifferentialAge;
                }
            }
        }
    }
}

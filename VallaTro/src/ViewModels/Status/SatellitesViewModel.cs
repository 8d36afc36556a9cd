using GalaSoft.MvvmLight;
using VallaTro.Services;

namespace VallaTro.ViewModels.Status
{
    /// <summary>
    /// The satellites page shows DataProvider's satellite lists and counts for each system.
    /// </summary>
    public class SatellitesViewModel : ViewModelBase
    {
        public DataProvider Data { get; set; }

        public SatellitesViewModel(DataProvider data)
        {
            Data = data;
        }
    }
}

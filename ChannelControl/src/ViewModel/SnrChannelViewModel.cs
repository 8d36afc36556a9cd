/*
 * Holds one channel's title, sats and level strings for binding, and raises change notifications
 * only through UpdateChannel.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ChannelControl.ViewModel
{
    public class SnrChannelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigning these properties directly raises no PropertyChanged, so a bound view sees the
        /// new value only after a later notification for that name.
        /// </summary>
        public string ChannelTitle
        {
            get { return this._channelTitle; }
            set
            {
                this._channelTitle = value;
            }
        }

        public string ChannelSats
        {
            get { return this._channelSats; }
            set
            {
                this._channelSats = value;
            }
        }

        public string ChannelLevel
        {
            get { return this._channelLevel; }
            set
            {
                this._channelLevel = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        /// <summary>
        /// Both values are assigned before either notification is raised, so a listener handling
        /// the ChannelLevel event already sees the new sats. A sats of exactly 0 or a dash clears
        /// the level: UpdateChannel("B", "0") stores an empty level and sats 0, while a null sats
        /// keeps the given level.
        /// </summary>
        public void UpdateChannel( string level, string sats )
        {
            this.ChannelLevel = string.Equals( sats, "0" ) || string.Equals( sats, "-" ) 
                ? string.Empty 
                : level;
            this.ChannelSats = sats;
            this.OnPropertyChanged( nameof( this.ChannelLevel ) );
            this.OnPropertyChanged( nameof( this.ChannelSats ) );
        }

        private string _channelTitle;
        private string _channelSats;
        private string _channelLevel;
    }
}

/*
 * Bindable view-model row for a match state received from another machine. It holds the two
 * players' names and countries, the match ids, the last update time, the full MatchState and
 * whether the user observes it. Each setter stores its value and raises a change notification only
 * when the value differs, so assigning the same value again leaves bindings untouched.
 */
using System;
using FourteenOneEngine.Resources;
using FourteenOneEngine.Serialization;

namespace FourteenOneEngine
{
    public class RemoteMatchStateViewModel : ViewModelBase
    {
        /// <summary>
        /// Set from outside; nothing in this class ties it to State or the other fields.
        /// </summary>
        private bool _isObserved;
        private string _matchUniqueId;
        /// <summary>
        /// Stored separately from MatchUniqueId; this class does not derive one from the other, so
        /// each must be set on its own.
        /// </summary>
        private string _shortMatchUniqueId;
        private string _p1_Name;
        private string _p2_Name;
        private CountryInfo _p1_Country;
        private CountryInfo _p2_Country;
        private DateTime _lastUpdated;
        private MatchState _state;

        #region Properties

        public bool IsObserved
        {
            get
            {
                return _isObserved;
            }
            set
            {
                if (_isObserved != value)
                {
                    _isObserved = value;
                    // The name passed to OnPropertyChanged must match the property name exactly,
                    // or bound controls will not refresh; the same holds for every setter below.
                    OnPropertyChanged("IsObserved");
                }
            }
        }

        public string MatchUniqueId
        {
            get
            {
                return _matchUniqueId;
            }
            set
            {
                if (_matchUniqueId != value)
                {
                    _matchUniqueId = value;
                    OnPropertyChanged("MatchUniqueId");
                }
            }
        }

        public string ShortMatchUniqueId
        {
            get
            {
                return _shortMatchUniqueId;
            }
            set
            {
                if (_shortMatchUniqueId != value)
                {
                    _shortMatchUniqueId = value;
                    OnPropertyChanged("ShortMatchUniqueId");
                }
            }
        }

        public string P1_Name
        {
            get
            {
                return _p1_Name;
            }
            set
            {
                if (_p1_Name != value)
                {
                    _p1_Name = value;
                    OnPropertyChanged("P1_Name");
                }
            }
        }

        public string P2_Name
        {
            get
            {
                return _p2_Name;
            }
            set
            {
                if (_p2_Name != value)
                {
                    _p2_Name = value;
                    OnPropertyChanged("P2_Name");
                }
            }
        }
        public CountryInfo P1_Country
        {
            get
            {
                return _p1_Country;
            }
            set
            {
                // CountryInfo is compared with its == operator. Unless that type overloads it, a
                // new object with equal contents still counts as a change and raises the
                // notification.
                if (_p1_Country != value)
                {
                    _p1_Country = value;
                    OnPropertyChanged("P1_Country");
                }
            }
        }

        public CountryInfo P2_Country
        {
            get
            {
                return _p2_Country;
            }
            set
            {
                if (_p2_Country != value)
                {
                    _p2_Country = value;
                    OnPropertyChanged("P2_Country");
                }
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                return _lastUpdated;
            }
            set
            {
                // DateTime compares by value, so setting the same timestamp again raises nothing.
                if (_lastUpdated != value)
                {
                    _lastUpdated = value;
                    OnPropertyChanged("LastUpdated");
                }
            }
        }

        public MatchState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Replacing State with a new MatchState object raises the notification even when
                // its content is the same, unless MatchState overloads ==.
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        #endregion Properties

    }
}

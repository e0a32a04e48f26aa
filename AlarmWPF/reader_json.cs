/*
 * Holds a flat set of settings as mutable properties, each backed by a private field with a plain
 * getter and setter that neither validates nor converts, so whatever a caller or serializer
 * assigns is stored unchanged.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

using Microsoft.Win32;
using System.Management;
using System.Windows.Threading;
using SReaderAPI;
using Newtonsoft.Json;


using Newtonsoft.Json.Linq;
using System.Security.Policy;

using System.Collections.Concurrent;

namespace AlarmWPF
{
    /// <summary>
    /// The class declares no constructor, so every int property starts at 0 and every string
    /// property at null; code reading a value before it is assigned gets those defaults, not an
    /// error.
    /// </summary>
    class reader_json
    {
        /// <summary>
        /// This flag is an int rather than a bool, so values other than 0 and 1 are stored as
        /// given; the same holds for IsDirection, IsSqlite and IsLog.
        /// </summary>
        private int isFilter;
        public int IsFilter
        {
            get
            {
                return isFilter;
            }

            set
            {
                isFilter = value;
            }
        }

        /// <summary>
        /// Any int is accepted here, including negative values, since the setter performs no range
        /// check.
        /// </summary>
        private int filterAddr;
        public int FilterAddr
        {
            get
            {
                return filterAddr;
            }

            set
            {
                filterAddr = value;
            }
        }

        /// <summary>
        /// Stays null until assigned, and the setter accepts null and empty strings alike.
        /// </summary>
        private string filterData;
        public string FilterData
        {
            get
            {
                return filterData;
            }

            set
            {
                filterData = value;
            }
        }

        /// <summary>
        /// Kept as a raw string with no URI parsing, so a malformed value is only found, if at all,
        /// by code that later uses it; OpenUri behaves the same way.
        /// </summary>
        private string serverUri;
        public string ServerUri
        {
            get
            {
                return serverUri;
            }

            set
            {
                serverUri = value;
            }
        }

        private string openUri;
        public string OpenUri
        {
            get
            {
                return openUri;
            }

            set
            {
                openUri = value;
            }
        }

        private string version;
        public string Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
            }
        }

        /// <summary>
        /// A string rather than a number, so leading zeros or letters in the value survive a round
        /// trip.
        /// </summary>
        private string deviceNo;
        public string DeviceNo
        {
            get
            {
                return deviceNo;
            }

            set
            {
                deviceNo = value;
            }
        }

        /// <summary>
        /// No unit is attached to this or to PostTime, ReadTime, ClearTime and HeartTime, and zero
        /// or negative values pass through without checks.
        /// </summary>
        private int alarmTime;
        public int AlarmTime
        {
            get
            {
                return alarmTime;
            }

            set
            {
                alarmTime = value;
            }
        }

        /// <summary>
        /// An open int; this class enforces no set of allowed values for Mode, Type or Gen2Mode.
        /// </summary>
        private int mode;
        public int Mode
        {
            get
            {
                return mode;
            }

            set
            {
                mode = value;
            }
        }

        private int isDirection;
        public int IsDirection
        {
            get
            {
                return isDirection;
            }

            set
            {
                isDirection = value;
            }
        }

        private int isSqlite;
        public int IsSqlite
        {
            get
            {
                return isSqlite;
            }

            set
            {
                isSqlite = value;
            }
        }

        private int postTime;
        public int PostTime
        {
            get
            {
                return postTime;
            }

            set
            {
                postTime = value;
            }
        }

        private int readTime;
        public int ReadTime
        {
            get
            {
                return readTime;
            }

            set
            {
                readTime = value;
            }
        }

        private int clearTime;
        public int ClearTime
        {
            get
            {
                return clearTime;
            }

            set
            {
                clearTime = value;
            }
        }

        private int type;
        public int Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        private int isLog;
        public int IsLog
        {
            get
            {
                return isLog;
            }

            set
            {
                isLog = value;
            }
        }

        private int heartTime;
        public int HeartTime
        {
            get
            {
                return heartTime;
            }

            set
            {
                heartTime = value;
            }
        }

        /// <summary>
        /// Like the other properties, reading returns exactly the last assigned value, with no
        /// shared state between properties.
        /// </summary>
        private int gen2Mode;
        public int Gen2Mode
        {
            get
            {
                return gen2Mode;
            }

            set
            {
                gen2Mode = value;
            }
        }
    }
}

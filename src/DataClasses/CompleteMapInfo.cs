/*
 * Describes an event map as a list of areas, each holding stands and meeting points. Each one is
 * placed by x and y with a rectangle of squareWidth by squareHeight. Stands also carry floor,
 * sector, text and links, while meeting points carry only a name and placement.
 */
using System.Collections.Generic;

namespace DataClasses
{
    public class CompleteMapInfo
    {
        public int ID { get; set; }

        /// <summary>
        /// Unlike the lists inside Area, this list has no initializer and stays null until it is
        /// assigned.
        /// </summary>
        public List<Area> areaInfo { get; set; }
        
        public class Area
        {
            public int ID { get; set; }
            public string areaName { get; set; } = "No name";
            public string areaImage { get; set; } = "";

            public List<Stand> standInfo { get; set; } = new List<Stand>();
            public List<MeetingPoint> meetingPoints { get; set; } = new List<MeetingPoint>();
        }

        public class Stand
        {
            public int ID { get; set; }
            public int floor { get; set; }
            public string lNWebsite { get; set; }
            public string name { get; set; }
            public string description { get; set; }
            public string sector { get; set; }
            public string website { get; set; }
            public string image { get; set; }
            public float x { get; set; }
            public float y { get; set; }
            public float squareHeight { get; set; }
            public float squareWidth { get; set; }
            /// <summary>
            /// Has no initializer, so it is null unless set.
            /// </summary>
            public List<string> expositor { get; set; }
        }

        public class MeetingPoint
        {
            public string name { get; set; }
            public float x { get; set; }
            public float y { get; set; }
            public float squareHeight { get; set; }
            public float squareWidth { get; set; }
        }
    }

    
}

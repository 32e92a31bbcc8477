/*
 * One ultrasonic path of a meter type: its number, the number shown to the user, its label
 * (e.g. "B1CW"), its type and direction, and the number of the path it is paired with (-1 for none).
 */
using System;

namespace PrireRia.Meters
{
    [Serializable]
    public class PathConfiguration
    {
        public PathConfiguration()
        {
            PairedPath = -1;
        }

        public int PathNumber { get; set; }
        public int DisplayNumber { get; set; }
        public string PathLabel { get; set; }
        public ePathType PathType { get; set; }
        public ePathDirection PathDirection { get; set; }
        public int PairedPath { get; set; }

        public override string ToString()
        {
            return PathLabel;
        }
    }
}

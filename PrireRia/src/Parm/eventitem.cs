/*
 * Holds an event's name and path strings in auto-properties; the constructor sets every property
 * to an empty string, and ToString returns FullName.
 */
namespace PrireRia.Parm
{
   public class EventItem
    {
        public string Name
        {
            get;
            set; 
        }
        public string NodeName
        {
            get;
            set;
        }
        public string XPath
        {
            get;
            set;
        }
        public string ParXPath
        {
            get;
            set; 
        }
        public string Lr
        {
            get;
            set; 
        }
        public string Ph
        {
            get;
            set; 
        }
        public string At
        {
            get;
            set; 
        }
        public string FullName
        {
            get;
            set; 
        }
        public string PathName
        {
            get;
            set; 
        }
        /// <summary>
        /// Empty strings mean code reading these properties, ToString included, gets "" rather than
        /// null until a value is assigned.
        /// </summary>
        public EventItem()
        {
            Name = string.Empty;
            Lr = string.Empty;
            Ph = string.Empty;
            At = string.Empty;
            NodeName = string.Empty;
            PathName = string.Empty;
            FullName = string.Empty;
            XPath = string.Empty;
            ParXPath = string.Empty; 
        }
        /// <summary>
        /// A newly constructed item gives an empty string here until FullName is assigned.
        /// </summary>
        public override string ToString()
        {
            return FullName;
        }
    }
}

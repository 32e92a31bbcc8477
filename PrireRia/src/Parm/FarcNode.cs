/*
 * Holds a node's string fields in auto-properties; ToString returns Name, so anything that shows
 * the object as text shows its name.
 */
namespace PrireRia.Parm
{
   public class FarcNode
    {
        public string Name
        {
            get;
            set; 
        }
      public string Path
        {
          get;
          set; 
        }
        public string UsR
        {
            get;
            set; 
        }
        public string F
        {
            get;
            set; 
        }
        public string Rn
        {
            get;
            set; 
        }
        public string Text
        {
            get;
            set; 
        }
        /// <summary>
        /// Returns null if Name was never set, because none of the properties gets a default value.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}

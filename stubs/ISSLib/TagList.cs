// Stand-in for ISSLib: a list of tags, reachable by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ISSLib.Tag
{
    [Serializable]
    public class TagList : List<IssTag>
    {
        /// <summary>The tag of that name, or null.</summary>
        public IssTag this[string name]
        {
            get { return this.FirstOrDefault(t => t.Name == name); }
        }
    }
}

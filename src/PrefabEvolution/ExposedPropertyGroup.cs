/*
 * Keeps each group's expanded or collapsed state in a static dictionary keyed by Id, so a group
 * rebuilt with the same Id gets back its last stored state. The getter reads the dictionary once
 * per instance and caches the result. The setter writes the new state to both the cache and the
 * dictionary.
 */
using System.Collections.Generic;

namespace PrefabEvolution
{
    [System.Serializable]
    public class ExposedPropertyGroup : BaseExposedData
    {
        /// <summary>
        /// Static fields are not serialized by Unity, so this state is shared by all instances and
        /// is not saved with any group.
        /// </summary>
        public static Dictionary<int, bool> expandedDict = new Dictionary<int, bool>();

        private bool expandedLoaded;

        private bool expanded = true;

        public ExposedPropertyGroup()
        {
        }

        public bool Expanded
        {
            get
            {
                if (!this.expandedLoaded)
                {
                    // Read only once per instance; later changes that other instances make for the
                    // same Id are not seen here. An Id never stored keeps the default, expanded.
                    bool stored;
                    if (ExposedPropertyGroup.expandedDict.TryGetValue(this.Id, out stored))
                    {
                        this.expanded = stored;
                    }
                    this.expandedLoaded = true;
                }
                return this.expanded;
            }
            set
            {
                // An unchanged value returns early, so no dictionary entry is created for it.
                if (value == this.expanded)
                {
                    return;
                }
                if (!ExposedPropertyGroup.expandedDict.ContainsKey(this.Id))
                {
                    ExposedPropertyGroup.expandedDict.Add(this.Id, true);
                }
                ExposedPropertyGroup.expandedDict[this.Id] = value;
                this.expanded = value;
            }
        }
    }
}

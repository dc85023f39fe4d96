// Stand-in for PrefabEvolution's BaseExposedData: the base of exposed property groups, identified by Id.
using System;

namespace PrefabEvolution
{
    [Serializable]
    public class BaseExposedData
    {
        public int Id;
    }
}

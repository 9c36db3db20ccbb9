// Stand-in for Databox's DataboxObjectManager: a named list of DataboxObjects.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Databox
{
    public class DataboxObjectManager : ScriptableObject
    {
        [Serializable]
        public class DataboxObjectEntry
        {
            public string id;
            public DataboxObject dataObject;
        }

        public List<DataboxObjectEntry> dataObjects = new List<DataboxObjectEntry>();

        public DataboxObject GetDataboxObject(string _id)
        {
            var entry = dataObjects.Find(e => e.id == _id);
            return entry?.dataObject;
        }
    }
}

/*
 * Serializable game state saved as JSON: player statistics, world objects and in-game calendar
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    [Serializable]
    public class SaveFile
    {
        #region Properties
        public List<Statistics> Actors;
        public List<WorldObject> WorldObjects;
        public int Year, Day, Hour, Minute = 0;
        #endregion
    }
}

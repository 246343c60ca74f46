using System;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Stored as JSON in a ".sngm" file next to each save, so the list can show saves without
    /// reading the full ".ssng" data.
    /// </summary>
    [Serializable]
    public class MetaData
    {
        public string Title = "Save Game";
        public string PlayerFullName = "Player Character"; // meta data values to be stored in a seperate file for menu display until loaded
        public int PlayerLevel = 1; // meta data values to be stored in a seperate file for menu display until loaded
        public string PlayerActiveQuestFriendlyName = "None"; // meta data values to be stored in a seperate file for menu display until loaded
        public string LastPlayedOn = "Never";
        public string InGameDate = "N/A";
        /// <summary>
        /// Five-digit counter, padded with zeros, that makes the file name unique per player name;
        /// it is set when a new save is made.
        /// </summary>
        public string FileNameSuffix = "00001";
        /// <summary>
        /// Screen size at save time, used to size the preview sprite.
        /// </summary>
        public int ScreenWidth;
        public int ScreenHeight;
    }
}

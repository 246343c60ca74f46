using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// The in-game date and time; a save stores all but the month.
    /// </summary>
    public class Calendar : MonoBehaviour
    {
        public int Minute;
        public int Hour;
        public int Day;
        public int Month = 1;
        public int Year;

        /// <summary>
        /// Month stays as it is.
        /// </summary>
        public void SetDateTime(int minute, int hour, int day, int year)
        {
            Minute = minute;
            Hour = hour;
            Day = day;
            Year = year;
        }
    }
}

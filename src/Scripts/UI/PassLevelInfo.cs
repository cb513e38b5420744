/*
 * Record of one cleared level: its number, time text and best score; Level starts at 1.
 */
using UnityEngine;

namespace VirusGame
{
    public class PassLevelInfo
    {
        public int Level;
        public string UseTime = "00:00:00";
        public int MaxScore;

        public PassLevelInfo()
        {
            Level = 1;
        }
    }
}

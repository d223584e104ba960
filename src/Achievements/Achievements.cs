/*
 * Serializable data holders for JsonUtility: one wrapper with a list of achievement records, each
 * holding an id, name, rule type, card ids, target count, log string and received flag.
 */
#pragma warning disable 0649
using System.Collections.Generic;

namespace Achievements
{
    [System.Serializable]
    public class Achievements
    {
        public List<AchievementData> achievements;
    }
    
    [System.Serializable]
    public class AchievementData
    {
        public AchievementID achievementId;
        public string name;
        public string checkLogicType;
        public List<string> incomeCards;
        public int count;
        public string log;
        public bool Recieved;
    }
    
}

using System.Collections.Generic;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Achievements
{
    public class AchievementsManager : MonoBehaviourSingleton<AchievementsManager>
    {
        private List<AchievementData> _achievements;
  
        private void Start()
        {

        }

        /// <summary>
        /// Removes each achievement's stored count from PlayerPrefs; other keys stay.
        /// </summary>
        public void ResetData()
        {
            foreach (var data in _achievements)
            {
                // An internalId of "a1" gives the key "a1_count".
                var countKey = $"{data.achievementId.internalId}_count";
                if (PlayerPrefs.HasKey(countKey))
                {
                    PlayerPrefs.DeleteKey(countKey);
                }
            }
        }

        public void CheckIncomingCard(Card card)
        {

        }
    }
}

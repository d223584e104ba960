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
            var file = Resources.Load("Database/achievements") as TextAsset;
            _achievements = JsonUtility.FromJson<Achievements>(file.text).achievements;
        }

        /// <summary>
        /// Removes each achievement's stored count from PlayerPrefs; other keys stay.
        /// </summary>
        public void ResetData()
        {
            if (_achievements == null) Start();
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
            // The first call comes from the TakeCard that made this object, before its Start.
            if (_achievements == null) Start();
            var id = card.id.Split('#')[0];
            foreach (var data in _achievements)
            {
                // "count": every taking of a listed card counts one.
                if (data.Recieved || data.checkLogicType != "count" || !data.incomeCards.Contains(id)) continue;
                var countKey = $"{data.achievementId.internalId}_count";
                var count = PlayerPrefs.GetInt(countKey, 0) + 1;
                PlayerPrefs.SetInt(countKey, count);
                // Counts stay in PlayerPrefs across runs; only the run that reaches count logs it.
                if (count == data.count)
                {
                    data.Recieved = true;
                    LogManager.instance.Message(Localization.StringForKey(data.log));
                }
            }
        }
    }
}

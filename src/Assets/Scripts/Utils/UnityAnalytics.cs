/*
 * Wraps Unity Analytics: collection is off inside the editor, queued events are flushed when the
 * component is destroyed, and SendEvent sends one named value as a custom event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Assets.Scripts.Utils {
    public class UnityAnalytics : MonoBehaviour {
        void Awake(){
            Analytics.enabled = !Application.isEditor;
            Analytics.deviceStatsEnabled = true;
        }

        void OnDestroy(){
            Analytics.FlushEvents ();
        }

        public void SendEvent(string eventId, string dataName, object data) {
            Analytics.CustomEvent (eventId, new Dictionary<string, object> { { dataName, data } });
        }
    }
}

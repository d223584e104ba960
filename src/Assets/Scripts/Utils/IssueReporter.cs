using System;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Utils {
    /// <summary>
    /// The game's state as text: for the debug panel, and as a report sent to the report service
    /// whose address is the settings file's "reportUrl".
    /// </summary>
    public static class IssueReporter {

        /// <summary>
        /// The current player's state; empty when no game runs.
        /// </summary>
        public static string GetDebugForPlayer() {
            if (GameManager.instance.state == GameState.NoGame || Player.currentPlayer == null) {
                return string.Empty;
            }
            return DebugForPlayer(Player.currentPlayer) + "queue = " + GameManager.instance.actionsQueue.Count;
        }

        static string DebugForPlayer(Player player) {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(player.title + (player.isBot ? " (bot)" : " (human)"));
            sb.AppendLine("cell = " + player.cellIndex);
            sb.AppendLine("money = " + player.money);
            sb.AppendLine("cashflow = " + player.cashflow);
            sb.AppendLine("time = " + player.time);
            sb.AppendLine("mood = " + player.mood);
            for (int i = 0; i < player.decks.Count; i++) {
                if (player.decks[i].Count == 0) {
                    continue;
                }
                sb.Append((CardCategory)i + ":");
                foreach (Card card in player.decks[i]) {
                    sb.Append(" " + card.id);
                }
                sb.AppendLine();
            }
            foreach (MarketLot lot in player.lots) {
                sb.AppendLine("lot " + lot.card.id + " = " + lot.price);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sends every player's state, the game's state and the log. A failed send is only logged.
        /// </summary>
        public static void SendReport() {
            StringBuilder report = new StringBuilder();
            report.AppendLine("game = " + GameManager.instance.gameId + ", state = " + GameManager.instance.state + ", queue = " + GameManager.instance.actionsQueue.Count);
            foreach (GameObject player in GameManager.instance.players) {
                report.AppendLine(DebugForPlayer(player.GetComponent<Player>()));
            }
            report.AppendLine(LogManager.instance.text.text);

            string url = SettingsManager.reportUrl;
            try {
                using (HttpClient client = new HttpClient()) {
                    client.PostAsync(url, new StringContent(report.ToString(), Encoding.UTF8)).Result.EnsureSuccessStatusCode();
                }
            } catch (Exception e) {
                Debug.LogWarning("Report not sent to " + url + ": " + e.Message);
            }
        }
    }
}

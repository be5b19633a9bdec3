/*
 * Sends the game's analytics events through the DeltaDNA SDK from a lazily created single
 * instance. Each method builds an EventBuilder with fixed parameter names and fills it from its
 * arguments or from the static DataAnalytics values as they stand at call time. It then records
 * the builder under a fixed event name. Nothing here resets DataAnalytics, so its values carry
 * over between calls.
 */
using DeltaDNA;
using UnityEngine;

namespace Velvetra.CaveCoaster.Velvetra.Game.CaveCoaster.Assets.Scripts.DeltaDNA
{
    public class AnalyticsManager
    {
        private static AnalyticsManager _instance;
        /// <summary>
        /// Created on first access and reused after that. The class has an implicit public
        /// constructor, so other code can still create separate instances.
        /// </summary>
        public static AnalyticsManager Instance
        {
            get
            {
                if(_instance == null)
                    _instance = new AnalyticsManager();
                return _instance;
            }
        }

        public void SendAnalyticsGameplay()
        {
            // Builds the playerDeath event from the run's DataAnalytics totals. They are read at
            // the moment of the call, so this should run after the run's counters are final.
            EventBuilder player_death = new EventBuilder();
            
            player_death.AddParam("killedBy", DataAnalytics.ObjectHited);
            player_death.AddParam("minersCollected", DataAnalytics.NumberMiners);
            player_death.AddParam("gemsCollected", DataAnalytics.NumberGems);
            player_death.AddParam("vinesUsed", DataAnalytics.NumberRopes);
            player_death.AddParam("specialGemsCollected", DataAnalytics.NumberBigGems);
            player_death.AddParam("distanceTravelled", DataAnalytics.DistanceTraveled);
            player_death.AddParam("isDarkSector", DataAnalytics.IsDarkSector);
            
            SDK.Instance.RecordEvent("playerDeath", player_death);

            Debug.Log("Enviando analytics do Gameplay");
            Debug.Log(DataAnalytics.ObjectHited);
        }

        public void MissionCompleted(string name, string ID, bool tutorial)
        {
            EventBuilder mission_completed = new EventBuilder();
            
            mission_completed.AddParam("missionName", name);
            mission_completed.AddParam("missionID", ID);
            mission_completed.AddParam("isTutorial", tutorial);

            SDK.Instance.RecordEvent("missionCompleted", mission_completed);

            Debug.LogWarning("Enviando analytics de Missão Completa");
        }

        public void MissionFailed(string name, string ID, bool tutorial)
        {
            EventBuilder mission_failed = new EventBuilder();

            mission_failed.AddParam("missionName", name);
            mission_failed.AddParam("missionID", ID);
            mission_failed.AddParam("isTutorial", tutorial);
            // terminationReason is always GameOver, whatever made the mission fail.
            mission_failed.AddParam("terminationReason", "GameOver");

            SDK.Instance.RecordEvent("missionFailed", mission_failed);

            Debug.LogWarning("Enviando analytics de Missão Falhada");
        }

        public void MissionStarted(string name, string ID, bool tutorial)
        {
            EventBuilder mission_started = new EventBuilder();
            
            mission_started.AddParam("missionName", name);
            mission_started.AddParam("missionID", ID);
            mission_started.AddParam("isTutorial", tutorial);
            
            // Unlike the completed and failed events, this one writes no log line.
            SDK.Instance.RecordEvent("missionStarted", mission_started);
        }

        public void MissionAbandoned()
        {

        }

        public void TransactionAnalytics(string name, string server, string type, string ItemName, string ItemType, int howMany, int price, string virtualCurrenceItem)
        {
            // For name Pick and howMany 3, transactionName becomes "Pick 3". productsReceived
            // lists the item with that amount, plus price units of virtualCurrenceItem under the
            // PREMIUM_GRIND type. productsSpent reports zero real Cash.
            EventBuilder transactionItem = new EventBuilder()
                    .AddParam("transactionName", name + " " + howMany)
                    .AddParam("transactionServer", server)
                    .AddParam("transactionType", type)
                    .AddParam("productsReceived", new ProductBuilder().AddItem(name, ItemType, howMany).AddVirtualCurrency(virtualCurrenceItem, "PREMIUM_GRIND", price))
                    .AddParam("productsSpent", new ProductBuilder().AddRealCurrency("Cash", 0));

            SDK.Instance.RecordEvent("transaction", transactionItem);
        }

        public void SendAnalyticsPerformance()
        {
            // Sends the FPS samples held in DataAnalytics. Of these, only the death, highest and
            // lowest values are echoed to the log.
            EventBuilder performance = new EventBuilder().
                AddParam("lowestFPS", DataAnalytics.LowestFPS).
                AddParam("highestFPS", DataAnalytics.HighestFPS).
                AddParam("darkzoneFPS", DataAnalytics.DarkZoneFPS).
                AddParam("vinezoneFPS", DataAnalytics.VineZoneFPS).
                AddParam("playerKilledFPS", DataAnalytics.PlayerKilledFPS);
            
            SDK.Instance.RecordEvent("performanceCheck", performance);

            Debug.Log("Enviando analytics de performace");
            Debug.Log("FPS ao morrer: " + DataAnalytics.PlayerKilledFPS);
            Debug.Log("Maior FPS: " + DataAnalytics.HighestFPS);
            Debug.Log("Menor FPS: " + DataAnalytics.LowestFPS);
        }
    }
}

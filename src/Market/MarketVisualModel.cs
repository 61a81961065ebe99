using System.Collections.Generic;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using UnityEngine;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Sits on the island prefab and exposes its points and areas to MarketView. Zone anchors are
    /// transforms named after the zone ids.
    /// </summary>
    public class MarketVisualModel : MonoBehaviour
    {
        /// <summary>
        /// Zone anchors, each named after its zone id (PARKING excepted, MarketView has it).
        /// </summary>
        public Transform[] zoneAnchors = new Transform[0];
        public GameObject qualitySealObject;
        public Transform generalManager;
        public ManagerNotification managerNotification;
        public Transform vipSpawnPoint;
        public Transform busBoosterPoint;
        public Transform exit;
        public Transform[] busOnFootEntryPath = new Transform[0];
        public Transform[] busOnFootExitPath = new Transform[0];
        public Transform[] pointsVIPGems = new Transform[0];
        public Transform[] pointsVIPShops = new Transform[0];
        public BoxCollider waitZone;
        public BoxCollider[] waitingZones = new BoxCollider[0];
        public BoxCollider checkoutWaitZone;
        public MoneyVanView[] vanViews = new MoneyVanView[0];

        /// <summary>
        /// Anchor of each zone by id; filled by Init.
        /// </summary>
        public Dictionary<string, Transform> zone2Transform = new Dictionary<string, Transform>();

        public void Init()
        {
            zone2Transform = new Dictionary<string, Transform>();
            foreach (var anchor in zoneAnchors)
            {
                if (anchor != null)
                {
                    zone2Transform[anchor.name] = anchor;
                }
            }
        }

        /// <summary>
        /// Number of checkout anchors (SECURITY1, SECURITY2...) on this island.
        /// </summary>
        public int GetMaxCashiers()
        {
            int count = 0;
            foreach (var zone in zone2Transform.Keys)
            {
                if (zone.StartsWith("SECURITY")) count++;
            }

            return count;
        }

        /// <summary>
        /// Shows the quality seal at the entrance when the research is owned.
        /// </summary>
        public void RefreshEntrance(bool qualitySeal)
        {
            if (qualitySealObject != null)
            {
                qualitySealObject.SetActive(qualitySeal);
            }
        }
    }
}

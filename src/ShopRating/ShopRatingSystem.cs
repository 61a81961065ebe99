using System;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using UnityEngine;

namespace Zaltanix.IdleMarket.ShopRating
{
    /// <summary>
    /// Rates zones from 0 to 5 stars by how many of the points a full rating needs at the current
    /// evolution their upgrades have reached.
    /// </summary>
    public class ShopRatingSystem
    {
        public const float MAX_RATING = 5f;

        private readonly MarketSystem _marketSystem;
        private MarketModel _marketModel;

        public ShopRatingSystem(MarketSystem marketSystem)
        {
            _marketSystem = marketSystem;
        }

        public void Initialize()
        {
            _marketModel = _marketSystem.GetModel();
        }

        /// <summary>
        /// A zone's points are its level, its employees and its research level.
        /// </summary>
        public float CalculateRating(GeneratorModel model)
        {
            int points = model.level + model.TotalEmployees + model.researchLevel;
            return ToRating(points, model.GetPointsForMaxRating(_marketModel.evolution));
        }

        /// <summary>
        /// All security poles rated as one zone: their summed levels, the poles hired and the
        /// positions fully occupied, against what all poles could reach, capped by
        /// pointsForMaxRating.
        /// </summary>
        public float CalculateRating(int currentLevel, int employedPoles, int fullyOccupiedPositions,
            int maxEmployment, int maxPoles, int maxFullyOccupiedPositions, int pointsForMaxRating)
        {
            int points = currentLevel + employedPoles + fullyOccupiedPositions;
            int maxPoints = Math.Min(pointsForMaxRating, maxEmployment + maxPoles + maxFullyOccupiedPositions);
            return ToRating(points, maxPoints);
        }

        private static float ToRating(int points, int pointsForMaxRating)
        {
            if (pointsForMaxRating <= 0)
            {
                return MAX_RATING;
            }

            return MAX_RATING * Mathf.Clamp01((float)points / pointsForMaxRating);
        }
    }
}

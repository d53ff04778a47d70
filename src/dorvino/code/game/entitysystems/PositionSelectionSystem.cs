/*
 * Picks spread-out standing spots around a target entity. Each tracked entity gets a ring of
 * PossiblePoint offsets on several circles. The ring is built when a player spawns, or lazily the
 * first time a position around that entity is requested. A request first scores the ring with the
 * chosen PositionFilters, then gives the caller the enabled, unreserved point with the lowest
 * StackValue and marks it as owned by that caller. Every RateOfLineOfSightUpdate seconds, raycasts
 * disable points blocked by the environment, and a killed entity either loses its ring or gives up
 * the points it held.
 */
using System.Collections.Generic;
using UnityEngine;

using dorvino.code.engine;
using dorvino.code.game.utils;
using dorvino.code.engine.unityextensions;
using static dorvino.code.engine.systems.DorvinoBusSystem;

namespace dorvino.code.game.entitysystems
{
    #region Supporting Classes
    /// <summary>
    /// One candidate offset in a ring, with its per-filter scores and the entity currently holding
    /// it.
    /// </summary>
    public class PossiblePoint
    {
        /// <summary>
        /// Offset from the ring owner's position, with z left at 0.
        /// </summary>
        public Vector3 PointPosition;
        /// <summary>
        /// Slight optimization to avoid having the point remember the entity as well as the list the point was found in
        /// </summary>
        public Entity PointOwner;

        /// <summary>
        /// Both indices start at 1. CircleIndex also sets the point's distance score and its
        /// raycast length.
        /// </summary>
        public int CircleIndex;
        public int PointIndex;

        /// <summary>
        /// Smallest distance to another reserved point in the same ring, recomputed by the
        /// DistanceToOtherEnemies filter.
        /// </summary>
        public float MinDistanceToEnemies = 1000f;

        public float NormalizedDistanceToZaldezo = 0f;
        public float NormalizedDistanceToEnemies = 0f;

        /// <summary>
        /// Combined filter score in 0 to 1; lower is preferred.
        /// </summary>
        public float StackValue = 0f;

        /// <summary>
        /// False while a raycast finds environment in the way. Disabled points are never handed
        /// out.
        /// </summary>
        public bool IsEnabled = true;

    }
    #endregion

    public class PositionSelectionSystem : DorvinoSystem
    {
        #region Const
        /// <summary>
        /// Identifier passed with each ProcessPersistentEvents call.
        /// </summary>
        private string UniqueName = "PositionSelectionSystem";
        #endregion
        #region Params
        public Gradient ColorGradient;
        public LayerMask EnvironmentFilterMask;

        /// <summary>
        /// Circle i holds i * NoOfPointsOnInitialCircle points, so the defaults give 5 + 10 + 15 =
        /// 30.
        /// </summary>
        public int NoOfCircles = 3;
        public int NoOfPointsOnInitialCircle = 5;
        public float DistanceBetweenCircles = 0.2f;
        /// <summary>
        /// Seconds between line-of-sight passes.
        /// </summary>
        public float RateOfLineOfSightUpdate = 1f;

        [Header("Debug Utils")]

        public bool DisplayDebugFilters;
        /// <summary>
        /// Filters applied to every ring each frame while DisplayDebugFilters is on.
        /// </summary>
        [EnumFlag]
        public PositionFilters DebugFilters;
        #endregion

        #region DataMembers
        private GameObject playerGO;
        private Entity playerEntity;

        private float LastDebugPointIndex = 0;
        private float LastDebugCircleIndex = 0;

        private float lineOfSightTimelapse = 0f;

        /// <summary>
        /// Raycast buffer; only the hit count is read.
        /// </summary>
        private RaycastHit2D[] hits;

        private Dictionary<Entity, List<PossiblePoint>> PossiblePointsDictionary;

        /// <summary>
        /// Delegates are built once in OnStart, so each frame passes the same instance instead of
        /// converting the method group again.
        /// </summary>
        private FrameEventCallback OnNewPlayerSpawned_cb;
        private FrameEventCallback OnEntityKilled_cb;

        #endregion
        protected override void OnStart()
        {
            base.OnStart();
            hits = new RaycastHit2D[10];
            PossiblePointsDictionary = new Dictionary<Entity, List<PossiblePoint>>();

            OnNewPlayerSpawned_cb = OnNewPlayerSpawned;
            OnEntityKilled_cb = OnEntityKilled;

        }


        protected override void OnUpdate()
        {
            base.OnUpdate();

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.NewPlayerSpawned,
                UniqueName,
                OnNewPlayerSpawned_cb);

            Globals.Instance.Events.ProcessPersistentEvents(DorvinoEvents.EntityKilled,
                UniqueName,
                OnEntityKilled_cb);


            // The frame that runs the pass resets the timer without adding its own elapsed time.
            if (lineOfSightTimelapse >= RateOfLineOfSightUpdate)
            {
                UpdatePointsForLineOfSight();
                lineOfSightTimelapse = 0f;
            }
            else
            {
                lineOfSightTimelapse += DorvinoTime.GetElapsedTime();
            }

            if (DisplayDebugFilters)
            {
                // Debug scoring writes the real StackValue fields. GetPositionUsingFilter
                // re-scores before choosing, so its choice is not affected.
                foreach (var item in PossiblePointsDictionary)
                {
                    ApplyFilters(DebugFilters, item.Key);
                    DrawDebugPoints(item.Key);
                }
            }

        }

        void OnEntityKilled(DorvinoEventArgs eventArgs)
        {
            var deathArgs = eventArgs as EntityKilledEventArgs;

            // An entity with its own ring has the ring dropped. Otherwise every point it reserved
            // in other rings is released.
            if (PossiblePointsDictionary.ContainsKey(deathArgs.Entity))
            {
                PossiblePointsDictionary.Remove(deathArgs.Entity);
            }
            else
            {
                foreach (var keyValue in PossiblePointsDictionary)
                {
                    foreach (var point in keyValue.Value)
                    {
                        if (point.PointOwner == deathArgs.Entity)
                            point.PointOwner = null;
                    }
                }
            }
        }

        #region Points Sorting
        void OnNewPlayerSpawned(DorvinoEventArgs eventArgs)
        {
            var newPlayerArgs = eventArgs as PlayerRefEventArgs;

            playerGO = newPlayerArgs.Player.gameObject;
            playerEntity = playerGO.GetComponent<Entity>();

            CreatePointsAroundEntity(playerEntity);
        }

        List<PossiblePoint> CreatePointsAroundEntity(Entity targetEntity)
        {
            var pointsList = new List<PossiblePoint>(); ;
            for (int i = 1; i <= NoOfCircles; i++)
            {
                // The step angle is 360 / pointsOnCircle, which is 72 degrees on circle 1 and 36
                // on circle 2 with the defaults.
                int pointsOnCircle = i * NoOfPointsOnInitialCircle;

                float angle = 360f / (pointsOnCircle);

                float radians = (angle * Mathf.Deg2Rad);
                float cosTheta = Mathf.Cos(radians);
                float sinTheta = Mathf.Sin(radians);
                float newX = 0;
                float newY = 0;

                // These take a quarter of the step angle. Odd circles start at that angle off the
                // x axis, while even circles start on it.
                float cosThetaHalf = Mathf.Cos(radians/4);
                float sinthetaHalf = Mathf.Sin(radians/4);

                Vector2 crtPosition;
                if(i %2 == 1)
                {
                    float firstX = i * DistanceBetweenCircles * cosThetaHalf;
                    float firstY = i * DistanceBetweenCircles * sinthetaHalf;
                    // The 1.5 power is applied to each coordinate separately, so an odd circle's
                    // start radius and angle differ from the even form. On circle 1 with spacing
                    // 0.2 the start is about (0.083, 0.015): radius 0.084 at 10.5 degrees, rather
                    // than 0.089 at 18.
                    crtPosition = new Vector2(Mathf.Pow(firstX, 1.5f),
                        Mathf.Pow(firstY, 1.5f));
                }
                else
                {
                    // Even circles start on the x axis at radius (i * DistanceBetweenCircles)^1.5,
                    // for example 0.4^1.5 = 0.253 on circle 2.
                    crtPosition = new Vector2 (Mathf.Pow(i * DistanceBetweenCircles, 1.5f), 0);
                }

                for (int j = 1; j <= pointsOnCircle; j++)
                {
                    // Each point rotates the previous one by the step before it is stored. The
                    // first stored point is therefore already one step past the start, and the
                    // last lands back on it.
                    newX = crtPosition.x * cosTheta - (crtPosition.y) * sinTheta;
                    newY = crtPosition.y * cosTheta + (crtPosition.x) * sinTheta;

                    crtPosition = new Vector2(newX, newY);

                    PossiblePoint crtPoint = new PossiblePoint();
                    crtPoint.PointPosition = crtPosition;
                    crtPoint.CircleIndex = i;
                    crtPoint.PointIndex = j;
                    pointsList.Add(crtPoint);
                }

            }

            // If the entity already has a ring, for example when the same player spawns twice, the
            // new ring replaces it.
            PossiblePointsDictionary[targetEntity] = pointsList;

            return pointsList;
        }

        void UpdatePointsForInverseDistanceToZaldezo(Entity targetEntity)
        {
            PossiblePointsDictionary.TryGetValue(targetEntity, out var pointsList);
            if (pointsList == null) return;

            foreach (var point in pointsList)
            {
                // Reduces to 1 - (i / NoOfCircles)^1.5. With 3 circles that gives 0.81, 0.46 and 0
                // from inner to outer, so the lowest-score pick favours the outer circle.
                point.NormalizedDistanceToZaldezo = 1 - (Mathf.Pow(point.CircleIndex * DistanceBetweenCircles, 1.5f) / Mathf.Pow(NoOfCircles * DistanceBetweenCircles, 1.5f));
            }
        }

        void UpdatePointsForDistanceToZaldezo(Entity targetEntity)
        {
            PossiblePointsDictionary.TryGetValue(targetEntity, out var pointsList);
            if (pointsList == null) return;

            foreach (var point in pointsList)
            {
                // Reduces to (i / NoOfCircles)^1.5. With 3 circles that gives 0.19, 0.54 and 1, so
                // the inner circle is preferred.
                point.NormalizedDistanceToZaldezo = (Mathf.Pow(point.CircleIndex * DistanceBetweenCircles, 1.5f) / Mathf.Pow(NoOfCircles * DistanceBetweenCircles, 1.5f));
            }
        }

        void UpdatePointsForDistanceToEnemies(Entity targetEntity)
        {
            PossiblePointsDictionary.TryGetValue(targetEntity, out var pointsList);
            if (pointsList == null) return;

            float maxDistanceToEnemies = 0;
            // The running minimum and each point's MinDistanceToEnemies both start at NoOfCircles
            // * DistanceBetweenCircles * 2, which is 1.2 with the defaults.
            float minPointDistanceToEnemies = NoOfCircles * DistanceBetweenCircles * 2f;
            foreach (var currentPoint in pointsList)
            {
                currentPoint.MinDistanceToEnemies = NoOfCircles * DistanceBetweenCircles * 2f;

                // find the min distance from each other point to the current target
                foreach (var otherPoint in pointsList)
                {
                    if (currentPoint == otherPoint) continue;
                    // Only points reserved by some caller count as enemies. Unity's object truth
                    // test also treats a destroyed owner as absent.
                    if (!otherPoint.PointOwner) continue;
                    float currentPointDist = Vector2.Distance(currentPoint.PointPosition, otherPoint.PointPosition);
                    if (currentPointDist < currentPoint.MinDistanceToEnemies)
                        currentPoint.MinDistanceToEnemies = currentPointDist;

                    // maxDistanceToEnemies is the largest point-to-reserved-point distance seen
                    // across the whole ring, and it is the normaliser below.
                    if (currentPointDist > maxDistanceToEnemies) maxDistanceToEnemies = currentPointDist;
                    if (currentPointDist < minPointDistanceToEnemies) minPointDistanceToEnemies = currentPointDist;
                }
            }

            // normalize the min dist so the big values wont influence too much
            foreach (var point in pointsList)
            {
                // With no reserved points, max stays 0, the division gives infinity, and the clamp
                // yields 0 for every point. Otherwise, with min 0.1 and max 0.5: 1 - 0.2 = 0.8 and
                // sin(0.8) is about 0.72, so points near a reservation score higher and are
                // avoided.
                float _normalizedPointDistance = Mathf.Clamp(1 - point.MinDistanceToEnemies / maxDistanceToEnemies, 0, 1);
                point.NormalizedDistanceToEnemies = Mathf.Sin(_normalizedPointDistance);
            }
        }

        void UpdatePointsForLineOfSight()
        {
            foreach (var item in PossiblePointsDictionary)
            {
                if (item.Value == null || item.Key == null) continue;
                foreach (var point in item.Value)
                {
                    // The ray is cast from the ring's owner position, using the point offset as the
                    // direction.
                    Vector2 targetDirection = point.PointPosition;
                    // Ray length is CircleIndex * DistanceBetweenCircles, and only layers in
                    // EnvironmentFilterMask block it.
                    float crtMaxDist = point.CircleIndex * DistanceBetweenCircles;
                    int hitNr = Physics2D.RaycastNonAlloc(item.Key.transform.position, targetDirection, hits, crtMaxDist, (int)EnvironmentFilterMask);
                    if (hitNr == 0)
                    {
                        point.IsEnabled = true;
                    }
                    else
                    {
                        // A blocked point also loses its reservation. It becomes eligible again
                        // once a later pass finds the ray clear.
                        point.PointOwner = null;
                        point.IsEnabled = false;
                    }
                }
            }
        }

        void AddAndNormalizeAllValues(Entity targetEntity)
        {
            PossiblePointsDictionary.TryGetValue(targetEntity, out var pointsList);
            if (pointsList == null) return;

            foreach (var item in pointsList)
            {
                // The scores are added and clamped to 0 to 1. With no filter set, every point
                // scores 0.
                float _sumValue = Mathf.Clamp(item.NormalizedDistanceToEnemies + item.NormalizedDistanceToZaldezo, 0, 1f);
                item.StackValue = _sumValue;
            }
        }
        #endregion

        #region Position Selection
        public Vector2 GetPositionUsingFilter(PositionFilters filtersToBeUsed, Entity callerEntity, Entity targetEntity)
        {
            // Scores are cleared and rebuilt on every request, so filters chosen by one caller do
            // not linger into the next.
            ApplyFilters(filtersToBeUsed, targetEntity);

            var availablePosition = GetAvailablePosition(callerEntity, targetEntity);
            return availablePosition;
        }

        void ApplyFilters(PositionFilters filtersToBeUsed, Entity targetEntity)
        {
            if (PossiblePointsDictionary == null) return; // not yet initialized
            ClearFilters(targetEntity);

            if ((filtersToBeUsed & PositionFilters.DistanceToZaldezo) == PositionFilters.DistanceToZaldezo)
            {
                UpdatePointsForDistanceToZaldezo(targetEntity);
            }
            if ((filtersToBeUsed & PositionFilters.InversDistanceToZaldezo) == PositionFilters.InversDistanceToZaldezo)
            {
                UpdatePointsForInverseDistanceToZaldezo(targetEntity);
            }
            if ((filtersToBeUsed & PositionFilters.DistanceToOtherEnemies) == PositionFilters.DistanceToOtherEnemies)
            {
                UpdatePointsForDistanceToEnemies(targetEntity);
            }

            // otherwise we will just use the default
            AddAndNormalizeAllValues(targetEntity);
        }

        Vector2 GetAvailablePosition(Entity CallerEntity, Entity TargetEntity)
        {
            Vector3 finalPos = TargetEntity.transform.position;
            if (PossiblePointsDictionary == null) return finalPos;
            // Starting at 1 with <= admits every point, since scores are clamped to at most 1.
            float _minValue = 1f;
            PossiblePoint _pointToBeReturned = null;

            PossiblePointsDictionary.TryGetValue(TargetEntity, out var pointsList);
            // A target without a ring gets one here. Its points score 0, because ApplyFilters ran
            // before the ring existed.
            if (pointsList == null)
                pointsList = CreatePointsAroundEntity(TargetEntity);

            foreach (var point in pointsList)
            {
                // The caller's earlier reservation in this ring is released as the loop reaches
                // it, so that point can be chosen again.
                if (point.PointOwner == CallerEntity)
                    point.PointOwner = null;

                // Ties go to the later point in the list because of <=.
                if (point.StackValue <= _minValue && point.PointOwner == null && point.IsEnabled)
                {
                    _minValue = point.StackValue;
                    _pointToBeReturned = point;
                }
            }

            if (_pointToBeReturned != null)
            {
                // The result is the target's position plus the offset. If no point is free and
                // enabled, the target's own position is returned and nothing is reserved.
                finalPos += _pointToBeReturned.PointPosition;
                _pointToBeReturned.PointOwner = CallerEntity;
            }

            return finalPos;
        }

        void ClearFilters(Entity targetEntity)
        {
            List<PossiblePoint> targetPointList = null;
            if(PossiblePointsDictionary != null)
                PossiblePointsDictionary.TryGetValue(targetEntity, out targetPointList);

            if (targetPointList == null) return;

            foreach (var point in targetPointList)
            {
                point.NormalizedDistanceToZaldezo = 0;
                point.NormalizedDistanceToEnemies = 0;
                point.StackValue = 0;
            }
        }

        void DrawDebugPoints(Entity targetEntity)
        {
            PossiblePointsDictionary.TryGetValue(targetEntity, out var pointsList);

            foreach (var point in pointsList)
            {
                // Gray marks blocked points, blue marks reserved ones, and the rest take the
                // gradient at their score. Reserved points are drawn at twice the size.
                Color currentColor = Color.gray;
                if (point.IsEnabled)
                    currentColor = (!point.PointOwner) ? ColorGradient.Evaluate(point.StackValue) : Color.blue;
                float targetSize = point.PointOwner == null ? 0.1f : 0.2f;

                if (targetEntity)
                    DorvinoDebug.DrawCircle(targetEntity.transform.position + point.PointPosition, targetSize, currentColor);
            }
        }
        #endregion
    }
}

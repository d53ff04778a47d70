/*
 * Draws a dotted aiming trail from the player using a fixed pool of circle sprites built in
 * GetReferences. SetPlayerController and SetCursor must be called, and EnableTrail(true) set,
 * before anything is drawn. Each update then picks a layout by input device. With the keyboard,
 * circles run toward the mouse cursor and stop short of it; with any other controller, a fixed
 * count runs along the player's facing. SetType chooses between a straight line and a circular
 * spread, and alphaCurve sets the fade along the trail.
 */
using System.Collections.Generic;
using UnityEngine;
using dorvino.code.engine;
using dorvino.code.game.components;
using dorvino.code.game.enums;
using dorvino.code.game.scriptableobjects.datatypes;
using dorvino.code.game.utils;

namespace dorvino.code.game.behaviours
{
    class CursorTrail : DorvinoBehaviour
    {
        public AnimationCurve alphaCurve;

        public float AlphaMax = 1;
        [Range(0, 1)]
        public float AlphaStart = 0.25f;
        [Range(0, 1)]
        public float AlphaEnd = 0.75f;
        public float AlphaMin;

        public GameObject CursorTrailCircle;
        public int NrTrailCircles = 10;
        public float DistanceBetweenCircles = 0.5f;
        public float OffsetFromZaldezo = 1f;

        [Header("Static trail when a joystick is used")]
        public int NrOfStaticTrailCircles = 10;

        [Header("Preview for circular ranged attack")]
        public float CircleRadius = 4f;

        PlayerController playerController;
        private MovementData playerMovementData;
        CursorBehaviour cursor;
        List<SpriteRenderer> trailCircles;
        bool trailEnabled;
        CursorTrailType type;

        public override void GetReferences()
        {
            base.GetReferences();

            type = CursorTrailType.Straight;
            trailCircles = new List<SpriteRenderer>();
            // The update loops index this list up to NrTrailCircles, so that count must stay at
            // the value it had when the pool was built.
            for (int i = 0; i < NrTrailCircles; i++)
            {
                var go = CursorTrailCircle.Spawn();
                go.SetActive(false);
                go.transform.SetParent(transform);
                go.transform.localPosition = Vector2.zero;
                trailCircles.Add(go.GetComponent<SpriteRenderer>());
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Nothing moves until SetPlayerController supplies an enabled controller. The keyboard
            // layout also needs SetCursor to have been called.
            if (playerController == null || !playerController.enabled)
            {
                return;
            }

            if (trailEnabled)
            {
                UpdateTrailPosition();
            }
        }

        public void SetPlayerController(PlayerController playerController)
        {
            this.playerController = playerController;
            playerMovementData = playerController.GetComponent<MovementData>();
        }

        public void SetCursor(CursorBehaviour cursor)
        {
            this.cursor = cursor;
        }

        public void SetType(CursorTrailType type)
        {
            this.type = type;
        }

        public void EnableTrail(bool enabled)
        {
            // Hides every circle whether the trail is being enabled or disabled. When it is
            // enabled, the next update shows the circles that apply.
            foreach (var trailCircle in trailCircles)
            {
                trailCircle.gameObject.SetActive(false);
            }
            trailEnabled = enabled;
        }

        private void UpdateTrailPosition()
        {
            var controller = DorvinoInput.GetCurrentDorvinoController(playerController);

            switch (controller)
            {
                case SupportedController.Keyboard:
                    UpdatePositionUntilCursor();
                    break;
                default:
                    UpdateFixedLengthPosition();
                    break;
            }
        }

        private void UpdatePositionUntilCursor()
        {
            var playerPos = playerController.transform.position;
            var cursorPos = cursor.GetCursorPosition();


            var distCursor = DorvinoMath.IsometricDistanceHack(playerPos, cursorPos);
            var dir = (cursorPos - (Vector2)playerPos).normalized;

            int trailsIn = 0;
            // hide trail circles that are too far
            for (int i = 0; i < NrTrailCircles; i++)
            {
                var trailCircle = trailCircles[i];
                // Each circle starts fully transparent. Only the first trailsIn circles get a
                // curve alpha afterwards.
                trailCircle.color = Color.white * 0;

                var trailPos = GetTrailCirclePos(playerPos, i, NrTrailCircles, dir);
                var distTrailCircle = DorvinoMath.IsometricDistanceHack(playerPos, trailPos);

                trailCircle.transform.position = trailPos;
                // The circle and the cursor are measured with the same isometric distance helper,
                // so a circle is shown only while it is closer to the player than the cursor.
                var show = distTrailCircle < distCursor;
                trailCircle.gameObject.SetActive(show && !DorvinoGame.MetaData.Settings.IsUIHidden);
                if (show)
                {
                    trailsIn++;
                }
            }

            // change color of trail circles that are within range
            for (int i = 0; i < trailsIn; i++)
            {
                // The ramp covers indices 0 to trailsIn - 1. For example, four visible circles get
                // curve inputs of 0, 0.25, 0.5 and 0.75.
                ChangeTrailCircleAlpha(i, trailsIn);
            }
        }

        private Vector2 GetTrailCirclePos(Vector2 playerPos, int i, int totalNrCircles, Vector2 dir)
        {
            Vector2 pos = Vector2.zero;
            switch (type)
            {
                case CursorTrailType.Straight:
                    // Straight layout: circle i sits i * DistanceBetweenCircles beyond the player
                    // offset, along dir. With a spacing of 0.5, circle 3 is 1.5 units past the
                    // offset.
                    pos = playerPos + (i * DistanceBetweenCircles) * dir + GetOffsetFromZaldezo(dir) * dir;
                    break;
                case CursorTrailType.Circle:
                    // Circle layout: circles are spread around the player at equal angles,
                    // starting at the aim angle. With 10 circles they are 36 degrees apart.
                    float angleStep = (360f / totalNrCircles) * Mathf.Deg2Rad;
                    float angle = Mathf.Atan2(dir.y, dir.x);

                    float faceDir = Mathf.Sign(dir.x);
                    float angleSign = Mathf.Sign(angle);

                    // Mathf.Sign returns 1 for zero, so revCircle is -1 only when dir.x and the
                    // aim angle have opposite signs. This reverses the direction in which
                    // successive circles are placed.
                    float revCircle = Mathf.Sign(faceDir * angleSign);

                    var angleTrail = (angleStep * i) * revCircle + angle;
                    // The first three circles sit at a quarter, a half and three quarters of
                    // CircleRadius; all later ones sit on the full radius.
                    var dist = i == 0 ? CircleRadius / 4f : i == 1 ? CircleRadius / 2f : i == 2 ? 3f * CircleRadius / 4f : CircleRadius;

                    pos.x = playerPos.x + dist * Mathf.Cos(angleTrail);
                    // The vertical offset is scaled by the isometric ratio, so the circle is
                    // flattened to match the ground.
                    pos.y = playerPos.y + dist * Mathf.Sin(angleTrail) * Constants.Isometric.IsometricVerticalRatio;
                    break;
            }

            return pos;
        }

        private void UpdateFixedLengthPosition()
        {
            var playerPos = playerController.transform.position;
            var dir = playerMovementData.Facing;

            for (int i = 0; i < NrTrailCircles; i++)
            {
                // Indices above NrOfStaticTrailCircles are hidden. Circles 0 through
                // NrOfStaticTrailCircles stay visible when the pool is large enough.
                if (i > NrOfStaticTrailCircles)
                {
                    trailCircles[i].gameObject.SetActive(false);
                    continue;
                }

                trailCircles[i].gameObject.SetActive(true);
                // Both spacing and alpha use NrOfStaticTrailCircles as the total, so this layout
                // does not depend on where the mouse is.
                var pos = GetTrailCirclePos(playerPos, i, NrOfStaticTrailCircles, dir);

                trailCircles[i].transform.position = pos;
                ChangeTrailCircleAlpha(i, NrOfStaticTrailCircles);
            }
        }

        private float GetOffsetFromZaldezo(Vector2 dir)
        {
            return DorvinoMath.GetIsometricRadius(OffsetFromZaldezo, dir);
        }

        private void ChangeTrailCircleAlpha(int index, int totalNrCircles)
        {
            // Gives the fraction along the trail, 0 at index 0 and rising toward 1. The curve
            // value then multiplies white, so it scales all four colour channels, including alpha.
            var alpha = (float)index / totalNrCircles;
            trailCircles[index].color = Color.white * alphaCurve.Evaluate(alpha);
        }


    }
}

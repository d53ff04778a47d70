/*
 * Orbiting flying-hammer variant. At flight setup it picks a spin direction from the source's
 * facing and records the source position. Each frame after base steering it computes an orbit
 * target around the source on an isometrically flattened circle, then shifts the hammer by however
 * far the source moved since the last frame.
 */
using dorvino.code.engine;
using dorvino.code.game.combat.datatypes;
using dorvino.code.game.components;
using dorvino.code.game.utils;
using UnityEngine;

namespace dorvino.code.game.combat.damagers {
  class DMG_FlyingHammerOrbital : DMG_FlyingHammer {
    private float flightDir;
    private float radius;
    private Vector3 lastFramePlayerPos;
    private AnimationCurve orbitSpeed;
    public override void SetProperties(DamagerData data, AttackValues damageValues, CombatMoveInstanceData instanceData, float entityNrAttacks)
    {
      base.SetProperties(data, damageValues, instanceData, entityNrAttacks);
      radius = data.MagicHammerOrbitalRadius;
      orbitSpeed = data.MagicHammerOrbitalSpeed;
      // SetupInitialFlightData calls UpdateTimeToForget again with 0.05, so whichever of the two
      // runs later sets the value.
      UpdateTimeToForget(data.MagicHammerOrbitalTimeToForget);
    }

    public override void SetupInitialFlightData() {
      base.SetupInitialFlightData();
      MovementData srcEntityMovement = AttackData.SourceEntity.GetComponent<MovementData>();
      Vector2 facing = srcEntityMovement.Facing;
      float sign = Mathf.Sign(Mathf.Atan2(facing.y, facing.x));
      float facingSign = Mathf.Sign(facing.x);
      // The upper or lower half-plane sign times the horizontal sign, e.g. facing (1,1) gives 1,
      // (-1,1) gives -1 and (-1,-1) gives 1.
      flightDir = Mathf.Sign(sign * facingSign);
      // This is the baseline for the first frame's displacement, so the hammer does not jump by
      // the source's full position.
      lastFramePlayerPos = AttackData.SourceEntity.transform.position;

      UpdateTimeToForget(0.05f);
    }

    protected override void UpdateDirectionAndSpeed() {
      base.UpdateDirectionAndSpeed();
      HandleOrbitMovement();
      UpdateHammerDisplacementFromSource();
    }

    void UpdateHammerDisplacementFromSource() {
      //the hammer's jed movement is displaced too
      var newPlayerPos = AttackData.SourceEntity.transform.position;
      var playerDisplacement = newPlayerPos - lastFramePlayerPos;
      // Adding the source's movement carries the orbit along with the source.
      transform.position += playerDisplacement;
      lastFramePlayerPos = newPlayerPos;
    }

    void HandleOrbitMovement() {
      Vector3 sourcePosition = AttackData.SourceEntity.transform.position;

      float originAngle = 0;
      // A moving hammer measures its angle from the source. A stopped hammer falls back to its
      // state's direction.
      if (state.CurrentSpeed != 0) {
        Vector3 displacement =
          transform.position - sourcePosition;

        originAngle = Mathf.Atan2(displacement.y, displacement.x);
      }
      else {
        originAngle = Mathf.Atan2(state.Direction.y, state.Direction.x);
      }

      // The angle step is flightDir/speed, so faster hammers step less per frame; a speed of 0
      // adds no step.
      float newAngle = originAngle + (state.CurrentSpeed != 0 ? flightDir / state.CurrentSpeed : 0f);
      Vector2 destination = new Vector2() {
        x = Mathf.Cos(newAngle) * radius,
        y = Mathf.Sin(newAngle) * radius * Constants.Isometric.IsometricVerticalRatio
      };
      destination += (Vector2)sourcePosition;
    }
  }
}

/*
 * Rewrites the speed settings of one combat move each time that move starts on the wearer. OnApply
 * caches the wearer's ZaldezoCombatMoves and registers for entity events. On a CombatMoveStarted
 * whose name matches TargetCombatMove, each enabled flag writes its value onto the active move's
 * Settings.Speed: the curve, NewSpeedScale or NewInputScale. OnRemoved only unregisters and writes
 * nothing back.
 */
using UnityEngine;
using dorvino.code.game.combat;
using dorvino.code.engine;
using dorvino.code.engine.systems;
using dorvino.code.game.behaviours;
using DG.Tweening;


namespace dorvino.code.game.buffs
{
    class ImproveCombatMoveMovement : BuffEffect
    {
        [Strings.DorvinoProperty("dorvino.code.game.Strings+CombatMoveNames.Values")]
        public string TargetCombatMove;
        public float NewSpeedScale = 2f;
        
        /// <summary>
        /// Each value is written only when its flag is set. NewAnimationCurve defaults to null, so
        /// enabling ApplyNewCurve without assigning a curve writes null.
        /// </summary>
        public bool ApplyNewCurve = false;
        public AnimationCurve NewAnimationCurve = null;

        public bool ApplyNewScale = false;

        public bool ApplyNewInputScale = false;
        /// <summary>
        /// Has no initializer, so it is 0 unless it is set in the inspector.
        /// </summary>
        public float NewInputScale;
        
        private Entity buffTarget;
        private ZaldezoCombatMoves zaldezoCM;

        public override void OnApply(Entity buffTarget, float buffDuration)
        {
            base.OnApply(buffTarget, buffDuration);
            this.buffTarget = buffTarget;
            zaldezoCM = buffTarget.GetComponent<ZaldezoCombatMoves>();
            
            buffTarget.RegisterForEvents(OnEntityEvents);
        }
        
        public override void OnRemoved(Entity buffTarget)
        {
            base.OnRemoved(buffTarget);
            buffTarget.UnregisterFromEvents(OnEntityEvents);
        }

        private void OnEntityEvents(uint eventId, DorvinoEventArgs eventArgs)
        {
            if (eventId == DorvinoEvents.CombatMoveStarted)
            {
                CombatMoveEventArgs args = eventArgs as CombatMoveEventArgs;

                // When any other move starts, the settings are left untouched.
                if (args.Settings.Name == TargetCombatMove)
                {
                    if (ApplyNewCurve)
                    {
                        // The target must have ZaldezoCombatMoves, and the started move must be the
                        // active move.
                        zaldezoCM.ActiveCombatMove.Settings.Speed.Curve = NewAnimationCurve;
                    }

                    if (ApplyNewScale)
                    {
                        zaldezoCM.ActiveCombatMove.Settings.Speed.Scale = NewSpeedScale;
                    }

                    if (ApplyNewInputScale)
                    {
                        zaldezoCM.ActiveCombatMove.Settings.Speed.InputScale = NewInputScale;
                    }
                    
                }
            }
        }
    }
}

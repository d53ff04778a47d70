/*
 * Computes a stat as a base value times a running multiplier plus a running bonus, floored at
 * zero; modifiers accumulate until Reset restores the multiplier and bonus given at construction.
 */
using System;

namespace dorvino.code.game {
  [Serializable]
  public class RawStat {
    public RawStat(float baseValue, float multiplier = 1.0f, float bonus = 0.0f) {
      this.baseValue = baseValue;
      this.baseMultiplier = multiplier;
      this.baseBonus = bonus;

      this.Reset();
    }

    public void ApplyModifiers(float multiplier, float bonus) {
      // Multipliers compound and bonuses add: applying (1.5, 2) twice to base 10 gives 10 * 2.25 +
      // 4 = 26.5.
      this.multiplier *= multiplier;
      this.bonus += bonus;
    }

    public float ComputeValue() {
      var value = this.baseValue * this.multiplier + this.bonus;
      return value < 0 ? 0 : value;
    }

    public void Reset() {
      this.Reset(this.baseValue);
    }

    public void Reset(float toValue) {
      this.baseValue = toValue;
      this.multiplier = this.baseMultiplier;
      this.bonus = this.baseBonus;
    }

    private float baseValue;
    private float baseMultiplier;
    private float baseBonus;

    private float multiplier;
    private float bonus;
  }
}

/*
 * Serializable multiplier and bonus for one Stat, tagged with an inspector-hidden source id.
 */
using System;

namespace dorvino.code.game {
  [Serializable]
  public class StatMod {
    [UnityEngine.HideInInspector]
    public string Source_id;
    public Stat Stat;
    public float Multiplier;
    public float Bonus;
  }
}

using UnityEngine;

namespace dorvino.code.game.behaviours
{
  using System.Collections;
  using utils;

  /// <summary>
  /// Component used by spikes effects on damage circular zones, e.g. Golem fist prefab
  /// </summary>
  internal class SpikesVFXSpawner : MonoBehaviour
  {
    public float NumberOfSpikesPerFrame;

    [Header("For each unit of radius add this many spikes")]
    public int SpikesIncrement;
    public float MinScale;

    public GameObject VFXSpike;

    [Header("Values used at base luck")]
    public int MinSpikes = 15;

    private float radius;
    private int actualNumberOfSpikes;

    /// <summary>
    /// Spike count is MinSpikes plus SpikesIncrement for each whole unit of radius. For example, 15
    /// + 4 * (int)2.7 gives 23.
    /// </summary>
    public void Configure(float dmgRadius)
    {
      this.radius = dmgRadius;
      actualNumberOfSpikes = MinSpikes;
      actualNumberOfSpikes += SpikesIncrement * (int)dmgRadius;
    }

    public IEnumerator Spawn()
    {
      //Be careful to dont have too many instructions per frame as this could go heavy on the CPU if its used by the player
      int nrSpikesThisFrame = 0;
      for (int i = 0; i < actualNumberOfSpikes; i++)
      {
        Vector3 pos = GetRandomPosInCircle();
        if (i == 0)
        {
          // The first spike always sits at the centre, at full scale.
          pos = Vector2.zero;
        }

        float distFromCenter = pos.magnitude;
        // Spikes shrink toward the edge but never go below MinScale. At half the radius the scale
        // is 0.5.
        float scale = Mathf.Max((radius - distFromCenter) / radius, MinScale);

        GameObject spike = VFXSpike.Spawn();
        spike.transform.localPosition = pos + transform.position;
        spike.transform.localScale = new Vector3(scale, scale, 1f);

        nrSpikesThisFrame++;
        // Compared to a float with ==, so NumberOfSpikesPerFrame must be a whole positive number.
        // Otherwise it never yields, and all spikes spawn in one frame.
        if (nrSpikesThisFrame == NumberOfSpikesPerFrame)
        {
          nrSpikesThisFrame = 0;
          yield return null;
        }
      }
    }

    private Vector3 GetRandomPosInCircle()
    {
      Vector2 pos = Random.insideUnitCircle;
      pos *= radius;
      // Halving y turns the circle into an ellipse that matches the ground seen in perspective.
      pos.y *= 0.5f; //because we are using an orthogonal view in the game
      return pos;
    }
  }
}

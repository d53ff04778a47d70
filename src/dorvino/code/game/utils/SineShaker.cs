/*
 * Holds sine-shake settings while the caller keeps the phase in sineOffset, seeded from
 * GetInitialOffset. Each Update advances the phase by Frequency cycles per second and stores a
 * sine value scaled by elapsedTime times 60.
 */
using UnityEngine;

namespace dorvino.code.game.utils
{
[System.Serializable]
public struct SineShaker
{
	public float Amplitude;
	public float Frequency;
	public bool RandomStart;
	
	[HideInInspector]
	public float CurrentValue;

	public float GetInitialOffset()
	{
		return RandomStart ? Random.Range( 0f, 1f ) : 0f;
	}

	public void Update( float elapsedTime, ref float sineOffset )
	{
		sineOffset = sineOffset + Frequency * elapsedTime;
		CurrentValue = ( Amplitude * Mathf.Sin( sineOffset * 2f * Mathf.PI ) * elapsedTime * 60f );
	}
}
}

/*
 * A spawning tool for test fights. Releasing key 1 spawns a random militia prefab and releasing
 * key 2 spawns a random bandit prefab. Each spawn lands near its spawn object and gets its team's
 * Spine skeleton tint.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class MilitiaVSBandits : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Alpha1))
		{
			// insideUnitCircle times 2 puts the spawn up to 2 units away in X and Y. Z stays that
			// of the spawn object.
			Vector3 militiaPosition = this.MilitiaSpawn.transform.position + (Vector3)Random.insideUnitCircle * 2f;
			// The int overload excludes the count, so every list index can be picked.
			int militiaIndex = Random.Range(0, this.Militia.Count);
			GameObject militiaman = Object.Instantiate<GameObject>(this.Militia[militiaIndex], militiaPosition, Quaternion.identity);
			SkeletonAnimation militiaSkeleton = militiaman.GetComponent<SkeletonAnimation>();
			militiaSkeleton.skeleton.SetColor(this.MilitaColor);
		}
		if (Input.GetKeyUp(KeyCode.Alpha2))
		{
			Vector3 banditPosition = this.BanditsSpawn.transform.position + (Vector3)Random.insideUnitCircle * 2f;
			int banditIndex = Random.Range(0, this.Bandits.Count);
			GameObject bandit = Object.Instantiate<GameObject>(this.Bandits[banditIndex], banditPosition, Quaternion.identity);
			SkeletonAnimation banditSkeleton = bandit.GetComponent<SkeletonAnimation>();
			banditSkeleton.skeleton.SetColor(this.BanditsColor);
		}
	}

	public List<GameObject> Bandits;

	public List<GameObject> Militia;

	public GameObject BanditsSpawn;

	public GameObject MilitiaSpawn;

	public Color MilitaColor;

	public Color BanditsColor;
}

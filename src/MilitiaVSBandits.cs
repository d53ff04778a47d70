using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Test spawner: key 1 spawns a random militia unit and key 2 a random bandit, within 2 units of
/// its spawn point.
/// </summary>
public class MilitiaVSBandits : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Alpha1))
		{
			Vector3 position = this.MilitiaSpawn.transform.position + (Vector3)Random.insideUnitCircle * 2f;
			// Random.Range with ints excludes the top, so every list entry can be picked; an empty
			// list throws.
			int index = Random.Range(0, this.Militia.Count);
			GameObject gameObject = Object.Instantiate<GameObject>(this.Militia[index], position, Quaternion.identity);
			SkeletonAnimation component = gameObject.GetComponent<SkeletonAnimation>();
			// Tint tells the two sides apart; prefabs need a SkeletonAnimation.
			component.skeleton.SetColor(this.MilitaColor);
		}
		if (Input.GetKeyUp(KeyCode.Alpha2))
		{
			Vector3 position2 = this.BanditsSpawn.transform.position + (Vector3)Random.insideUnitCircle * 2f;
			int index2 = Random.Range(0, this.Bandits.Count);
			GameObject gameObject2 = Object.Instantiate<GameObject>(this.Bandits[index2], position2, Quaternion.identity);
			SkeletonAnimation component2 = gameObject2.GetComponent<SkeletonAnimation>();
			component2.skeleton.SetColor(this.BanditsColor);
		}
	}

	public List<GameObject> Bandits;

	public List<GameObject> Militia;

	public GameObject BanditsSpawn;

	public GameObject MilitiaSpawn;

	public Color MilitaColor;

	public Color BanditsColor;
}

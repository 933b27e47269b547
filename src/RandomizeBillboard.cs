/*
 * Assigns one of mats at random on Start; integer Random.Range never returns mats.Length.
 */
using UnityEngine;

public class RandomizeBillboard : MonoBehaviour
{
	public Material[] mats;

	// Use this for initialization
	void Start()
	{
		if (mats.Length > 0)
		{
			GetComponent<Renderer>().material = mats[Random.Range(0, mats.Length)];
		}
	}
}

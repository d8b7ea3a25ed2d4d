/*
 * Holds a list of effect objects, all hidden on Awake, which are shown one at a time by index with
 * their particle systems restarted, or hidden again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityPlayerEffect : MonoBehaviour
{
	public List<GameObject> effects = new List<GameObject> ();
	
	void Awake ()
	{
		HideAllEffect ();
	}
	
	public void Play (int i)
	{
		// Indices at or past the list length are ignored.
		if (i >= effects.Count) {
			return;
		}
		
		effects [i].SetActive (true);
		ParticleSystem[] particles = effects [i].GetComponentsInChildren<ParticleSystem> ();
		for (int k = 0; k < particles.Length; k++) {
			particles [k].Stop ();
			particles [k].Play ();
		}
	}
	
	public void Stop (int i)
	{
		if (i >= effects.Count) {
			return;
		}
		
		effects [i].SetActive (false);
	}

	public void HideAllEffect ()
	{
		for (int i = 0; i < effects.Count; i++) {
			effects [i].SetActive (false);
		}
	}
}

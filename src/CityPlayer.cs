/*
 * Runs one character's entry, exit and idle loop with two Animators: the one on this object plays
 * the In, Out, Out2 and Stay states, and the one on its first child plays Run, Born and the two
 * idle clips. PlayIn, PlayOut and PlayOut2 restart a movement state, hide effects and clear idle.
 * Once idle is set, Update watches the child animator, and each time that state plays past its
 * end, ChangeOtherIdle picks the next idle and turns on the matching effect set. outEnd hands over
 * to nextCityPlayer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityPlayer : MonoBehaviour
{
	private Animator animator;
	private Animator modelAnimator;
	public static readonly string Born = "Base Layer.born";
	public static readonly string Idle = "Base Layer.idle";
	public static readonly string Run = "Base Layer.run";
	public static readonly string In = "Base Layer.in";
	public static readonly string Out = "Base Layer.out";
	public static readonly string Out2 = "Base Layer.out2";
	public static readonly string Stay = "Base Layer.stay";
	public CityPlayer nextCityPlayer;
	public GameObject shadow;
	/// <summary>
	/// When true, the next ChangeOtherIdle picks idle_02 and clears the flag; inEnd and PlayerBorn
	/// set it.
	/// </summary>
	private bool isStart = false;
	
	private List<string> idles = new List<string> ();
	/// <summary>
	/// Name of the child animator state being watched; while it is empty, Update does nothing.
	/// </summary>
	private string idle = string.Empty;
	public List<GameObject> idle01_effects = new List<GameObject> ();
	public List<GameObject> idle02_effects = new List<GameObject> ();
	public List<GameObject> other_effects = new List<GameObject>();
	public Animation idle02_animation = new Animation ();
	
	void Awake ()
	{
		animator = gameObject.GetComponent<Animator> ();
		modelAnimator = gameObject.transform.GetChild (0).gameObject.GetComponent<Animator> ();
		
		idles.Add ("Base Layer.idle_01");
		idles.Add ("Base Layer.idle_02");
	}
	
	void Update ()
	{
		if (!idle.Equals (string.Empty) && IsPlayFinished (idle)) {
			ChangeOtherIdle ();
		}
	}
	
	/// <summary>
	/// Sets idle to idle_02 first, so the following call starts idle_02 at once, and tells any
	/// existing SwitchWindow that loading is done.
	/// </summary>
	void inEnd ()
	{
		isStart = true;
		idle = idles [1];
		ChangeOtherIdle ();
		
		if (SingletonWindow<SwitchWindow>.Instance != null) {
			SingletonWindow<SwitchWindow>.Instance.LoadDone = true;
		}
	}
	
	void outEnd ()
	{	
		if (nextCityPlayer != null) {
			nextCityPlayer.gameObject.SetActive (true);
			// The next player is moved to local x 999 before its In state is started.
			nextCityPlayer.transform.localPosition = new Vector3 (999, 0, 0);
			nextCityPlayer.GetComponent<CityPlayer> ().PlayIn ();
		}
		// Deactivating this object comes last, after the handover, so this object's Update stops
		// too.
		gameObject.SetActive (false);
	}
	
	public void PlayIn ()
	{
		animator.Play (In, 0, 0);
		modelAnimator.Play (Run, 0, 0);
		HideAllEffect ();
		idle = string.Empty;
		
		Transform effect01 = this.transform.Find ("role_huluwalvup_effect01");
		if (effect01 != null) {
			effect01.gameObject.SetActive (false);
		}
	}
	
	public void PlayOut ()
	{
		animator.Play (Out, 0, 0);
		modelAnimator.Play (Run, 0, 0);
		HideAllEffect ();
		idle = string.Empty;
	}
	
	public void PlayOut2 ()
	{
		animator.Play (Out2, 0, 0);
		modelAnimator.Play (Run, 0, 0);
		HideAllEffect ();
		idle = string.Empty;
	}
	
	bool IsPlaying (string stateName)
	{
		return modelAnimator.GetCurrentAnimatorStateInfo (0).IsName (stateName);
	}

	bool IsPlayFinished (string stateName)
	{
		AnimatorStateInfo asi = modelAnimator.GetCurrentAnimatorStateInfo (0);
		// normalizedTime counts whole loops, so a value above 1 means the state has played past
		// one full run, for example 1.02 just after its first end.
		return asi.IsName (stateName) && asi.normalizedTime > 1;
	}
	
	void ChangeOtherIdle ()
	{
		if (isStart) {
			idle = idles [1];
			isStart = false;
		} else if (idle.Equals (idles [1])) {
			idle = idles [0];
		} else {
			int randomValue = Random.Range (0, 100);
			if (randomValue < 55) {
				idle = idles [0];
			} else {
				idle = idles [1];
			}
		}
		
		if (idle.Equals (idles [0])) {
			PlayIdle01Effect ();
		} else {
			PlayIdle02Effect ();
		}
		
		// A zero-length cross-fade on layer 0 from normalized time 0 switches both animators at
		// once and restarts the clips from their start.
		modelAnimator.CrossFade (idle, 0, 0, 0);
		animator.CrossFade (Stay, 0, 0, 0);
	}
	
	public void PlayerBorn ()
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		isStart = true;
		// Born is watched the same way as an idle, so when it finishes Update calls
		// ChangeOtherIdle, which sees isStart and moves to idle_02.
		idle = Born;
		
		HideAllEffect ();
		
		modelAnimator.CrossFade (idle, 0, 0, 0);
		animator.CrossFade (Stay, 0, 0, 0);
	}
	
	void HideAllEffect ()
	{
		for (int i = 0; i < idle01_effects.Count; i++) {
			idle01_effects [i].SetActive (false);
		}
		
		for (int i = 0; i < idle02_effects.Count; i++) {
			idle02_effects [i].SetActive (false);
		}
		
		if (idle02_animation != null) {
			idle02_animation.Stop ();
		}
		
		modelAnimator.transform.localScale = Vector3.one;
	}

	public void ActiveOtherEffect(bool active)
	{
		for (int i = 0; i < other_effects.Count; i++) {
			other_effects [i].SetActive (active);
		}
	}
	
	void PlayIdle01Effect ()
	{
		for (int i = 0; i < idle01_effects.Count; i++) {
			idle01_effects [i].SetActive (true);
			ParticleSystem[] particles = idle01_effects [i].GetComponentsInChildren<ParticleSystem> ();
			for (int k = 0; k < particles.Length; k++) {
				// Stopping before playing restarts each particle system from its beginning, even
				// if it was still running.
				particles [k].Stop ();
				particles [k].Play ();
			}
		}
		
		for (int i = 0; i < idle02_effects.Count; i++) {
			idle02_effects [i].SetActive (false);
		}
		
		if (idle02_animation != null) {
			idle02_animation.Stop ();
		}
		
		modelAnimator.transform.localScale = Vector3.one;
	}
	
	public void ShowShadow (bool show)
	{
		if (shadow != null) {
			shadow.SetActive (show);
		}
	}
	
	void PlayIdle02Effect ()
	{
		for (int i = 0; i < idle01_effects.Count; i++) {
			idle01_effects [i].SetActive (false);
		}
		
		for (int i = 0; i < idle02_effects.Count; i++) {
			idle02_effects [i].SetActive (true);
			ParticleSystem[] particles = idle02_effects [i].GetComponentsInChildren<ParticleSystem> ();
			for (int k = 0; k < particles.Length; k++) {
				particles [k].Stop ();
				particles [k].Play ();
			}
		}
		
		if (idle02_animation != null) {
			idle02_animation.Stop ();
			idle02_animation.Play ();
		}
		
		modelAnimator.transform.localScale = Vector3.one;
	}
}

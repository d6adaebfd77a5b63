using UnityEngine;

public class ParticleDisabler : MonoBehaviour {
	
	private ParticleSystem particle;
	// Use this for initialization
	void Start () {
		particle = this.GetComponent<ParticleSystem>();
		particle.Play();
	}
	
	// Update is called once per frame
	void Update () {
		// The object is deactivated rather than destroyed, so it can be activated again.
		if(!particle.isPlaying)
			this.gameObject.SetActive(false);
	}
}

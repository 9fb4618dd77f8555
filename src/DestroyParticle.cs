using UnityEngine;

public class DestroyParticle : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// Needs a ParticleSystem on the same object; checked every frame until it stops.
		if (GetComponent<ParticleSystem>().isStopped ==true)
		{
			Destroy(this.gameObject);
		}
	}
}

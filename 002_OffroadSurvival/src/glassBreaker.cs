/*
 * On collision, swaps this glass for the broken-glass prefab, plays a random break sound and
 * destroys itself ten seconds later.
 */
using UnityEngine;

public class glassBreaker : MonoBehaviour {
	
	public GameObject brokenGlass;
	public AudioClip[] breakSounds;
	
	void Start () {

	}
	
	void OnCollisionEnter (Collision coll) {

		GetComponent<MeshRenderer>().enabled = false;
        // With the box collider off, this object gets no further collisions, so the break happens
        // once.
        GetComponent<BoxCollider>().enabled = false;
		GameObject pieces = Instantiate(brokenGlass, transform.position, transform.rotation);
		pieces.transform.localScale = transform.localScale;

	    AudioSource audioSource = gameObject.AddComponent<AudioSource>();
	    audioSource.clip = breakSounds[Random.Range(0, breakSounds.Length)];
	    audioSource.Play();
 		// Calls the parameterless Destroy below by name; the delay gives the clip time to play.
 		Invoke("Destroy",10);
        // Parented pieces are destroyed along with this object.
        pieces.transform.parent = transform;
    }
	
	void Destroy()
	{
		Destroy(gameObject);
	}
	

}

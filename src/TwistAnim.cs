/*
 * Starts with the particle system stopped. After a random first delay of 2 to 3 seconds, and then
 * every 5 seconds, it plays the Animator state "anim" and restarts the particles.
 */
using UnityEngine;

public class TwistAnim : MonoBehaviour {

    Animator animator;

    ParticleSystem ps;

	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
        ps = GetComponent<ParticleSystem>();
        ps.Stop();
        InvokeRepeating("StartAnim", Random.Range(2f, 3f), 5f);


    }

    void StartAnim()
    {
        animator.Play("anim");
        ps.Play();
    }
}

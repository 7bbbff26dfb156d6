/*
 * Animates the enemy character against the level goals. It subscribes to every requirement's
 * OnChange. Each change plays a damage effect at once, then half a second later plays the heart
 * and damage animations and sets the HP slider to the remaining fraction. When all requirements
 * are complete, a kill animation follows another half second later and the slider is hidden. Step
 * plays the step animation, OnStepComplete raises OnStepCompleteEvent, and OnKnocking plays a
 * knock sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharEnemyAnims : MonoBehaviour
{
	Animator	animator;
	
	public Animator hartAnimator;
    Level level;

    public Slider hpSlider;
    public Transform stickPick;

    public event System.Action OnStepCompleteEvent;

    public static UICharEnemyAnims inst { get; private set; }

    private void Awake()
    {
        animator = GetComponent<Animator>();
        inst = this;
    }

    void Start ()
    {
        level = Level.current;
        // level is still null during the first OnEnable, which runs before Start, so Start calls
        // OnEnable again to make the first subscriptions.
        OnEnable();
        hpSlider.value = 1f;
    }

    private void OnDisable()
    {
        if (level != null)
        {
            foreach (var r in level.requirements)
                r.OnChange -= OnMatchElems;
        }
    }
    private void OnEnable()
    {
        if (level != null)
        {
            foreach (var r in level.requirements)
                r.OnChange += OnMatchElems;
        }
    }
    
    void OnMatchElems(Requirement req)
	{
		if(animator != null)
		{
			// Only scheduled when an Animator exists, because OnDamage plays on it.
			Invoke("OnDamage", 0.5f);
		}
		Debug.Log("OnMatchElems " + req.statName);
        Fx.FxManager.Damage();

	}
	void OnDamage()
	{
        hartAnimator.Play("trigger");
        // For example, at 40% complete the slider shows 0.6.
        hpSlider.value = 1f - level.percentComplete;

        animator.Play ("damage");
        GameSfx.GrandmotherAnim("damage");

        if (level.isCompleteAllReq)
        {
            Invoke("OnKill", 0.5f);
        }
    }

	void OnKill()
	{
		GameSfx.GrandmotherAnim("kill");
		animator.Play ("kill");
        this.hpSlider.gameObject.SetActive(false);
    }
	
	public void Step()
	{
		GameSfx.GrandmotherAnim("step");
		animator.Play ("step");
	}
	
	void OnStepComplete()
	{
        if (OnStepCompleteEvent != null) OnStepCompleteEvent();
    }

    void OnKnocking()
    {
        GameSfx.GrandmotherAnim("knock");
    }
}

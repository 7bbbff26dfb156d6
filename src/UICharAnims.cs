/*
 * Idle and reaction animations for the girl character. A self-repeating Invoke picks a blink or an
 * idle trigger every 5 to 10 seconds, and each match reported by GameStatistic under
 * "t_matchElems" fires a funny trigger. isFunny blocks both until delayCompleteFunny seconds have
 * passed. Each trigger also plays a sound of the same name through GameSfx.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharAnims : MonoBehaviour
{
	Animator	animator;
	bool		isFunny;
	public float	delayCompleteFunny = 2f;

	void Start ()
	{
		animator = GetComponent<Animator>();
		Invoke ("PlayIdle", Random.Range(5f, 10f));
	}
	
	void PlayIdle()
	{
		// Rescheduled first, so the loop keeps running while the object is inactive and resumes
		// when it is shown.
		Invoke ("PlayIdle", Random.Range(5f, 10f));
		if (!gameObject.activeInHierarchy) return;
		if(!isFunny && animator != null)
		{
			// Random.Range(0, 3) gives 0, 1 or 2, so a blink has two chances in three.
			if(Random.Range(0, 3) != 0)
			{
				PlayAnim("girl_eyes_blink");
			}
			else
			{
				PlayAnim("idle"  + Random.Range(0, 1));
			}
		}
	}

	void OnEnable()
	{
		GameStatistic.inst.RegisterCallback("t_matchElems", OnMatchElems);
	}

	void OnDisable()
	{
		GameStatistic.inst.UnregisterCallback("t_matchElems", OnMatchElems);
	}

	void OnMatchElems(float value)
	{
		if(!isFunny && animator != null)
		{
			isFunny = true;
			// 75% of the time picks funny0 or funny1, otherwise funny2.
			if(Random.value < 0.75f)
			{
				PlayAnim("funny"  + Random.Range(0, 2));
			}
			else
			{
				PlayAnim("funny2");
			}
			Invoke("OnCompleteFunny", delayCompleteFunny);
		}
	}
	
	void PlayAnim(string anim)
	{
		GameSfx.GirlAnim(anim);
		animator.SetTrigger(anim);
	}

	void OnCompleteFunny()
	{
		isFunny = false;
	}
}

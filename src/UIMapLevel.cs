/*
 * Drives one level button on the map. SetLevelIndex resets the visuals, puts the avatar holder on
 * the side away from the button, registers the button's position with MapUI, then shows stars,
 * current or lock from the saved result. The newly unlocked level listens for MapUI's new-level
 * trigger. When it fires, the map recenters and, after a delay, the unlock effect and lock
 * animation play before the button becomes clickable. Social login and logout refresh the avatar
 * from the player data for this level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMapLevel : MonoBehaviour
{
	public GameObject current;
    public GameObject disabled;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject shane;
    public GameObject reward;

	public Text numLabel;
    public bool enabledLevel;

	public Image playerAvatar;

    [HideInInspector]
	public int indexLevel = -1;

	private void Start()
	{
		if( SocialManager.inst )
		{
			SocialManager.inst.OnLogin += RefreshSocial;
			SocialManager.inst.OnLogout += RefreshSocial;
		}
	}

	private void OnDestroy()
	{
		if( SocialManager.inst )
		{
			SocialManager.inst.OnLogin -= RefreshSocial;
			SocialManager.inst.OnLogout -= RefreshSocial;
		}
		if( MapUI.current )
			MapUI.current.OnNewLevelTriger -= OnNewLevel;
	}

	private void RefreshSocial()
	{
		if( SocialManager.inst )
		{
			var data = SocialManager.inst.GetPlayerData( indexLevel );


			// The avatar holder is shown only when there is player data for this level.
			playerAvatar.transform.parent.gameObject.SetActive( data != null );

			if( data != null )
			{
				playerAvatar.sprite = data.photo;
			}
		}
	}

	public void SetLevelIndex(int index)
	{
		indexLevel = index;

        disabled.SetActive(true);
        current.SetActive(false);

        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);
		shane.SetActive(false);
		reward.SetActive(false);

        Transform playerTransform = playerAvatar.transform.parent;

        Vector2 v = playerTransform.localPosition;

        // A button right of its parent's origin gets the avatar on the left: local x 40 becomes
        // -40, and the reverse for x <= 0.
        if ( transform.localPosition.x  > 0 )
            v.x = Mathf.Abs(v.x) * -1;
        else
            v.x = Mathf.Abs(v.x);

        playerTransform.localPosition = v;


		playerTransform.gameObject.SetActive( false );

		RefreshSocial();

		// The map position is the button's anchoredPosition plus its parent's anchoredPosition.
		MapUI.current.AddPosLevel(index, ((RectTransform)transform).anchoredPosition + ((RectTransform)transform.parent).anchoredPosition);

        if ( MapUI.lastCurrentLevel == index )
		{
            
            MapUI.current.RePosByCurLevel( index );
		}

        // Indexes at or past countLevels only get a number and stay locked and not enabled.
        if ( indexLevel >= LevelManager.inst.countLevels)
        {
            numLabel.text = (indexLevel + 1).ToString();

            return;
        }

		numLabel.text = ( indexLevel + 1 ).ToString();

        bool isCurrent = GameSave.inst.currentLevel == indexLevel;
        var rData = GameSave.inst.GetResultLevelData( indexLevel );
        // cc > 0 counts as completed; st 1 to 3 shows that star object, and any other value shows
        // current instead.
        var isComplete = rData.cc > 0;
        if (isComplete)
        {
            disabled.SetActive(false);
            switch (rData.st)
            {
                case 1:
                    star1.SetActive(true);
                    break;
                case 2:
                    star2.SetActive(true);
                    break;
                case 3:
                    star3.SetActive(true);
                    break;
                default:
                    current.SetActive(true);
                    break;
            }
        }

        // The newly unlocked level stays drawn as locked here, so that OnNewLevel can play its
        // unlock later.
        if (isCurrent && GameSave.inst.newLevelIndex == index)
            isCurrent = false;

        if (isCurrent)
        {
            disabled.SetActive(false);
            shane.SetActive(true);
			current.SetActive(true);
		}

        // OnClick only acts when this is true.
        enabledLevel = isComplete || isCurrent;

        if (GameSave.inst.newLevelIndex == index)
        {
            // Only the newly unlocked level listens for the trigger, once however often it is set
            // up; OnDestroy takes the handler off.
            MapUI.current.OnNewLevelTriger -= OnNewLevel;
            MapUI.current.OnNewLevelTriger += OnNewLevel;
        }

    }

    void OnNewLevel(int level)
    {
        if (indexLevel != level)
            return;
        
        MapUI.lastCurrentLevel = level;

        MapUI.current.RePosByCurLevel(indexLevel, true);

        // The unlock is shown after Params.newLevelFxDelay, once the recentring has been started.
        ProcessDelay.Cell(ShowFxUnlock, Params.inst.newLevelFxDelay);

    }

    void ShowFxUnlock()
    {
        shane.SetActive(true);

        GameObject fxPrefab = GameController.assets.GetPrefab("NewLevelFx");
        GameObject fxObj = Instantiate(fxPrefab, transform, false);
        fxObj.transform.localPosition = Vector3.up * 45;

        // The effect object is removed after 4 seconds, whatever the animation length.
        Destroy(fxObj, 4);

        float animLength = 1.66f;

        // Lock animation
        Animator animLock = disabled.GetComponent<Animator>();
        if (animLock)
        {
            animLock.enabled = true;

            animLock.Play("unlock");
            // Updating with zero time enters the unlock state, so the length read next belongs to
            // it; without an Animator the 1.66 default is used.
            animLock.Update(0);

            animLength = animLock.GetCurrentAnimatorStateInfo(0).length;
        }

        ProcessDelay.Cell(OnCompleteFxUnlock, animLength);
    }

    void OnCompleteFxUnlock()
    {
        // Clicks are enabled only after the unlock animation, so the button cannot be selected
        // while it is still playing.
        enabledLevel = true;
        disabled.SetActive(false);
        current.SetActive(true);
    }


    public void OnClick()
    {
        if (enabledLevel)
        {
			MapUI.current.SelectLevel( indexLevel, transform);
            MapUI.current.taskPanel.Hide();
        }
    }


}

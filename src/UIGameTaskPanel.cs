/*
 * Lists the task rows for a level by cloning an inactive template row found under Container.
 * GenerateTaskItems rebuilds the list from GameTaskManager. OnShow re-initializes the existing
 * rows in place. OnHide hands a pending completed task to the map's new-level check unless
 * canNexLevelFx was cleared. Editor buttons rebuild the list for any level typed in.
 */
using UnityEngine;
using System.Collections.Generic;
using Fx;
using UnityEngine.UI;

public class UIGameTaskPanel : UIBasePanel {

	/// <summary>
	/// Reset to true on every show. A task row clears it to stop the new-level check on the next
	/// hide.
	/// </summary>
	public static bool canNexLevelFx = true;

	public Transform Container;
	private bool _isStarted;
    private UIGameTaskItem PrefabItem;

    [Header("Is Editor")]
    [SerializeField]
    private InputField editorInputLevel;

	public static UIGameTaskPanel inst{ get; private set; }
	protected override void Awake(){
		base.Awake();
		inst = this;

        // The template is searched including inactive objects and kept inactive, so Instantiate
        // yields inactive clones and the rebuild below never destroys it.
        PrefabItem = Container.GetComponentInChildren<UIGameTaskItem>( true );
        PrefabItem.gameObject.SetActive( false );
	}

	void Start(){
        GenerateTaskItems( GameSave.inst.currentLevel );

		_isStarted = true;
	}

    public void GenerateTaskItems( int currentLevel ){
        _GenerateTaskItems( GameTaskManager.inst.GetTaskList(currentLevel) );
    }
        
    private void _GenerateTaskItems(List<GameTaskManager.TaskData> listTask){
        // Only active rows are destroyed, which spares the inactive template. Destroy is deferred,
        // so the old rows stay until the end of the frame.
        foreach(Transform t in Container){
            if(t.gameObject.activeSelf && t.GetComponent<UIGameTaskItem>()){
                Destroy(t.gameObject);
            }
        }

        foreach(var td in listTask){
            var item = Instantiate(PrefabItem);
            item.Init(td);
            item.transform.SetParent(Container, false);
            // The row for the task that was just completed plays its completion animation.
            if(td == GameTaskManager.inst.taskComplete){
                item.CompleteAnim();
            }
        }
    }


	protected override void OnShow(){
		base.OnShow();
        canNexLevelFx = true;

        if(GameTaskManager.inst){
            GameTaskManager.inst.RefreshNotify();
        }

		if(TutorialMan.inst){
			TutorialMan.inst.Notify(TutorialMan.Event.ShowTasks);
		}
        // The template is inactive, so it is excluded here. Rows are re-initialized in order only
        // when their count matches the task list. Otherwise they are left as they are.
        if(_isStarted){
            var items = GetComponentsInChildren<UIGameTaskItem>();
            if(items.Length > 0){
                var data = GameTaskManager.inst.GetTaskList(GameSave.inst.currentLevel);
                if(data.Count == items.Length){
                    for( int i = 0; i < items.Length; ++i ){
                        var item = items[i];
                        item.Init( data[i] );
                    }
                }
            }
        }
	}

	protected override void OnHide(){
		base.OnHide();
		if(canNexLevelFx){
			CheckNewLevelByTaskComplete();
		}
	}


	/// <summary>
	/// taskComplete is cleared before the map check, so one completed task triggers CheckNewLevel
	/// only once.
	/// </summary>
	public static void CheckNewLevelByTaskComplete(){
		if(GameTaskManager.inst.taskComplete != null){
			GameTaskManager.inst.taskComplete =  null;
			MapUI.current.CheckNewLevel();
		}
	}

    ///////////////////////////////////////////////////////////
    //							EDITOR METHODS				// 
    ///////////////////////////////////////////////////////////
	public void OnEndIditInputLevel(string text){
        // Throws on non-numeric text. The value is a 1-based level clamped to 1..countLevels and
        // written back to the field. For example, 0 becomes 1. The list is then built for the
        // 0-based level n - 1.
        int n = int.Parse(text);
        n = Mathf.Clamp(n, 1, LevelManager.inst.countLevels);

		editorInputLevel.text = n.ToString();

        _GenerateTaskItems(GameTaskManager.inst.EditorGetTaskList(n - 1));
	}

    /// <summary>
    /// Steps go through the same clamp, so moving below 1 or past the last level stays at the
    /// limit.
    /// </summary>
    public void EditorNextLevel(){
        OnEndIditInputLevel( (int.Parse(editorInputLevel.text) + 1).ToString() );
    }

    public void EditorPrevLevel(){
        OnEndIditInputLevel( (int.Parse(editorInputLevel.text) - 1).ToString() );
    }
}

using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen: up while a scene starts, it goes once the scene runs; LoadScene raises OnStartLoadScene (the music fades out) and loads the scene once the fade
/// (Params.fadingSoundTimeFx) is over.
/// </summary>
public class UILoadingPanel : UIBasePanel
{
	public static UILoadingPanel inst { get; private set; }

	public UnityEvent OnStartLoadScene;

	protected override void Awake()
	{
		base.Awake();
		inst = this;
	}

	void Start()
	{
		Hide();
	}

	public void LoadScene(string sceneName)
	{
		Debug.Log("UILoadingPanel: loading " + sceneName);
		Show();
		OnStartLoadScene.Invoke();
		StartCoroutine(Load(sceneName));
	}

	IEnumerator Load(string sceneName)
	{
		yield return new WaitForSeconds(Params.inst.fadingSoundTimeFx);
		SceneManager.LoadScene(sceneName);
	}
}

/*
 * Each frame, writes the time left on the Text beside it. It shows the unlimited-life countdown
 * when that is active, otherwise the time to the next life, or the localized "full".
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGotLifeTime : MonoBehaviour {

	private Text target;
	
	void Start () {
		target = GetComponent<Text>();
	}
	
	void LateUpdate () {
		if(GameSave.inst.IsUnlimitLife()){
			// The unlimited-life timer reads as the next-life one: 1 h 5 min shows as 1:05:00.
			var dt = GameSave.inst.unlimTimeLife - GameController.timeNow;
			target.text = msToTime((int)dt.TotalMilliseconds);
		}else{
			// A timeNextLife of zero or less means no life is being restored.
			if(GameSave.inst.timeNextLife > 0){
				int ms = (int)(GameSave.inst.timeNextLife - GameSave.GetRealTime());
				target.text = msToTime(ms);
			}else{
				target.text = Localization.GetText("full");
			}
		}
	}


	/// <summary>
	/// Turns milliseconds into m:ss with two-digit fields, adding hours only when above zero. For
	/// example, 65000 gives "01:05" and 3725000 gives "1:02:05". Hours wrap at 24.
	/// </summary>
	public static string msToTime(int duration)
	{
	    int seconds = (duration / 1000) % 60 ;
	    int minutes = (duration / (1000*60)) % 60;
	    int hours   = (duration / (1000*60*60)) % 24;
	    
		if(hours > 0){
			return string.Format("{0}:{1:d2}:{2:d2}", hours, minutes,seconds);	
		}
	    return string.Format("{0:d2}:{1:d2}",minutes, seconds);
	}
}

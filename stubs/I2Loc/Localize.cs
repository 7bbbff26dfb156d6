// Stand-in for I2 Localization's Localize component: shows its Term's translation in the Text beside it,
// when enabled and whenever Term is set.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		[SerializeField]
		string mTerm = "";

		public string Term
		{
			get { return mTerm; }
			set
			{
				mTerm = value;
				OnLocalize();
			}
		}

		void OnEnable()
		{
			OnLocalize();
		}

		public void OnLocalize()
		{
			var text = GetComponent<Text>();
			if (text != null && enabled && !string.IsNullOrEmpty(mTerm))
				text.text = LocalizationManager.GetTermTranslation(mTerm);
		}
	}
}

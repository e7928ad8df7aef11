using UnityEngine;

namespace Renvanex
{
	public class StateLabel : MonoBehaviour
	{
		public UILabel uiLabel;

		public TweenAlpha labelAlpha;
		public TweenPosition labelPosition;

		/// <summary>
		/// Shows the warning text and plays the alpha and position tweens.
		/// </summary>
		public void Setting(string warningText)
		{
			uiLabel.text = warningText;
			labelAlpha.PlayForward();
			labelPosition.PlayForward();
		}
	}
}

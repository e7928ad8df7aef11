using UnityEngine;

namespace Renvanex
{
	public class StateLabel : MonoBehaviour
	{
		public UILabel uiLabel;

		public TweenAlpha labelAlpha;
		public TweenPosition labelPosition;

		/// <summary>
		/// Only the alpha and position tweens are played; the label shows whatever text uiLabel
		/// already holds.
		/// </summary>
		public void Setting(string warningText)
		{
			labelAlpha.PlayForward();
			labelPosition.PlayForward();
		}
	}
}

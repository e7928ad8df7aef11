/*
 * Holds references to the confirm and check popup managers; Start does nothing.
 */
using UnityEngine;

namespace Renvanex
{
	public class ConfirmTest : MonoBehaviour
	{
		public ConfirmPopupManager confirmPopupManger;
		public CheckPopupManager checkPopupManager;

		void Start ()
		{
			
		}
		

	}
}

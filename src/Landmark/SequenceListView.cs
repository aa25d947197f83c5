/*
 * Scene references for the sequence list: its scroll rect and both cell view templates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Landmark
{
	public class SequenceListView : MonoBehaviour
	{
		public ScrollRect ScrollRect;
		public DotSequenceView DotSequenceView;
		public LevelSequenceView LevelSequenceView;
	}
}

/*
 * A component with no members, so adding it changes no behaviour by itself.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
	public class DontOverrideCanvasSorting : MonoBehaviour
	{
		
	}
}

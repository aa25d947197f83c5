/*
 * Holds the image component of a single journal photo.
 */
using UnityEngine;

public class JournalPhotoView : MonoBehaviour
{
	public UnityEngine.UI.Image Image;
}

/*
 * References to the character and background photos, and the spinner shown while they load.
 */
using UnityEngine;

public class JournalPhotosView : MonoBehaviour
{
    public JournalPhotoView CharacterPhoto;

    public JournalPhotoView BackgroundPhoto;

    public GameObject Spinner;
}

/*
 * Drives one journal photo's image. Hide drops its alpha to zero instantly, Show fades it back in
 * over half a second, and SetSprite swaps the picture without touching alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class JournalPhotoController
{
    private const float FadeInDuration = 0.5f;

    private readonly JournalPhotoView view;

    public JournalPhotoController(JournalPhotoView view)
    {
        this.view = view;
    }

    public void Hide()
    {
        view.Image.CrossFadeAlpha(0, 0, false);
    }

    public void Show()
    {
        view.Image.CrossFadeAlpha(1, FadeInDuration, false);
    }

    public void SetSprite(Sprite sprite)
    {
        view.Image.sprite = sprite;
    }
}

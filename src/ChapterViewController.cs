/*
 * Drives one chapter slot. It shows a chapter number and a progress fill, and switches between
 * hidden, locked, active and mastered looks through the canvas group alpha and two Animator bools.
 * Clicks are forwarded to the listener with the stored chapter number, so SetChapter should run
 * before a click. Dispose strips the button's listeners.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;

public class ChapterViewController : IDisposable
{
    private readonly ChapterView view;
    private readonly Color progressColor;
    
    private Action<int> onChapterPressed;
    private int chapter;
            
    /// <summary>
    /// The parameter hashes are computed once per instance, so SetBool calls skip the string
    /// lookup.
    /// </summary>
    private readonly int chapterUnlockedParameter = Animator.StringToHash("unlocked");
    private readonly int chapterMasteredParameter = Animator.StringToHash("mastered");
	
    public ChapterViewController(ChapterView view, Color progressColor)
    {
        this.view = view;
        this.progressColor = progressColor;
    }
	
    public void SetChapter(int chapter)
    {
        this.chapter = chapter;
        view.Text.text = chapter.ToString();
    }

    public void SetChapterProgress(float progress)
    {
        view.ProgressBar.fillAmount = progress;
    }

    public void SetListener(Action<int> onChapterPressed)
    {
        // Clearing first keeps repeated SetListener calls from stacking handlers, so a click
        // reaches only the latest callback.
        view.Button.onClick.RemoveAllListeners();
        this.onChapterPressed = onChapterPressed;
        view.Button.onClick.AddListener(OnChapterButtonClicked);
    }

    public void ShowDisabled()
    {
        view.CanvasGroup.alpha = 0f;
    }

    public void ShowChapterLocked()
    {
        view.CanvasGroup.alpha = 1f;
        view.Animator.SetBool(chapterUnlockedParameter, false);
        view.Animator.SetBool(chapterMasteredParameter, false);
    }

    public void ShowChapterActive()
    {
        view.CanvasGroup.alpha = 1f;
        // Only the active look applies the progress color to the bar.
        view.ProgressBar.color = progressColor;
        view.Animator.SetBool(chapterUnlockedParameter, true);
        view.Animator.SetBool(chapterMasteredParameter, false);
    }

    public void ShowChapterMastered()
    {
        view.CanvasGroup.alpha = 1f;
        view.Animator.SetBool(chapterUnlockedParameter, true);
        view.Animator.SetBool(chapterMasteredParameter, true);
    }

    private void OnChapterButtonClicked()
    {
        onChapterPressed.SafeInvoke(chapter);
    }

    public void Dispose()
    {
        view.Button.onClick.RemoveAllListeners();
    }
}

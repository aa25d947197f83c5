using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Coroutines;
using static Alsanor.Adv5.Core.AwaitConstants;
using static Alsanor.Adv5.Core.DOTweenExtensions;
using static Alsanor.Adv5.Core.ComponentExtensions;
using static Alsanor.Adv5.Core.CoroutinesExtension;
using static Alsanor.Adv5.Core.ScrollRectExtensions;
using static Alsanor.Coroutines.Coroutines;

public class HighScoreTestScript : MonoBehaviour {
    public Transform EntryPrefab;
    private List<HighScoreTestElement> elements = new List<HighScoreTestElement>();

    public ScrollRect ScrollRect;
    public int Entries = 42;
    public int MeOld = 17;
    public int MeNew = 4;

    private int myIndex;
    
	void Start () {

		EntryPrefab.gameObject.SetActive(false);

	    for (var i = 0; i < Entries; i++) {
	        var name = (i + 1).ToString();
	        var instance = EntryPrefab.CloneInHierarchy(true);
	        instance.name = name;
	        var entry = instance.GetComponentInChildren<HighScoreTestElement>();
	        entry.Rank.text = name;
	        elements.Add(entry);
	    }

	    myIndex = Mathf.Clamp(MeOld - 1, 0, elements.Count - 1);
	    var me = elements[myIndex];
	    ScrollRect.CenterObject(me.transform.parent);
	    me.SetMeUp();

	    Coroutines.ContinueWith(Coroutines.Yield(WaitTwoSeconds), () => TakeOverAnimationSequence(MeOld-MeNew, 1, Ease.InOutSine)).StartAndCatch();

    }

    IEnumerator TakeOverAnimationSequence(int count, float time, Ease ease = Ease.Unset) {

        time = Mathf.Max(time, 0.1f * count);
        SortElementUp(count);
        var bottleNeckSequence = DOTween.Sequence();
        for (var i = 0; i < count; i++) {
            bottleNeckSequence.Append(
                elements[myIndex + count - i].transform.DOLocalMoveY(0, time / count, false).SetEase(Ease.InOutSine));
        }
        bottleNeckSequence.SetEase(ease);

        var countSequence = DOTween.Sequence();
        var countUpTime = (time + 0.5f);
        countSequence.Append(elements[myIndex].transform.DOScale(1.3f, countUpTime * 0.7f));
        countSequence.Append(elements[myIndex].transform.DOScale(1.0f, countUpTime * 0.3f));
        countSequence.SetEase(Ease.InOutQuad);

        var finalSequence = DOTween.Sequence();
        finalSequence.Insert(0,countSequence);
        finalSequence.Insert(0.2f, elements[myIndex].transform.DOLocalMoveY(0, time, false).SetEase(ease));
        finalSequence.Insert(0.2f, bottleNeckSequence);
        finalSequence.InsertCallback(0.2f, () => ScrollRect.CenterObject(elements[myIndex].transform.parent, time, ease: ease).Start());

        return finalSequence.Await();
    }

    void SortElementUp(int count) {
        var me = elements[myIndex];
        elements.RemoveAt(myIndex);
        myIndex -= count;
        elements.Insert(myIndex, me);
        var aboveParent = elements[myIndex].transform.parent;
        elements[myIndex].transform.SetParent(elements[myIndex + 1].transform.parent);
        for (var i = 0; i < count; i++) {
            var oldParent = elements[myIndex + count - i].transform.parent;
            elements[myIndex + count - i].transform.SetParent(aboveParent, true);
            aboveParent = oldParent;
        }
    }
}

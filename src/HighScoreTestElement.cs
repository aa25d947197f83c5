// The game's entry of its high-score list test scene: a rank text, and a highlight shown on the player's own entry.
using UnityEngine;
using UnityEngine.UI;

public class HighScoreTestElement : MonoBehaviour
{
    public Text Rank;
    public GameObject MeHighlight;

    public void SetMeUp()
    {
        MeHighlight.SetActive(true);
    }
}

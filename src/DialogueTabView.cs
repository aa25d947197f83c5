/*
 * Holds references to a dialogue tab's text label and its animator.
 */
using TMPro;
using UnityEngine;

public class DialogueTabView : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public Animator Animator;
}

/*
 * Holds the scene references the multiple-choice controller uses: the answer button views in
 * answer order and the overlay shown after a wrong answer.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureUIMultipleChoiceRoot : SceneRoot<AdventureUIMultipleChoiceRoot, AdventureUIMultipleChoiceController>
    {
        public List<MultipleChoiceButtonView> AnswerButtons;
        public GameObject WrongAnswerScreenOverlay;
    }
}

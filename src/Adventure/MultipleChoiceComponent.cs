/*
 * Holds the data for one multiple-choice question, taken from its node when AdventureSceneConfig
 * builds the component.
 */
using System.Collections.Generic;

using UnityEngine;

using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Adventure
{
    public class MultipleChoiceComponent : AdventureComponent
    {
        public string Question { get; private set; }
        public List<string> Answers { get; private set; }
        public AnswerIndex CorrectAnswer { get; private set; }
        public int EnergyPerIncorrectAnswer { get; private set; }

        public enum AnswerIndex
        {
            /// <summary>
            /// A, B and C equal the indices 0 to 2, and NotSet is -1, outside that range.
            /// </summary>
            NotSet = -1, A = 0, B = 1, C = 2
        }

        public MultipleChoiceComponent(MultipleChoiceNode node)
        {
            Question = node.Question;
            Answers = node.Answers;
            CorrectAnswer = node.CorrectAnswer;
            EnergyPerIncorrectAnswer = node.EnergyPerIncorrectAnswer;
        }
    }
}

using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Adventure
{
    /// <summary>
    /// Question node with an answer list, a correct-answer index that starts as NotSet, and an
    /// energy cost per wrong answer that defaults to 1. Its connection limits are sealed as
    /// unlimited, and it may lead only to CommandNodes.
    /// </summary>
    [Name("Multiple Choice")]
    [Category("Adventure5")]
    [Description("One question, 3 answers.")]
    public class MultipleChoiceNode : AdventureNode
    {
        public string Question = string.Empty;
        public List<string> Answers = new List<string>();
        public MultipleChoiceComponent.AnswerIndex CorrectAnswer = MultipleChoiceComponent.AnswerIndex.NotSet;
        /// <summary>
        /// Defaults to 1 unless changed on the node.
        /// </summary>
        public int EnergyPerIncorrectAnswer = 1;
        public override sealed int maxInConnections
        {
            get { return -1; }
        }

        public override sealed int maxOutConnections
        {
            get { return -1; }
        }

        protected override List<Type> outConnectionTargetTypes { get { return new List<Type> { typeof(CommandNode) }; } }
    }
}

/*
 * Asset holding the list of puzzle templates, creatable from the asset menu under the default file
 * name puzzle_template_library.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Puzzle
{
    [CreateAssetMenu(menuName = "June's Journey/Puzzle Template Library", fileName = "puzzle_template_library")]
    public class PuzzleTemplateLibrary : ScriptableObject
    {
        public List<PuzzleTemplate> Templates = new List<PuzzleTemplate>();
    }
}

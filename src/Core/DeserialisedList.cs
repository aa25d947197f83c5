/*
 * A [Serializable] holder whose private List<T> field Unity serializes and callers read or replace
 * through Items.
 */
using System.Collections.Generic;
using UnityEngine;
               
namespace Alsanor.Adv5.Core
{
    [System.Serializable]
    public class DeserialisedList<T>
    {
        [SerializeField]
        private List<T> items;

        public DeserialisedList()
        {
        }

        public List<T> Items
        {
            get { return items; }
            set { items = value; }
        }
    }
}

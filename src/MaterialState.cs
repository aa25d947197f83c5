/*
 * One material entry, made of an id and an amount; each is held in a JsonIgnore field and exposed
 * through a setter that calls Assert.InWriteMode first.
 */
namespace Alsanor.Adv5
{
    using Core;
    using Newtonsoft.Json;

    public class MaterialState
    {
        [JsonIgnore]
        private string id;

        [JsonIgnore]
        private int amount;

        public MaterialState()
        {
        }

        [JsonIgnore]
        public string Id
        {
            get => id;
            set
            {
                Assert.InWriteMode();
                id = value;
            }
        }

        [JsonIgnore]
        public int Amount
        {
            get => amount;
            set
            {
                Assert.InWriteMode();
                amount = value;
            }
        }
    }
}

/*
 * Resource type and amount carried by a doober. The constructor that takes only a type starts the
 * amount at zero.
 */
namespace Alsanor.Adv5.Core
{
    public struct DooberResource
    {
        public int Amount;
        public ResourceType Type;

        public DooberResource(ResourceType type)
        {
            Type = type;
            Amount = 0;
        }
    }
}

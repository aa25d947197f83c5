// The game's combine-pickups component: marks two pickups combining into a result; the wiring lives in the pickups
// (SetCombinableResult) and the result's complete commands.
namespace Alsanor.Adv5.Adventure
{
    public class CombinePickupsComponent : AdventureComponent
    {
    }
}

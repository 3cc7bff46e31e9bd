// Stand-in for the game's KnifeItem: the kitchen knife, a grabbable item.
public class KnifeItem : GrabbableObject
{
}

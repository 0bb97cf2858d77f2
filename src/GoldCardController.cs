using CardLibrary;

/// <summary>
/// A card of a golden hand: it is dealt face down and turned over to show its golden face.
/// </summary>
public class GoldCardController : CardController
{
	public void Reveal()
	{
		if (Card.CurrentState != CardState.FaceUp)
		{
			Flip();
		}
	}
}

// Stand-in for NGUI's UIBasicSprite: the sprite's flip.
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Vertically }

	public Flip flip = Flip.Nothing;
}

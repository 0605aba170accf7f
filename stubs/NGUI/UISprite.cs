// Stand-in for NGUI's UISprite: the name of the atlas sprite it shows.
public class UISprite : UIBasicSprite
{
	public string spriteName;
}

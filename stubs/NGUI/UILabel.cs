// Stand-in for NGUI's UILabel: the text it shows (with NGUI's [RRGGBB]..[-] colour tags left in).
public class UILabel : UIWidget
{
	public string text = string.Empty;
}

// Stand-in for uniSWF (pumpkin.text.TextField): a text field. It derives from MovieClip here, so the blank
// children that symbols make on demand serve both `as MovieClip` and `as TextField`.
using pumpkin.display;

namespace pumpkin.text
{
	public class TextField : MovieClip
	{
		public string text = "";

		internal TextField(string name) : base(name)
		{
		}
	}
}

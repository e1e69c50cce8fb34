using Mogre;

namespace LanvoRio.SmallTactics.Visual
{
	/// <summary>
	/// A line of text in the scene, written with an Ogre font at a character height and colour,
	/// aligned to its scene node.
	/// </summary>
	public class MovableText : MovableObject
	{
		public enum HorizontalAlignment
		{
			H_LEFT
		}

		public enum VerticalAlignment
		{
			V_ABOVE
		}

		public MovableText( string name, string caption, string fontName )
			: base( name )
		{
			Caption = caption;
			FontName = fontName;
		}

		public override string MovableType
		{
			get { return "MovableText"; }
		}

		public string Caption { get; set; }

		public string FontName { get; set; }

		public uint CharacterHeight { get; set; }

		public ColourValue Color { get; set; }

		/// <summary>Raises the text above its node by this much.</summary>
		public float AdditionalHeight { get; set; }

		public void SetTextAlignment( HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment )
		{
		}
	}
}

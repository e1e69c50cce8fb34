/*
 * Shows a full-screen loading image with one line of centred status text on an overlay. Start must
 * run before SetText or Finish, because it stores the window and finds or builds the overlay and
 * text element they use. The overlay is built once and found by name on later calls. Finish only
 * hides it, so repeated Start and Finish cycles reuse the same elements.
 */
using System.Collections.Generic;
using Mogre;

namespace IxmeRen
{
	public class LoadingScreen
	{
		protected Mogre.RenderWindow window;

		protected Mogre.Overlay loadOverlay;

		protected Mogre.OverlayElement loadingBarElement;
		protected Mogre.OverlayElement loadingDescriptionElement;
		protected Mogre.OverlayElement loadingCommentElement;
		
		private TextAreaOverlayElement textOverlay;

		
		public void Start( RenderWindow window )
		{
			this.window = window;

			// Have we loaded our overlays and resources yet?
			if ( ( loadOverlay = OverlayManager.Singleton.GetByName( "LoadOverlay/Overlay" ) ) == null )
			{
				// This is the first time we've been called.
				// Set up all our overlays and resources.
				loadOverlay = OverlayManager.Singleton.Create( "LoadOverlay/Overlay" );

				loadOverlay.ZOrder = 550;

				OverlayContainer loadPanel =
					(OverlayContainer)OverlayManager.Singleton.CreateOverlayElement( "Panel", "LoadOverlay" );
				loadPanel.MetricsMode = GuiMetricsMode.GMM_RELATIVE;
				loadPanel.SetPosition( 0, 0 );
				loadPanel.SetDimensions( 1, 1 );
				// Any leftover material with this name is removed first, so the Create call below
				// gets a free name.
				if ( MaterialManager.Singleton.GetByName( "LoadOverlay_Material" ) != null )
					MaterialManager.Singleton.Remove( "LoadOverlay_Material" );
				TextureManager.Singleton.Load( "loading.jpg",
                    ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME,
					TextureType.TEX_TYPE_2D, 0 );
				MaterialPtr overlayMat =
					(MaterialPtr)MaterialManager.Singleton.Create( "LoadOverlay_Material",
                    ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME );
				overlayMat.GetTechnique( 0 ).GetPass( 0 ).CreateTextureUnitState( "loading.jpg" );
				overlayMat.GetTechnique( 0 ).GetPass( 0 ).LightingEnabled = false;
				overlayMat.GetTechnique( 0 ).GetPass( 0 ).SetSceneBlending( SceneBlendType.SBT_TRANSPARENT_ALPHA );
				overlayMat.GetTechnique( 0 ).GetPass( 0 ).DepthCheckEnabled = false;
				loadPanel.MaterialName = overlayMat.Name;

				OverlayContainer textContainer =
					(OverlayContainer)OverlayManager.Singleton.CreateOverlayElement( "Panel",
					"LoadOverlay_TextContainer" );
				textContainer.MetricsMode = GuiMetricsMode.GMM_RELATIVE;
				// With relative metrics the text band spans the full width between 90% and 95% of
				// the screen height, near the bottom.
				textContainer.SetPosition( 0.0f, 0.9f );
				textContainer.SetDimensions( 1.0f, 0.05f );

				loadPanel.AddChild( textContainer );

				textOverlay = (TextAreaOverlayElement)OverlayManager.Singleton.CreateOverlayElement( 
					"TextArea", "LoadOverlay/Text" );
				textContainer.AddChild( textOverlay );
				textOverlay.MetricsMode = GuiMetricsMode.GMM_PIXELS;
				textOverlay.SetPosition( 0.0f, 0.0f );
				textOverlay.Caption = "Loading";
				textOverlay.SetAlignment( TextAreaOverlayElement.Alignment.Center );
				textOverlay.VerticalAlignment = GuiVerticalAlignment.GVA_CENTER;
				textOverlay.HorizontalAlignment = GuiHorizontalAlignment.GHA_CENTER;
				// Scales a 32-pixel font meant for a 600-pixel-high screen to the real viewport;
				// e.g. 32 * 1080 / 600 = 57.6 pixels.
				textOverlay.CharHeight = 32f * window.GetViewport( 0 ).ActualHeight / 600f;
				textOverlay.FontName = "Bullpen";
				textOverlay.ColourBottom = new ColourValue( 0.1f, 0.1f, 0.1f );
				textOverlay.ColourTop = new ColourValue( 0.1f, 0.1f, 0.1f);

				loadOverlay.Add2D( loadPanel );
			}
			else
			{
                textOverlay = (TextAreaOverlayElement)OverlayManager.Singleton.GetOverlayElement("LoadOverlay/Text");
			}

			loadOverlay.Show();
			// Renders a frame straight away, so the screen appears without waiting for the render
			// loop; SetText does the same after each caption change.
			window.Update();
		}

		public void SetText(string text)
		{
			CEDebug.WriteLine(text);

			textOverlay.Caption = text;
			
			window.Update();
		}

		public void Finish()
		{
			loadOverlay.Hide();
		}

    }
}

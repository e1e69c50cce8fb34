/*
 * Shows the credits picture as a full-window overlay panel, then polls input on the root's frame
 * loop. Enter loads the texture, builds the material and overlay, and subscribes
 * mRoot_FrameStarted. That handler captures keyboard and mouse each frame and asks for MenuState
 * once a short wait has passed. Exit unsubscribes and destroys the panel, overlay and material, so
 * every Enter must be matched by one Exit.
 */
using Mogre;
using IxmeRen;
using IxmeRen.States;

namespace Valvozo
{
    /// <summary>
    /// Shows the credits picture over the whole window; a click or Esc goes back to the menu.
    /// </summary>
    public class CreditsState : State
    {
        private const string creditsImage = "credits.png";

        private EngineApp rootApp;
        private Overlay overlay;
        private OverlayContainer panel;
        private float inputWait;

        public CreditsState(EngineApp rootApp)
            : base("CreditsState")
        {
            this.rootApp = rootApp;
        }

        public override void Enter()
        {
            TextureManager.Singleton.Load(creditsImage, "Valvozo", TextureType.TEX_TYPE_2D, 0);
            MaterialPtr material = MaterialManager.Singleton.Create("Credits_RenderTextureMaterial", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME);
            material.GetTechnique(0).GetPass(0).CreateTextureUnitState(creditsImage);
            material.GetTechnique(0).GetPass(0).LightingEnabled = false;
            // With no lighting and no depth test, the picture shows at full colour over whatever
            // the scene drew.
            material.GetTechnique(0).GetPass(0).DepthCheckEnabled = false;

            panel = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "Credits");
            panel.MetricsMode = GuiMetricsMode.GMM_RELATIVE;
            panel.SetPosition(0, 0);
            panel.SetDimensions(1, 1);
            panel.MaterialName = material.Name;
            overlay = OverlayManager.Singleton.Create("Credits/Overlay");
            overlay.ZOrder = 600;
            overlay.Add2D(panel);
            overlay.Show();

            // The click or key that opened the credits must not close them at once.
            inputWait = 0.5f;
            // Clearing the mouse state drops the press that opened this screen, so it is not read
            // here as a click.
            rootApp.inputMouse.MouseState.Clear();
            rootApp.mRoot.FrameStarted += mRoot_FrameStarted;
        }

        private bool mRoot_FrameStarted(FrameEvent evt)
        {
            rootApp.inputKeyboard.Capture();
            rootApp.inputMouse.Capture();
            // For example, with 0.5 s to wait and frames of 0.2 s, input first counts on the third
            // frame, when the wait reaches -0.1.
            inputWait -= evt.timeSinceLastFrame;
            if (inputWait < 0 && (rootApp.inputKeyboard.IsKeyDown(MOIS.KeyCode.KC_ESCAPE)
                || rootApp.inputMouse.MouseState.ButtonDown(MOIS.MouseButtonID.MB_Left)))
            {
                ChangeState("MenuState");
            }
            // Returning true keeps the render loop running.
            return true;
        }

        public override void Exit()
        {
            // Unsubscribing first keeps the handler from running after the overlay is destroyed.
            rootApp.mRoot.FrameStarted -= mRoot_FrameStarted;
            overlay.Hide();
            OverlayManager.Singleton.DestroyOverlayElement(panel);
            OverlayManager.Singleton.Destroy(overlay);
            MaterialManager.Singleton.Remove("Credits_RenderTextureMaterial");
        }

        public override void Resume()
        {
        }

        public override void Init()
        {
        }
    }
}

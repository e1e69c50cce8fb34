/*
 * Shows a textured cursor as a panel in its own overlay and positions it in relative screen units.
 * The constructor loads the texture, builds an unlit, alpha-blended material with depth checking
 * off, and adds a panel using it to an overlay at z-order 650. UpdatePosition divides by the
 * window size stored by SetWindowDimensions, so that call comes first. Dispose destroys the panel
 * and overlay and removes the material and texture from their managers.
 */
using System.Collections.Generic;
using Mogre;

namespace IxmeRen
{
    /// <summary>
    /// Mouse Cursor Test
    /// </summary>
    public class MouseCursor
    {
        private Overlay mGuiOverlay;
        private OverlayContainer mCursorContainer;
        private TexturePtr mTexture;
        private MaterialPtr mMaterial;
        private int mWindowWidth;
        private int mWindowHeight;

        private int cursorSize;

        public MouseCursor(string filename, int cursorSize)
        {
            this.cursorSize = cursorSize;
            mTexture =
              TextureManager.Singleton.Load(filename, "General", TextureType.TEX_TYPE_2D, 0);

            mMaterial = (MaterialPtr)MaterialManager.Singleton.Create("MouseCursor/default", "General");
            mMaterial.GetTechnique((ushort)0).GetPass((ushort)0).CreateTextureUnitState(filename);
            mMaterial.GetTechnique((ushort)0).GetPass((ushort)0).LightingEnabled = false;

            mMaterial.GetTechnique((ushort)0).GetPass((ushort)0).SetSceneBlending(SceneBlendType.SBT_TRANSPARENT_ALPHA);
            mMaterial.GetTechnique((ushort)0).GetPass((ushort)0).DepthCheckEnabled = false;

            mCursorContainer = (OverlayContainer)OverlayManager.Singleton.CreateOverlayElement("Panel", "MouseCursor");
            mCursorContainer.MaterialName = mMaterial.Name;
            mCursorContainer.MetricsMode = Mogre.GuiMetricsMode.GMM_RELATIVE;
            mCursorContainer.Show();

            mGuiOverlay = OverlayManager.Singleton.Create("MouseCursor");
            mGuiOverlay.ZOrder = 650;
            mGuiOverlay.Add2D(mCursorContainer);
            mGuiOverlay.Show();
        }

        public void Dispose()
        {
            OverlayManager.Singleton.DestroyOverlayElement(mCursorContainer);
            OverlayManager.Singleton.Destroy(mGuiOverlay);
            MaterialManager.Singleton.Remove(mMaterial.Name);
            TextureManager.Singleton.Remove(mTexture.Name);
            mTexture.Dispose();
            mMaterial.Dispose();
        }

        public void SetWindowDimensions(int width, int height)
        {
            // Non-positive sizes become 1 so the divisions below never divide by zero.
            mWindowWidth = width > 0 ? width : 1;
            mWindowHeight = height > 0 ? height : 1;

            // Relative metrics: a 32-pixel-wide texture on an 800-pixel window gives a width of
            // 0.04.
            mCursorContainer.Width = (float) (mTexture.Width) / (float) (mWindowWidth);
            mCursorContainer.Height = (float) (mTexture.Height) / (float) (mWindowHeight);
        }

        public void UpdatePosition(float x, float y)
        {
            // Subtracting half the texture size centres the image on the pointer; for x = 400, a
            // texture width of 32 and a window width of 800, xPos = (400 - 16) / 800 = 0.48.
            float xPos = (float)(x - (mTexture.Width/2))/(float)mWindowWidth;
            float yPos = (float)(y - (mTexture.Height/2))/(float)mWindowHeight;

            // Clamping keeps the panel's top-left corner within 0..1 of the window, so near the
            // right or bottom edge the image can still extend past it.
            mCursorContainer.SetPosition(Clamp(xPos, 0f, 1f), Clamp(yPos, 0f, 1f));
        }

        private float Clamp(float a, float min, float max)
        {
            if (a < min) return min;
            if (a > max) return max;
            return a;
        }

        public void Show()
        {
            mGuiOverlay.Show();
        }

        public void Hide()
        {
            mGuiOverlay.Hide();
        }
    }
}

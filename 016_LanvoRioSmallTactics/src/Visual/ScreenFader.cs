/*
 * Fades the screen by showing a full-screen overlay and setting its texture unit's alpha by hand
 * each frame. Initialize must run first: it enables alpha blending on the overlay material and
 * caches the texture unit state that BeginFading and Update set. A fade moves from Standby to
 * Fading to FadingCompleted, and only Reset returns it to Standby and hides the overlay.
 */
using System;
using Mogre;

namespace LanvoRio.SmallTactics.Visual
{
    public class ScreenFader
    {
        private const String ScreenFaderOverlayName = "Application/Overlays/FadeScreen";
        private const String ScreenFaderOverlayElementName = "Application/Elements/FadeScreen";
        
        private ScreenFaderState m_state;
        private float m_duration = 0.5f; // in second
        private float m_time;
        private ScreenFaderMode m_fadeMode = ScreenFaderMode.FadeOut;
        private TextureUnitState m_textureUnitState;
        
        public void Initialize()
        {
            MaterialPtr materialPtr = (MaterialPtr)MaterialManager.Singleton.GetByName(OverlayManager.Singleton.GetOverlayElement(ScreenFaderOverlayElementName).MaterialName);
            materialPtr.GetTechnique(0).GetPass(0).SetSceneBlending(SceneBlendType.SBT_TRANSPARENT_ALPHA);
            m_textureUnitState = materialPtr.GetTechnique(0).GetPass(0).GetTextureUnitState(0);
            
            Reset();
        }
        
        public void Reset()
        {
            m_state = ScreenFaderState.Standby;
            m_time = 0f;
            OverlayManager.Singleton.GetByName(ScreenFaderOverlayName).Hide();
        }
        
        public ScreenFaderState State
        {
            get { return m_state; }
        }
        
        public float Duration
        {
            get { return m_duration; }
            set { m_duration = value; }
        }
        
        public float Time
        {
            get { return m_time; }
        }
        
        public ScreenFaderMode Mode
        {
            get { return m_fadeMode; }
            set { m_fadeMode = value; }
        }
        
        /// <summary>
        /// Does nothing unless in Standby, so a completed fade must be Reset before it can run
        /// again.
        /// </summary>
        public void BeginFading()
        {
            if (m_state == ScreenFaderState.Standby)
            {
                m_state = ScreenFaderState.Fading;
                OverlayManager.Singleton.GetByName(ScreenFaderOverlayName).Show();
                // Fade-out starts fully transparent and fade-in fully opaque; LBX_SOURCE1 with a
                // manual source makes the given value the alpha.
                if (m_fadeMode == ScreenFaderMode.FadeOut)
                {
                    m_textureUnitState.SetAlphaOperation(LayerBlendOperationEx.LBX_SOURCE1, LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_CURRENT, 0f);
                }
                else
                {
                    m_textureUnitState.SetAlphaOperation(LayerBlendOperationEx.LBX_SOURCE1, LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_CURRENT, 1f);
                }
            }
        }
        
        public void Update(float delta)
        {
            if (m_state == ScreenFaderState.Fading)
            {
                m_time += delta;
                // Time is clamped so the final alpha lands exactly on 1 or 0: with duration 0.5
                // and steps of 0.2, time goes 0.2, 0.4, then 0.5 and completes.
                if (m_time >= m_duration)
                {
                    m_time = m_duration;
                    m_state = ScreenFaderState.FadingCompleted;
                }
                
                if (m_fadeMode == ScreenFaderMode.FadeOut)
                {
                    m_textureUnitState.SetAlphaOperation(LayerBlendOperationEx.LBX_SOURCE1, LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_CURRENT, m_time / m_duration);
                }
                else
                {
                    // Modes other than FadeOut run the alpha the other way, from 1 down to 0.
                    m_textureUnitState.SetAlphaOperation(LayerBlendOperationEx.LBX_SOURCE1, LayerBlendSource.LBS_MANUAL, LayerBlendSource.LBS_CURRENT, 1f - m_time / m_duration);
                }
            }
        }
    }
}

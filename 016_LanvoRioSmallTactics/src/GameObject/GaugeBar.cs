/*
 * Drives a horizontal gauge by resizing an existing overlay panel and cropping its texture to the
 * fraction Value / MaxValue. The constructor records the panel's original width and left edge,
 * each Value assignment redraws from them, and Terminate restores both.
 */
using Mogre;

namespace LanvoRio.SmallTactics.GameObject
{
    public class GaugeBar
    {
        private PanelOverlayElement m_elemBar;
        private float m_origElementWidth;
        private float m_origElementLeft;

        public GaugeBarDirection Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }
        private GaugeBarDirection m_direction = GaugeBarDirection.Right;

        private float m_maxValue = 100;
        private float m_value = 100;

        public GaugeBar(string elementName)
        {
            m_elemBar = (Mogre.PanelOverlayElement)OverlayManager.Singleton.GetOverlayElement(elementName);
            m_origElementWidth = m_elemBar.Width;
            m_origElementLeft = m_elemBar.Left;
        }

        private GaugeBar()
        {
        }

        public void Terminate()
        {
            m_elemBar.Width = m_origElementWidth;
            m_elemBar.Left = m_origElementLeft;
        }

        /// <summary>
        /// Setting MaxValue does not redraw; the new maximum shows on the next Value assignment.
        /// </summary>
        public float MaxValue
        {
            get { return m_maxValue; }
            set { m_maxValue = value; }
        }

        public float Value 
        {
            get { return m_value; }
            set { m_value = value;
                  UpdateBarVisual();
                }
        }

        /// <summary>
        /// MaxValue must be nonzero. With width 200, left 10 and 25 of 100, width becomes 50. Left
        /// moves the panel to 160, keeping its right edge at 210, and shows the texture's right
        /// quarter. Right keeps left at 10 and shows u 0 to 0.25.
        /// </summary>
        private void UpdateBarVisual()
        {
            m_elemBar.Width = m_origElementWidth * m_value / m_maxValue;

            switch (m_direction)
            {
                case GaugeBarDirection.Left:
                    m_elemBar.Left = m_origElementLeft + (1 - (m_value / m_maxValue)) * m_origElementWidth;
                    m_elemBar.SetUV(
                        1F - (m_value / m_maxValue), 0F,
                        1F, 1F);
                    break;

                case GaugeBarDirection.Right:
                    m_elemBar.SetUV(
                        0F, 0F,
                        m_value / m_maxValue, 1F);
                    break;

                default:
                    // DO NOTHING
                    break;
            }
        }
    }
}

/*
 * Drives one overlay panel, used as a selection rectangle, through static state. Initialize must
 * run first: it looks up the panel and stores the screen size. The properties then convert between
 * pixels and the panel's values, which are held as fractions of the screen. Show, Hide and
 * Terminate look up the whole overlay by name each time.
 */
using Mogre;

namespace LanvoRio.SmallTactics.UI
{
    public class SelectionRect
    {
          private const string m_overlayName = "Application/Overlays/StageScene/SelectionRect";
          private const string m_overlayPanelName = "Application/Elements/StageScene/SelectionRect";

        private static int m_screenWidth;
        private static int m_screenHeight;

        private static PanelOverlayElement m_panel;

        /// <summary>
        /// Example: with a screen width of 800, setting Left to 200 stores 0.25, and reading it
        /// gives (int)(0.25 * 800) = 200. Every getter truncates toward zero.
        /// </summary>
        public static int Left
        {
            get
            {
                return (int)(m_panel.Left * m_screenWidth);
            }
            set
            {
                m_panel.Left = (float)value / (float)m_screenWidth;
            }
        }

        public static int Top
        {
            get
            {
                return (int)(m_panel.Top * m_screenHeight);
            }
            set
            {
                m_panel.Top = (float)value / (float)m_screenHeight;
            }
        }

        public static int Width
        {
            get
            {
                return (int)(m_panel.Width * m_screenWidth);
            }
            set
            {
                m_panel.Width = (float)value / (float)m_screenWidth;
            }
        }

        public static int Height
        {
            get
            {
                return (int)(m_panel.Height * m_screenHeight);
            }
            set
            {
                m_panel.Height = (float)value / (float)m_screenHeight;
            }
        }

        public static void Initialize(int screenWidth, int screenHeight)
        {
            // The element is cast to a panel, so the named element must be one.
            m_panel = (PanelOverlayElement)(object)OverlayManager.Singleton.GetOverlayElement(m_overlayPanelName);
            
            // The stored width and height are divisors in every setter, so they must not be zero.
            m_screenWidth = screenWidth;
            m_screenHeight = screenHeight;
        }
        public static void Terminate()
        {
            Hide();
        }

        public static void Show()
        {
            OverlayManager.Singleton.GetByName(m_overlayName).Show();
        }

        public static void Hide()
        {
            OverlayManager.Singleton.GetByName(m_overlayName).Hide();
        }
    }
}

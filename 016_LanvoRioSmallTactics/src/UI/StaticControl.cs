/*
 * Wraps one overlay element as a mouse-aware control. IsHit converts the element's rectangle into
 * screen-relative coordinates, including alignment and parent offsets, and tests the mouse point
 * against it. It keeps the current and previous results so callers can compare them. The On*
 * methods raise the matching events with the overlay element as sender, and subclasses override
 * them to add behaviour; Show and Hide pass straight to the element.
 */
using System;
using Mogre;
using MOIS;
using log4net;
using LogManager = log4net.LogManager;
using System.Reflection;

namespace LanvoRio.SmallTactics.UI
{
    public class StaticControl
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        // Event
        public event MouseDownHandler MouseDown;
        public event MouseUpHandler MouseUp;
        public event MouseMoveHandler MouseMove;
        public event MouseEnterHandler MouseEnter;
        public event MouseLeaveHandler MouseLeave;
        
        protected OverlayElement m_overlayElement;
        public OverlayElement OverlayElement
        {
            get { return m_overlayElement; }
        }

        /// <summary>
        /// IsHit copies the current result into the previous one on each visible check, so the pair
        /// describes the last two checks.
        /// </summary>
        private bool m_currentHit;
        private bool m_previousHit;

        protected string m_overlayElementName = string.Empty;
        /// <summary>
        /// Looks up the element by name at construction; the protected constructor leaves the
        /// lookup to subclasses.
        /// </summary>
        public StaticControl(String overlayElementName)
        {
            m_overlayElementName = overlayElementName;
            m_overlayElement = OverlayManager.Singleton.GetOverlayElement(overlayElementName);
        }

        protected StaticControl()
        {}

        public virtual void Terminate()
        {}

        public bool CurrentHit
        {
            get { return m_currentHit; }
        }

        public bool PreviousHit
        {
            get { return m_previousHit; }
        }

        /// <summary>
        /// All rectangle values are brought to fractions of the screen (0 to 1) before comparison,
        /// since overlay elements may use relative or pixel metrics.
        /// </summary>
        protected internal bool IsHit(int screenWidth, int screenHeight, int x, int y)
        {
            if (m_overlayElement == null)
            {
                String message = "m_overlayElement==null";
                logger.Error(message);
                throw new Core.SmallTacticsExeption(message);
            }

            // A hidden element clears the previous hit and reports a miss without touching the
            // current hit.
            if (!m_overlayElement.IsVisible)
            {
                m_previousHit = false;
                return false;
            }

            m_previousHit = m_currentHit;

            float cutX, cutY, cutWidth, cutHeight;

            if (m_overlayElement.MetricsMode == GuiMetricsMode.GMM_RELATIVE)
            {
                cutX = m_overlayElement.Left;
                cutY = m_overlayElement.Top;
                cutWidth = m_overlayElement.Width;
                cutHeight = m_overlayElement.Height;
            }
            else
            {
                // Pixel metrics are scaled by screen size: Left 100 and Width 200 on an 800-pixel
                // screen become 0.125 and 0.25.
                cutX = m_overlayElement.Left / screenWidth;
                cutY = m_overlayElement.Top / screenHeight;
                cutWidth = m_overlayElement.Width / screenWidth;
                cutHeight = m_overlayElement.Height / screenHeight;
            }

            // With centre or right alignment, Left counts from the centre or right edge, so 0.5 or
            // 1 is added.
            if (m_overlayElement.HorizontalAlignment != GuiHorizontalAlignment.GHA_LEFT)
            {
                if (m_overlayElement.HorizontalAlignment == GuiHorizontalAlignment.GHA_CENTER)
                {
                    cutX += 0.5f;
                }
                else if (m_overlayElement.HorizontalAlignment == GuiHorizontalAlignment.GHA_RIGHT)
                {
                    cutX += 1f;
                }
            }

            if (m_overlayElement.VerticalAlignment != GuiVerticalAlignment.GVA_TOP)
            {
                if (m_overlayElement.VerticalAlignment == GuiVerticalAlignment.GVA_CENTER)
                {
                    cutY += 0.5f;
                }
                else if (m_overlayElement.VerticalAlignment == GuiVerticalAlignment.GVA_BOTTOM)
                {
                    cutY += 1f;
                }
            }

            OverlayContainer parent;
            // Each ancestor's position and alignment are added in the same way; only the
            // ancestors' offsets matter, not their sizes.
            for (parent = m_overlayElement.Parent; (parent != null); parent = parent.Parent)
            {
                if (parent.MetricsMode == GuiMetricsMode.GMM_RELATIVE)
                {
                    cutX += parent.Left;
                    cutY += parent.Top;
                }
                else
                {
                    cutX += parent.Left / screenWidth;
                    cutY += parent.Top / screenHeight;
                }

                if (parent.HorizontalAlignment != GuiHorizontalAlignment.GHA_LEFT)
                {
                    if (parent.HorizontalAlignment == GuiHorizontalAlignment.GHA_CENTER)
                    {
                        cutX += 0.5f;
                    }
                    else if (parent.HorizontalAlignment == GuiHorizontalAlignment.GHA_RIGHT)
                    {
                        cutX += 1f;
                    }
                }

                if (parent.VerticalAlignment != GuiVerticalAlignment.GVA_TOP)
                {
                    if (parent.VerticalAlignment == GuiVerticalAlignment.GVA_CENTER)
                    {
                        cutY += 0.5f;
                    }
                    else if (parent.VerticalAlignment == GuiVerticalAlignment.GVA_BOTTOM)
                    {
                        cutY += 1f;
                    }
                }
            }
            // The mouse position is made relative the same way.
            float oX = (float)x / (float)screenWidth;
            float oY = (float)y / (float)screenHeight;

            // Left and top edges are inclusive, right and bottom exclusive: with cutX 0.125 and
            // width 0.25, x 300 of 800 (0.375) misses.
            if (cutX <= oX && oX < cutX + cutWidth &&
                cutY <= oY && oY < cutY + cutHeight)
            {
                m_currentHit = true;
                return true;
            }

            m_currentHit = false;
            return false;
        }

        /// <summary>
        /// Raises MouseDown only when a handler is attached; an override that skips the base call
        /// stops the event.
        /// </summary>
        protected internal virtual void OnMouseDown(int x, int y, MouseButtonID buttonId)
        {
            if (MouseDown != null)
            {
                MouseDown(m_overlayElement, x, y, buttonId);
            }
        }

        protected internal virtual void OnMouseUp(int x, int y, MouseButtonID buttonId)
        {
            if (MouseUp != null)
            {
                MouseUp(m_overlayElement, x, y, buttonId);
            }
        }

        protected internal virtual void OnMouseMove(int x, int y)
        {
            if (MouseMove != null)
            {
                MouseMove(m_overlayElement, x, y);
            }
        }

        protected internal virtual void OnMouseEnter()
        {
            if (MouseEnter != null)
            {
                MouseEnter(m_overlayElement);
            }
        }

        protected internal virtual void OnMouseLeave()
        {
            if (MouseLeave != null)
            {
                MouseLeave(m_overlayElement);
            }
        }

        /// <summary>
        /// Show and Hide act on the overlay element directly; a hidden element makes IsHit report a
        /// miss.
        /// </summary>
        public void Show()
        {
            m_overlayElement.Show();
        }

        public void Hide()
        {
            m_overlayElement.Hide();
        }
    }
}

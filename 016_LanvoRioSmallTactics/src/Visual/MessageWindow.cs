/*
 * Drives an overlay message box with an open and close animation. Opening grows the frame
 * vertically from a tiny centred size, then horizontally, and then shows the caption, ten text
 * lines and, if enabled, the next arrow. Closing hides the contents, shrinks the width, then the
 * height, and hides the overlay. BeginShowing and BeginHiding only start a transition; UpdateFrame
 * must be called every frame with the elapsed time to move it forward. Element names are built
 * from a base name plus fixed suffixes, and two nested collections index the text elements /Text0
 * to /Text9.
 */
using System;
using System.Text;
using Mogre;

namespace LanvoRio.SmallTactics.Visual
{
    public class MessageWindow
    {
        public readonly TextElementNameCollection TextElementNames;

        public readonly TextCollection Texts;

        private enum AnimationState
        {
            GrowingVirtically,
            GrowingHorizontally,
            ShrinkingVirtically,
            ShrinkingHorizontally
        }

        public string OverlayName
        {
            get
            {
                return m_overlayName;
            }
        }

        public string FrameElementName
        {
            get
            {
                return m_baseElementName + "/Frame";
            }
        }

        public string CaptionElementName
        {
            get
            {
                return m_baseElementName + "/Caption";
            }
        }

        public string NextArrowElementName
        {
            get
            {
                return m_baseElementName + "/NextArrow";
            }
        }

        public MessageWindowState State
        {
            get
            {
                return m_state;
            }
        }

        /// <summary>
        /// Position is the window's top-left corner in overlay coordinates. Position and Size are
        /// only applied by BeginShowing and UpdateFrame, so changing them does not move a frame
        /// that is already fully shown.
        /// </summary>
        public Vector2 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public Vector2 Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public bool NextPromptVisible
        {
            // Checked only when opening finishes; changing it while the window is shown has no
            // effect until the next opening.
            get { return m_nextArrowVisible; }
            set { m_nextArrowVisible = value; }
        }

        public String Caption
        {
            get
            {
                return OverlayManager.Singleton.GetOverlayElement(CaptionElementName).Caption;
            }
            set
            {
                // Null or empty is stored as a single space.
                if (String.IsNullOrEmpty(value))
                    OverlayManager.Singleton.GetOverlayElement(CaptionElementName).Caption = " ";
                else
                    OverlayManager.Singleton.GetOverlayElement(CaptionElementName).Caption = value;
            }
        }

        public string Text
        {
            get
            {
                StringBuilder result = new StringBuilder();

                // The ten lines are joined with no separator, so line breaks are lost. Setting
                // "a\nb" and reading it back gives "ab" followed by eight spaces.
                for (int i = 0; i < 10; i++)
                {
                    result.Append(Texts[i]);
                }

                return result.ToString();
            }
            set
            {
                // "\r\n" is treated as a single line break before splitting on both characters.
                // Lines after the tenth are dropped.
                String[] result = value.Replace("\r\n", "\n").Split(m_delimiter);

                for (int i = 0; i < 10; i++)
                {
                    if (i < result.Length)
                        Texts[i] = result[i];
                    else
                        Texts[i] = " ";
                }
            }
        }

        private string m_overlayName = String.Empty;

        private string m_baseElementName = String.Empty;

        private MessageWindowState m_state = MessageWindowState.Hidden;

        private AnimationState m_animState;

        /// <summary>
        /// By default the top-left corner is the screen centre, so call CenterWindow to centre the
        /// window itself.
        /// </summary>
        private Vector2 m_position = new Vector2(0.5f, 0.5f);

        private Vector2 m_size = new Vector2(0.64f, 0.35f);

        /// <summary>
        /// The collapsed frame size: opening starts from it and closing ends at it.
        /// </summary>
        private Vector2 m_minSize = new Vector2(0.0075f, 0.01f);

        private bool m_nextArrowVisible = true;

        private char[] m_delimiter = new char[] { '\n', '\r' };

        /// <summary>
        /// The overlay named overlayName must already exist; it is hidden at once, so a new window
        /// starts in the Hidden state.
        /// </summary>
        public MessageWindow(string overlayName, string baseElementName)
        {
            m_overlayName = overlayName;
            m_baseElementName = baseElementName;
        

            OverlayManager.Singleton.GetByName(m_overlayName).Hide();

            m_state = MessageWindowState.Hidden;

            TextElementNames = new TextElementNameCollection(this);
            Texts = new TextCollection(this);
        }

        public void CenterWindow()
        {
            // Uses the current size, so set Size first. With the default 0.64×0.35 this gives a
            // position of (0.18, 0.325).
            m_position = new Vector2(0.5f - (m_size.x / 2), 0.5f - (m_size.y / 2));
        }

        /// <summary>
        /// Overlay units added per unit of delta. With the defaults, the vertical phase of opening
        /// takes (0.35 − 0.01) / 1.5 ≈ 0.23 delta units.
        /// </summary>
        private float m_virticallyGrowingRate = 1.5f;

        public float VirticallyGrowingRate
        {
            get { return m_virticallyGrowingRate; }
            set { m_virticallyGrowingRate = value; }
        }

        /// <summary>
        /// With the defaults, the horizontal phase takes (0.64 − 0.0075) / 1.5 ≈ 0.42 delta units.
        /// </summary>
        private float m_horizontallyGrowingRate = 1.5f;

        public float HorizontallyGrowingRate
        {
            get { return m_horizontallyGrowingRate; }
            set { m_horizontallyGrowingRate = value; }
        }

        private Vector2 WindowCenterPosition
        {
            get
            {
                // The frame is re-centred on this point after every size change, so it grows and
                // shrinks around the window's centre.
                return new Vector2(m_position.x + (m_size.x / 2), m_position.y + (m_size.y / 2));
            }
        }

        public void BeginShowing()
        {
            // Only a Hidden window can start opening; a call while opening, shown or closing does
            // nothing.
            if (m_state == MessageWindowState.Hidden)
            {
                m_state = MessageWindowState.Showing;

                m_animState = AnimationState.GrowingVirtically;

                OverlayElement frameElement = OverlayManager.Singleton.GetOverlayElement(FrameElementName);

                // The frame is reset to its minimum size each time, so a window hidden halfway
                // through an animation still opens from the collapsed size.
                frameElement.Width = m_minSize.x;
                frameElement.Height = m_minSize.y;

                Vector2 centerPos = WindowCenterPosition;

                frameElement.Left = centerPos.x - (frameElement.Width / 2);
                frameElement.Top = centerPos.y - (frameElement.Height / 2);

                OverlayManager.Singleton.GetOverlayElement(NextArrowElementName).Hide();
                OverlayManager.Singleton.GetOverlayElement(CaptionElementName).Hide();

                for (int i = 0; i < 10; i++)
                {
                    OverlayManager.Singleton.GetOverlayElement(TextElementNames[i]).Hide();
                }

                OverlayManager.Singleton.GetByName(m_overlayName).Show();
            }
        }

        public void BeginHiding()
        {
            // Only a fully shown window can start closing, so a close request during the opening
            // animation is ignored.
            if (m_state == MessageWindowState.Showed)
            {
                m_state = MessageWindowState.Hiding;

                m_animState = AnimationState.ShrinkingHorizontally;

                OverlayManager.Singleton.GetOverlayElement(NextArrowElementName).Hide();
                OverlayManager.Singleton.GetOverlayElement(CaptionElementName).Hide();

                for (int i = 0; i < 10; i++)
                {
                        OverlayManager.Singleton.GetOverlayElement(TextElementNames[i]).Hide();
                }
            }
        }

        public void Hide()
        {
            // Closes at once with no animation. The frame keeps its current size until
            // BeginShowing resets it.
            m_state = MessageWindowState.Hidden;
            OverlayManager.Singleton.GetByName(m_overlayName).Hide();
        }

        public void UpdateFrame(float delta)
        {
            if (m_state == MessageWindowState.Showing)
            {
                // The vertical phase runs first; once the height reaches Size.y, later calls grow
                // the width instead.
                if (m_animState == AnimationState.GrowingVirtically)
                {
                    OverlayElement frameElement = OverlayManager.Singleton.GetOverlayElement(FrameElementName);

                    float newHeight = frameElement.Height;

                    newHeight += m_virticallyGrowingRate * delta;

                    // The height is clamped to Size.y; for example, 0.34 + 1.5 × 0.02 = 0.37 is
                    // stored as 0.35.
                    if (newHeight >= m_size.y)
                    {
                        m_animState = AnimationState.GrowingHorizontally;
                        newHeight = m_size.y;
                    }

                    frameElement.Height = newHeight;
                    frameElement.Top = WindowCenterPosition.y - (frameElement.Height / 2);
                }
                else
                {
                    OverlayElement frame = OverlayManager.Singleton.GetOverlayElement(FrameElementName);

                    float width = frame.Width;

                    width += m_horizontallyGrowingRate * delta;

                    if (width >= m_size.x)
                    {
                        // The contents are shown only after the full width is reached, never
                        // during the animation.
                        m_state = MessageWindowState.Showed;

                        width = m_size.x;

                        if (m_nextArrowVisible)
                        {
                            OverlayManager.Singleton.GetOverlayElement(NextArrowElementName).Show();
                        }

                        OverlayManager.Singleton.GetOverlayElement(CaptionElementName).Show();

                        for (int i = 0; i < 10; i++)
                        {
                            OverlayManager.Singleton.GetOverlayElement(TextElementNames[i]).Show();
                        }
                    }

                    frame.Width = width;
                    frame.Left = WindowCenterPosition.x - (frame.Width / 2);
                }
            }

            // This is a separate check, not an else, so a window that started hiding before this
            // call shrinks on the same call.
            if (m_state == MessageWindowState.Hiding)
            {
                if (m_animState == AnimationState.ShrinkingHorizontally)
                {
                    OverlayElement frameElement = OverlayManager.Singleton.GetOverlayElement(FrameElementName);

                    float width = frameElement.Width;

                    width -= m_horizontallyGrowingRate * delta;

                    // Closing shrinks the width to its minimum first, then the height.
                    if (width <= m_minSize.x)
                    {
                        m_animState = AnimationState.ShrinkingVirtically;
                        width = m_minSize.x;
                    }

                    frameElement.Width = width;
                    frameElement.Left = WindowCenterPosition.x - (frameElement.Width / 2);
                }
                else
                {
                    OverlayElement frame = OverlayManager.Singleton.GetOverlayElement(FrameElementName);

                    float height = frame.Height;

                    height -= m_virticallyGrowingRate * delta;

                    if (height <= m_minSize.y)
                    {
                        // The overlay is hidden only once the height reaches its minimum, which
                        // ends the closing animation.
                        m_state = MessageWindowState.Hidden;

                        height = m_minSize.y;

                        OverlayManager.Singleton.GetByName(m_overlayName).Hide();
                    }

                    frame.Height = height;
                    frame.Top = WindowCenterPosition.y - (frame.Height / 2);
                }
            }
        }

        public class TextElementNameCollection
        {
            private readonly MessageWindow m_messageWindow;

            internal TextElementNameCollection(MessageWindow messageWindow)
            {
                m_messageWindow = messageWindow;
            }

            public String this[int index]
            {
                get
                {
                    // Only indices 0 to 9 are valid; anything else throws
                    // IndexOutOfRangeException.
                    if (index < 0 || index > 9)
                    {
                        throw new System.IndexOutOfRangeException();
                    }

                    return m_messageWindow.m_baseElementName + "/Text" + index;
                }
            }
        }

        public class TextCollection
        {
            private readonly MessageWindow m_messageWindow;

            internal TextCollection(MessageWindow messageWindow)
            {
                m_messageWindow = messageWindow;
            }

            public String this[int index]
            {
                get
                {
                    if (index < 0 || index > 9)
                    {
                        throw new System.IndexOutOfRangeException();
                    }

                    // Reads the caption straight from the overlay element, so it reflects whatever
                    // is currently displayed.
                    return OverlayManager.Singleton.GetOverlayElement(m_messageWindow.TextElementNames[index]).Caption;
                }
                set
                {
                    // There is no explicit bounds check here; an out-of-range index throws from
                    // TextElementNames. Null or empty is stored as a single space.
                    if (String.IsNullOrEmpty(value))
                        OverlayManager.Singleton.GetOverlayElement(m_messageWindow.TextElementNames[index]).Caption = " ";
                    else
                        OverlayManager.Singleton.GetOverlayElement(m_messageWindow.TextElementNames[index]).Caption = value;
                }
            }

        }
    }
}

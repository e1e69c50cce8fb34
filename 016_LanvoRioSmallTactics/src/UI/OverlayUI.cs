/*
 * Keeps one pixel-sized mouse cursor panel in its own overlay and routes mouse input to the
 * controls of whichever OverlayUIContext is current. Initialize must run first: the cursor methods
 * throw otherwise, and InjectMouseMove also needs the panel. Each Inject method hit-tests the
 * context's controls, calls their handlers, and records in the context whether the UI consumed the
 * event; scene handlers read that record to skip their own work. A mouse-down on a control starts
 * a capture, so the matching move and up events count as consumed.
 */
using System.Reflection;
using log4net;
using LogManager = log4net.LogManager;
using Mogre;
using MOIS;
using LanvoRio.SmallTactics.Core;

namespace LanvoRio.SmallTactics.UI
{
    public class OverlayUI
    {
        public static void Initialize(int screenWidth, int screenHeight)
        {
            m_screenWidth = screenWidth;
            m_screenHeight = screenHeight;

            m_mouseCursorOverlay = OverlayManager.Singleton.Create("Application/Overlays/MouseCursorOverlay");
            // Z order 100 draws the cursor above overlays with a lower Z order.
            m_mouseCursorOverlay.ZOrder = 100;

            m_mouseCursorOverlayElement = OverlayManager.Singleton.CreateOverlayElement("Panel", "Application/Elements/MouseCursor");
            // Pixel metrics make the 32 by 32 size, and the Left and Top set in InjectMouseMove,
            // screen pixels.
            m_mouseCursorOverlayElement.MetricsMode = GuiMetricsMode.GMM_PIXELS;
            m_mouseCursorOverlayElement.Width = 32;
            m_mouseCursorOverlayElement.Height = 32;

            // Add2D takes a container, so the panel is cast; a Panel element is one.
            m_mouseCursorOverlay.Add2D((OverlayContainer)m_mouseCursorOverlayElement);

            // NOTE: Hot spot is often Center.
            SetCursor("Framework/Materials/MouseCursor/Arrow", MouseCursorHotSpot.TopLeft); 
        }

        public static void SetCursor(string materialName, MouseCursorHotSpot hotSpot)
        {
            // Hot spots other than TopLeft and Center match no case and leave the cursor
            // unchanged.
            switch (hotSpot)
            {
                case MouseCursorHotSpot.TopLeft:
                    // NOTE: this overlay's hot spot is TopLeft.
                    SetCursorCommon(materialName, Vector2.ZERO);
                    break;

                case MouseCursorHotSpot.Center:
                    SetCursorCommon(materialName, new Vector2(
                        m_mouseCursorOverlayElement.Width / 2, m_mouseCursorOverlayElement.Height / 2));
                    break;
            }
        }

        public static void SetCursor(string materialName, Vector2 hotSpot)
        {
            SetCursorCommon(materialName, hotSpot);
        }

        private static void SetCursorCommon(string materialName, Vector2 hotSpot)
        {
            if (m_mouseCursorOverlayElement == null)
            {
                throw new SmallTacticsExeption("StaticUI NOT Initialized.");
            }

            m_mouseCursorOverlayElement.MaterialName = materialName;
            // The offset is the negated hot spot. A Center hot spot on the 32 by 32 panel gives
            // offset -16, -16, so a mouse at 100, 100 puts the panel's top-left at 84, 84.
            m_mouseCursorOffset = -hotSpot;
        }

        public static void ShowCursor()
        {
            if (m_mouseCursorOverlayElement == null)
            {
                throw new SmallTacticsExeption("StaticUI NOT Initialized.");
            }

            m_mouseCursorOverlay.Show();
        }

        public static void HideCursor()
        {
            if (m_mouseCursorOverlayElement == null)
            {
                throw new SmallTacticsExeption("StaticUI NOT Initialized.");
            }

            m_mouseCursorOverlay.Hide();
        }

        /// <summary>
        /// Scenes swap this, as ImageBrowseScene does on entry; while it is null, every Inject
        /// method returns false.
        /// </summary>
        public static OverlayUIContext Context { get; set; }

        public static bool InjectMouseDown(int x, int y, MouseButtonID buttonId)
        {
            if (Context == null)
            {
                return false;
            }

            // The flag is cleared first, so a disabled context reports the event as not handled.
            Context.m_mouseDownHandled = false;

            if (Context.Enabled)
            {
                // ポジションを更新して、クリックされているか判

                // 当該ボタンをクリックされた場合設定きれているコールバックを呼んで
                // Flgをセットする。

                foreach (var control in Context.m_controlList)
                {
                    // There is no break, so overlapping controls under the point each get
                    // OnMouseDown.
                    if (control.IsHit(m_screenWidth, m_screenHeight, x, y))
                    {
                        control.OnMouseDown(x, y, buttonId);
                        Context.m_mouseDownHandled = true;
                    }
                }

                // A hit starts a capture that makes the next move and up count as handled wherever
                // the pointer is.
                if (Context.m_mouseDownHandled)
                {
                    Context.m_mouseEventCapturing = true;
                }
            }

            // UIのコントロールがクリックされた場合は、UIが表示されてりる間は
            // ゲームの内容は反映しない。

            return Context.m_mouseDownHandled;
        }

        public static bool InjectMouseUp(int x, int y, MouseButtonID buttonId)
        {
            if (Context == null)
            {
                return false;
            }

            Context.m_mouseUpHandled = false;

            if (Context.Enabled)
            {
                // With the captured-by-user flag set, the event is left to the game before any hit
                // test.
                if (Context.m_mouseEventCapturedByUser)
                {
                    return false;
                }

                if (Context.m_mouseEventCapturing)
                {
                    // マウスダウンが当該UI上で行われて、マウスが移動してもUIの上でキャプチャする操作
                    Context.m_mouseUpHandled = true;
                }
                else
                {
                    Context.m_mouseUpHandled = false;
                }

                // The capture ends with this up, so later moves are judged by hit tests alone.
                Context.m_mouseEventCapturing = false;

                foreach (var control in Context.m_controlList)
                {
                    // ポジションを更新して、クリックされているか判
                    // 当該ボタンをクリックされた場合設定きれているコールバックを呼んで
                    // Flgをセットする。

                    if (control.IsHit(m_screenWidth, m_screenHeight, x, y))
                    {
                        control.OnMouseUp(x, y, buttonId);
                        Context.m_mouseUpHandled = true;
                    }
                }
            }

            // UIのコントロールがクリックされた場合は、UIが表示されてりる間は
            // ゲームの内容は反映しない。

            return Context.m_mouseUpHandled;
        }

        public static bool InjectMouseMove(int x, int y)
        {
            // The cursor follows the mouse even with no context or a disabled one.
            m_mouseCursorOverlayElement.Left = x + m_mouseCursorOffset.x;
            m_mouseCursorOverlayElement.Top = y + m_mouseCursorOffset.y;

            if (Context == null)
            {
                return false;
            }

            Context.m_mouseMoveHandled = false;

            if (Context.Enabled)
            {
                if (Context.m_mouseEventCapturedByUser)
                {
                    return false;
                }

                if (Context.m_mouseEventCapturing)
                {
                    // マウスダウンが当該UI上で行われて、マウスが移動してもUIの上でキャプチャする操作
                    Context.m_mouseMoveHandled = true;
                }
                else
                {
                    Context.m_mouseMoveHandled = false;
                }

                foreach (StaticControl control in Context.m_controlList)
                {
                    // マウスが当該UI上にあるか判定

                    if (control.IsHit(m_screenWidth, m_screenHeight, x, y))
                    {
                        // マウスが当該UI上にある

                        control.OnMouseMove(x, y);

                        // PreviousHit is compared with the current hit to raise OnMouseEnter on
                        // the first move over a control; leaving a control calls OnMouseLeave and
                        // also counts as handled.
                        if (control.PreviousHit == false)
                        {
                            // マウスがUIコントロール上に乗った。
                            control.OnMouseEnter();
                        }

                        Context.m_mouseMoveHandled = true;
                    }
                    else
                    {
                        // マウスは当該UI上にない
                        if (control.PreviousHit)
                        {
                            // マウスがUIコントロール上から離れた
                            control.OnMouseLeave();
                            Context.m_mouseMoveHandled = true;
                        }
                    }
                }
            }

            return Context.m_mouseMoveHandled;
        }

        /// <summary>
        /// Resets all three result flags without touching the capture state.
        /// </summary>
        public static void ClearEventHandledFlag()
        {
            if (Context == null)
            {
                return;
            }

            Context.m_mouseDownHandled = false;
            Context.m_mouseUpHandled = false;
            Context.m_mouseMoveHandled = false;
        }

        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This is the screen size passed to each IsHit; it stays 100 by 100 until Initialize.
        /// </summary>
        private static int m_screenWidth = 100;
        private static int m_screenHeight = 100;

        private static Overlay m_mouseCursorOverlay = null;
        private static OverlayElement m_mouseCursorOverlayElement = null;
        private static Vector2 m_mouseCursorOffset = Vector2.ZERO;
    }
}

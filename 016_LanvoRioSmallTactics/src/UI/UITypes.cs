/*
 * Cursor hot spot choices and handler shapes for mouse events on Mogre overlay elements; the down
 * and up handlers also take the MOIS button.
 */
using Mogre;
using MOIS;

namespace LanvoRio.SmallTactics.UI
{
    public enum MouseCursorHotSpot
    {
        TopLeft,
        Center
    }

    public delegate void MouseDownHandler(OverlayElement element, int x, int y, MouseButtonID buttonId);

    public delegate void MouseUpHandler(OverlayElement element, int x, int y, MouseButtonID buttonId);

    public delegate void MouseMoveHandler(OverlayElement element, int x, int y);

    public delegate void MouseEnterHandler(OverlayElement element);

    public delegate void MouseLeaveHandler(OverlayElement element);
}

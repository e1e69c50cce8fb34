// Plain stand-in for the MOIS input library so the project's code runs here: the device kinds,
// key codes and mouse buttons the parts name.
namespace MOIS
{
    public enum Type
    {
        OISKeyboard,
        OISMouse
    }

    /// <summary>Keys by name; the window's key of the same name (Keys.A is KC_A) drives each.</summary>
    public enum KeyCode
    {
        KC_UNASSIGNED,
        KC_ESCAPE,
        KC_A,
        KC_B,
        KC_D,
        KC_F,
        KC_R,
        KC_S,
        KC_T,
        KC_W,
        KC_F3,
        KC_UP,
        KC_DOWN,
        KC_LEFT,
        KC_RIGHT
    }

    public enum MouseButtonID
    {
        MB_Left,
        MB_Right,
        MB_Middle
    }
}

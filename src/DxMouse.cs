/*
 * Detects a fresh left-button press: mouseclick returns true only on the first poll after the
 * button goes down, and the static clickon flag latches until release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace king
{
    class DxMouse
    {
        Vector2 position = Vector2.Zero;
        private static bool clickon;

        private bool mouseclick()
        {
            if ((DxLibDLL.DX.GetMouseInput() & DxLibDLL.DX.MOUSE_INPUT_LEFT) == 0)
            {
                clickon = false;
                return false;
            }
            if (clickon) return false;
            clickon = true;
            return true;
        }

    }
}

/*
 * Polls DxLib for the cursor position and button bits, offering them as fields, as a 1x1 rectangle
 * for hit tests, and as click checks that fire on the press edge. The click flags are static, so
 * every instance shares one press state.
 */
using Microsoft.Xna.Framework;
using DxLibDLL;

namespace king
{
    class MouseState
    {
        public int X = 0;
        public int Y;
        public int Button;
        static bool leftClick;
        static bool rightClick;

        /// <summary>
        /// マウスの状態を設定
        /// 最初は必ずこれを呼び出すこと
        /// </summary>
        public MouseState GetState()
        {
            DX.GetMousePoint(out X, out Y);
            Button = DX.GetMouseInput();
            return this;
        }

        /// <summary>
        /// クリック用のマウスの領域を作成
        /// </summary>
        public Rectangle Rectangle()
        {
            DX.GetMousePoint(out X, out Y);
            // A 1x1 size makes an intersection test with this rectangle act as a
            // point-in-rectangle check.
            return new Rectangle(X, Y, 1, 1); //クリックはマウスカーソルの大きさ
        }

        /// <summary>
        /// 左クリック判定
        /// </summary>
        public bool LeftClick()
        {
            // This returns true once per press. Later calls return false until one sees the button
            // up and clears the flag.
            if ((DX.GetMouseInput() & DX.MOUSE_INPUT_LEFT) != 0 && !leftClick)
            {
                leftClick = true;
                return true;
            }
            if ((DX.GetMouseInput() & DX.MOUSE_INPUT_LEFT) == 0)
            {
                leftClick = false;
            }
            return false;
        }

        /// <summary>
        /// 右クリック判定
        /// </summary>
        public bool RightClick()
        {
            if ((DX.GetMouseInput() & DX.MOUSE_INPUT_RIGHT) != 0 && !rightClick)
            {
                rightClick = true;
                return true;
            }
            if ((DX.GetMouseInput() & DX.MOUSE_INPUT_RIGHT) == 0)
            {
                rightClick = false;
            }
            return false;
        }
    }
}

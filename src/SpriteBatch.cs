/*
 * Draws a rectangle of a source graphic with DxLib, either at native size (Draw) or at double
 * width and height (DrawDouble).
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DxLibDLL;

namespace king
{
    class SpriteBatch
    {
        public void Draw(int graphichandle, Vector2 position, Rectangle textureRectangle, int color)
        {
            DX.DrawRectGraph((int)position.X, (int)position.Y, textureRectangle.X, textureRectangle.Y, textureRectangle.Width, textureRectangle.Height, graphichandle, DX.TRUE, DX.FALSE);
        }

        /// <summary>
        /// Static cache keyed by source handle and rectangle, so each derived graphic is created
        /// once across all instances and reused on later draws.
        /// </summary>
        private static Dictionary<(int, Rectangle), int> graphHandle = new Dictionary<(int, Rectangle), int>();

        public void DrawDouble(int graphichandle, Vector2 position, Rectangle textureRectangle, int color)
        {
            // The lookup is a linear scan of the cache; a miss derives a new graphic from the
            // rectangle and stores it.
            foreach (KeyValuePair<(int, Rectangle), int> handle in graphHandle)
            {
                if (handle.Key == (graphichandle, textureRectangle))
                {
                    // For example, a 16x16 rectangle drawn at (10, 20) fills from (10, 20) to (42,
                    // 52).
                    DX.DrawExtendGraph((int)position.X, (int)position.Y, (int)position.X + textureRectangle.Width * 2, (int)position.Y + textureRectangle.Height * 2, handle.Value, DX.TRUE);
                    return;
                }
            }

            int derivedHandle = DX.DerivationGraph(textureRectangle.X, textureRectangle.Y, textureRectangle.Width, textureRectangle.Height, graphichandle);
            graphHandle.Add((graphichandle, textureRectangle), derivedHandle);
            DX.DrawExtendGraph((int)position.X, (int)position.Y, (int)position.X + textureRectangle.Width * 2, (int)position.Y + textureRectangle.Height * 2, derivedHandle, DX.TRUE);
        }
    }
}

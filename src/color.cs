using DxLibDLL;

namespace king
{
    /// <summary>
    /// 色の設定
    /// </summary>
    struct color
    {
        /// <summary>
        /// 面
        /// </summary>
        public int Back => DX.GetColor(178, 118, 90);

        /// <summary>
        /// 黒
        /// </summary>
        public int Black => DX.GetColor(0,0,0);

        /// <summary>
        /// 白
        /// </summary>
        public int White => DX.GetColor(255, 255, 255);

        /// <summary>
        /// 石取り競技上表示
        /// </summary>
        public int Status => DX.GetColor(83, 44, 24);
    }
}

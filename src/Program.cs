using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using DxLibDLL;

namespace king
{
#if WINDOWS || XBOX
    static class Program
    {
        [STAThread]
        static void Main()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            Game game = new Game();
            game.Run();
        }
    }

    class Game
    {
        Dictionary<string, Dictionary<string, string>> etcData;
        public void Run()
        {
            CSVParser csvParser = new CSVParser();
            etcData = csvParser.parser("./Data/etcdata.csv");

            DX.SetMainWindowText(etcData["タイトル"]["要素"]);
            DX.ChangeWindowMode(DX.TRUE);
            DX.SetGraphMode(int.Parse(etcData["画面サイズX"]["要素"]), int.Parse(etcData["画面サイズY"]["要素"]), 32);
            if (DX.DxLib_Init() == -1) return;

            DX.SetDrawScreen(DX.DX_SCREEN_BACK);
            DX.SetMouseDispFlag(1);

            DX.SetFontSize(10);
            DX.SetFontThickness(3);

            SoundPlayer soundPlayer = new SoundPlayer();
            GameManager gameManager = new GameManager(etcData,soundPlayer);
            DrawScreen drawScreen = new DrawScreen(gameManager, soundPlayer);
            while (true)
            {
                if (DX.ProcessMessage() == -1) break;
                //--以下ループで行う内容-------------
                gameManager.Update();
                DX.DrawBox(0, 0, int.Parse(etcData["画面サイズX"]["要素"]), int.Parse(etcData["画面サイズY"]["要素"]), DX.GetColor(178, 118, 90), DX.TRUE);

                drawScreen.Draw();

                DX.ScreenFlip();
            }
            DX.DxLib_End();
        }
    }
#endif
}

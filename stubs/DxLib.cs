/*
 * Stands in for the DX Library's .NET wrapper (DxLibDLL), the Windows-only renderer, input and
 * sound library that no registry serves. It renders nothing and lets a person play through standard
 * input and output: each ProcessMessage call is one frame, whose mouse comes from a line
 * "X Y BUTTONS [FRAMES]" of Console.In (blank lines and lines that start with # are skipped), and
 * ScreenFlip writes the texts drawn since the last flip. The end of the input closes the window.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DxLibDLL
{
    public static class DX
    {
        public const int TRUE = 1;
        public const int FALSE = 0;
        public const int DX_SCREEN_BACK = -2;
        public const int MOUSE_INPUT_LEFT = 1;
        public const int MOUSE_INPUT_RIGHT = 2;
        public const int DX_PLAYTYPE_BACK = 1;
        public const int DX_PLAYTYPE_LOOP = 3;

        private static int frame, mouseX, mouseY, buttons, holdFrames, lastHandle;
        private static List<string> texts = new List<string>();
        private static string lastTexts;
        private static Dictionary<int, string> soundFile = new Dictionary<int, string>();
        private static Dictionary<int, int> soundVolume = new Dictionary<int, int>();

        public static int ProcessMessage()
        {
            frame++;
            while (holdFrames <= 0)
            {
                string line = Console.In.ReadLine();
                if (line == null) return -1;
                line = line.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                string[] field = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                mouseX = int.Parse(field[0]);
                mouseY = int.Parse(field[1]);
                buttons = int.Parse(field[2]);
                holdFrames = field.Length > 3 ? int.Parse(field[3]) : 1;
            }
            holdFrames--;
            return 0;
        }

        public static int GetMousePoint(out int x, out int y)
        {
            x = mouseX;
            y = mouseY;
            return 0;
        }

        public static int GetMouseInput()
        {
            return buttons;
        }

        public static int DrawString(int x, int y, string text, int color)
        {
            texts.Add(text);
            return 0;
        }

        public static int ScreenFlip()
        {
            string line = string.Join(" | ", texts);
            texts.Clear();
            if (line != lastTexts) Console.WriteLine("[" + frame + "] " + line);
            lastTexts = line;
            return 0;
        }

        public static int SetMainWindowText(string text)
        {
            Console.WriteLine("title: " + text);
            return 0;
        }

        public static int GetColor(int red, int green, int blue)
        {
            return (red << 16) | (green << 8) | blue;
        }

        public static int LoadGraph(string fileName)
        {
            return File.Exists(fileName) ? ++lastHandle : -1;
        }

        /// <summary>
        /// Ignores the area and the source handle and hands back a fresh handle even for a source
        /// of -1, where the DX Library returns -1 for an invalid source.
        /// </summary>
        public static int DerivationGraph(int x, int y, int width, int height, int graphHandle)
        {
            return ++lastHandle;
        }

        public static int LoadSoundMem(string fileName)
        {
            if (!File.Exists(fileName)) return -1;
            soundFile[++lastHandle] = fileName;
            soundVolume[lastHandle] = 255;
            return lastHandle;
        }

        public static int ChangeVolumeSoundMem(int volume, int soundHandle)
        {
            soundVolume[soundHandle] = volume;
            return 0;
        }

        /// <summary>
        /// A handle that LoadSoundMem never gave throws KeyNotFoundException here, where the DX
        /// Library returns -1; the line written names the file and the last volume set.
        /// </summary>
        public static int PlaySoundMem(int soundHandle, int playType)
        {
            Console.WriteLine("sound: " + soundFile[soundHandle] + " " + soundVolume[soundHandle]);
            return 0;
        }

        public static int PlayMusic(string fileName, int playType)
        {
            Console.WriteLine("music: " + fileName);
            return 0;
        }

        public static int ChangeWindowMode(int flag) { return 0; }
        public static int SetGraphMode(int width, int height, int colorBitDepth) { return 0; }
        public static int DxLib_Init() { return 0; }
        public static int DxLib_End() { return 0; }
        public static int SetDrawScreen(int drawScreen) { return 0; }
        public static int SetMouseDispFlag(int flag) { return 0; }
        public static int SetFontSize(int size) { return 0; }
        public static int SetFontThickness(int thickness) { return 0; }
        public static int DrawBox(int x1, int y1, int x2, int y2, int color, int fillFlag) { return 0; }
        public static int DrawRectGraph(int destX, int destY, int srcX, int srcY, int width, int height, int graphHandle, int transFlag, int turnFlag) { return 0; }
        public static int DrawExtendGraph(int x1, int y1, int x2, int y2, int graphHandle, int transFlag) { return 0; }
        public static int SetMaskTransColor(int color) { return 0; }
        public static int SetDrawBlendMode(int blendMode, int param) { return 0; }
        public static int SetDrawBright(int red, int green, int blue) { return 0; }
    }
}

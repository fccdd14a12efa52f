using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using DxLibDLL;
using Microsoft.Xna.Framework;
using Xunit;

// The stand-in's console and MouseState's click flags are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace king.Tests
{
    /// <summary>
    /// The game as Game.Run joins it, with the shipped tables, after the opening. No monster
    /// appears by chance (every 出現確率 is 0), so a test puts the units it needs.
    /// </summary>
    class Play
    {
        [ModuleInitializer]
        internal static void RegisterShiftJis()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public SoundPlayer Sound = new SoundPlayer();
        public GameManager Game;
        public DrawScreen Screen;

        public Play(string scene = "フィールド")
        {
            Game = new GameManager(new CSVParser().parser("./Data/etcdata.csv"), Sound);
            Game.scene = scene;
            Screen = new DrawScreen(Game, Sound);
            foreach (var row in Units.Values) row["出現確率"] = "0";
        }

        public Dictionary<string, Dictionary<string, string>> Units
        {
            get { return Game.UnitManager().UnitData(); }
        }

        public List<Unit> UnitList
        {
            get { return Game.UnitManager().UnitList(); }
        }

        /// <summary>The map GameManager keeps, to set a tile for a case.</summary>
        public mapData[,,] Map
        {
            get { return (mapData[,,])typeof(GameManager).GetField("map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        public Unit Put(string name, int x, int y, int z = 0)
        {
            Game.UnitManager().MonsterMake(name, new Vector3(x, y, z));
            return UnitList[UnitList.Count - 1];
        }

        /// <summary>A hero at (1,1) that can't move: walls above and left, heroes right and below.</summary>
        public Unit Boxed()
        {
            Unit hero = Put("勇者1", 1, 1);
            Put("勇者1", 2, 1);
            Put("勇者1", 1, 2);
            return hero;
        }

        /// <summary>Runs the frame that ends a day.</summary>
        public void Day()
        {
            Game.Frame = -1;
            Game.Update();
        }

        /// <summary>Game.Run's loop, one frame per mouse line until the input ends.</summary>
        public string Frames(string input)
        {
            return Output(input, () =>
            {
                while (DX.ProcessMessage() != -1)
                {
                    Game.Update();
                    Screen.Draw();
                    DX.ScreenFlip();
                }
            });
        }

        /// <summary>What the stand-in writes while action runs with input as its mouse lines.</summary>
        public static string Output(string input, Action action)
        {
            var output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            action();
            // A click counts once until MouseState sees the button up: let it see the last line's.
            var mouse = new MouseState();
            mouse.LeftClick();
            mouse.RightClick();
            return output.ToString();
        }
    }
}

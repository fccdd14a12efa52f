/*
 * Plays a scripted opening or ending on a fixed 13 by 10 castle map. The constructor loads tables,
 * the map and the event script, creates the figures and maps event names to handler methods. Exec
 * runs the frame loop: Update counts frames and, every フレームステップ frames, Event fires the handler
 * for the current step, while Draw renders tiles, figures and a blinking hint. Message events run
 * WindowLoop, a nested loop that pauses the script until the text is clicked through. The shared
 * skip flag ends both loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework;
using DxLibDLL;
using Microsoft.VisualBasic;

namespace king
{
    /// <summary>
    /// Every setter clamps to 0..255, and both methods push the result to DX.SetDrawBright.
    /// Example: from 255, BlightDown(10) gives 245, and the 26th call would give -5, which is
    /// clamped to 0.
    /// </summary>
    struct Blight
    {
        private int r;
        private int g;
        private int b;

        public int R
        {
            get
            {
                return r;
            }
            set
            {
                r = Math.Min(255, Math.Max(0, value));
            }
        }

        public int G
        {
            get
            {
                return g;
            }
            set
            {
                g = Math.Min(255, Math.Max(0, value));
            }
        }

        public int B
        {
            get
            {
                return b;
            }
            set
            {
                b = Math.Min(255, Math.Max(0, value));
            }
        }


        public void BlightNeutral()
        {
            this.R = 255;
            this.G = 255;
            this.B = 255;
            DX.SetDrawBright(this.R, this.G, this.B);
        }

        public void BlightDown(int number)
        {
            this.R -= number;
            this.G -= number;
            this.B -= number;
            DX.SetDrawBright(this.R, this.G, this.B);
        }

    }

    class OpeningScene
    {

        private const int mapSizeX = 13;
        private const int mapSizeY = 10;
        private const int mapSizeZ = 1;

        SpriteBatch spriteBatch = new SpriteBatch();

        /// <summary>
        /// frame drives the event script, while windowFrame also advances inside message windows,
        /// so blinking and fading continue while the script is paused.
        /// </summary>
        private int frame = 0;
        private int windowFrame = 0;
        /// <summary>
        /// Index of the event-script row to fire next.
        /// </summary>
        private int step = 0;

        private SoundPlayer m_soundPlayer;
        private Dictionary<string, Dictionary<string, string>> m_etcData;

        private mapData[,,] map;
        private List<OpeningUnit> unitList = new List<OpeningUnit>();

        private Dictionary<string, Dictionary<string, string>> mapData;
        private Dictionary<string, Dictionary<string, string>> unitData;
        private Dictionary<string, Dictionary<string, string>> screenData;
        private Dictionary<string, Dictionary<string, string>> openingData;
        private Dictionary<string, Dictionary<string, string>> openingEvent;
        /// <summary>
        /// A mutable struct field, so method calls on it change the stored brightness itself.
        /// </summary>
        private Blight m_blight;
        private color Color;
        /// <summary>
        /// Set by a right click or by EventStart. Exec and WindowLoop both exit on it, and nothing
        /// here sets it back to false.
        /// </summary>
        private bool skip = false;
        private MouseState Mouse;

        // イベント
        private delegate void EventFunction();
        /// <summary>
        /// Keys match the "イベント" column of the event script; an unknown value throws
        /// KeyNotFoundException when it fires.
        /// </summary>
        private Dictionary<string, EventFunction> eventList = new Dictionary<string, EventFunction>();

        private bool fadeouter = false;

        /// <summary>
        /// Handle from DX.LoadGraph; tiles and figures are both cut from this one image.
        /// </summary>
        private int textureField;

        public int Frame
        {
            get
            {
                return frame;
            }
            set
            {
                frame = value;
            }
        }

        public int WindowFrame
        {
            get
            {
                return windowFrame;
            }
            set
            {
                windowFrame = value;
            }
        }

        /// <summary>
        /// eventName must be "オープニング" or "エンディング", since any other value leaves openingEvent null
        /// and the first Event call throws. mapData is parsed before MapLoad reads its 侵入 column,
        /// and the map loads before UnitMake scans it.
        /// </summary>
        public OpeningScene(string eventName, Dictionary<string, Dictionary<string, string>> etcData, SoundPlayer soundPlayer)
        {
            m_soundPlayer = soundPlayer;

            this.textureField = DX.LoadGraph("./Graphic/king.bmp");

            this.Color = new color();

            this.Mouse = new MouseState();

            CSVParser parser = new CSVParser();

            this.mapData = parser.parser("./Data/mapdata.csv");
            this.unitData = parser.parser("./Data/unitdata.csv");
            this.screenData = parser.parser("./Data/screendata.csv");
            this.openingData = parser.parser("./Data/openingdata.csv");
            if (eventName == "オープニング")
            {
                this.openingEvent = parser.parser("./Data/openingevent.csv");
                m_soundPlayer.SoundManager().SoundPlay("オープニング");
            }

            if (eventName == "エンディング")
            {
                this.openingEvent = parser.parser("./Data/endingevent.csv");
                m_soundPlayer.SoundManager().SoundPlay("エンディング");
            }

            MapFactory mapFactory = new MapFactory();
            map = mapFactory.MapLoad("./Data/castlemap.txt", mapSizeX, mapSizeY, mapSizeZ, mapData);

            this.m_etcData = etcData;

            UnitMake(eventName);

            // イベントリスト

            this.eventList.Add("上移動", new EventFunction(this.EventUp));
            this.eventList.Add("下移動", new EventFunction(this.EventDown));
            this.eventList.Add("勇者消滅", new EventFunction(this.EventMeDelete));
            this.eventList.Add("勇者発生", new EventFunction(this.EventMeAdd));
            this.eventList.Add("メッセージ勇者", new EventFunction(this.EventMessageMe));
            this.eventList.Add("メッセージ大臣", new EventFunction(this.EventMessageKing));
            this.eventList.Add("メッセージエンド", new EventFunction(this.EventMessageEnd));
            this.eventList.Add("門開く", new EventFunction(this.EventDoorOpen));
            this.eventList.Add("門閉じる", new EventFunction(this.EventDoorClose));
            this.eventList.Add("フェードアウト", new EventFunction(this.EventFadeOut));
            this.eventList.Add("ゲーム開始", new EventFunction(this.EventStart));

            m_blight.BlightNeutral();
        }

        /// <summary>
        /// Returns when DX.ProcessMessage reports -1. The frame on which skip is set is still drawn
        /// and flipped before the loop breaks.
        /// </summary>
        public void Exec()
        {
            while (true)
            {

                if (DX.ProcessMessage() == -1)
                {
                    return;
                }

                Update();

                DX.DrawBox(0, 0, int.Parse(m_etcData["画面サイズX"]["要素"]), int.Parse(m_etcData["画面サイズY"]["要素"]), Color.Back, DX.TRUE);

                Draw();

                DX.ScreenFlip();
                if(skip) break;
            }
        }

        /// <summary>
        /// Update is not called here, so frame and step stay frozen until the message ends, and an
        /// empty file returns at once. The loop breaks before drawing once windowLineNum passes the
        /// last index. Example with 3 lines: clicks take it 0, 1, 2, 3, and 3 &gt; 2 ends the loop.
        /// </summary>
        private void WindowLoop(string message)
        {
            int windowLineNum = 0;
            List<string> messageList = WindowMessageLoad(message);

            if (messageList.Count == 0) return;

            while (true)
            {

                if (DX.ProcessMessage() == -1)
                {
                    return;
                }

                windowLineNum = WindowUpdate(windowLineNum);

                if (windowLineNum > messageList.Count - 1) break;

                DX.DrawBox(0, 0, int.Parse(m_etcData["画面サイズX"]["要素"]), int.Parse(m_etcData["画面サイズY"]["要素"]), Color.Back, DX.TRUE);

                Draw();

                WindowDraw(messageList, windowLineNum);

                DX.ScreenFlip();

                if (skip) break;
            }
        }

        private void Draw()
        {
            // Brightness is adjusted before drawing so the change applies to this frame. Since
            // Draw runs once per frame, a full fade from 255 takes 26 steps, about 260 frames.
            if (windowFrame % 10 == 0 && fadeouter) m_blight.BlightDown(10);
            DrawField();
            DrawUnit();
            DrawNavi();

            m_soundPlayer.SoundPlay();
        }

        private void Update()
        {
            this.Frame += 1;
            this.WindowFrame += 1;

            if (Mouse.RightClick())
            {
                skip = true;
            }

            // Frame is incremented before this test, so with フレームステップ 30, step 0 fires at frame 30
            // and step 1 at frame 60.
            if (this.Frame % int.Parse(this.openingData["フレームステップ"]["要素"]) == 0)
            {
                this.Event();
                this.step++;
            }
        }

        private void Event()
        {
            // Steps without a row do nothing, and the first row whose key equals step wins.
            foreach (KeyValuePair<string, Dictionary<string, string>> data in this.openingEvent)
            {
                if (int.Parse(data.Key) == this.step)
                {
                    this.eventList[data.Value["イベント"]]();
                    break;
                }
            }
        }

        private void EventUp()
        {
            foreach (OpeningUnit unit in this.unitList)
            {
                if (unit.Name == "勇者1")
                {
                    unit.Up();
                }
            }
        }

        private void EventDown()
        {
            foreach (OpeningUnit unit in this.unitList)
            {
                if (unit.Name == "勇者1")
                {
                    unit.Down();
                }
            }
        }

        private void EventMeDelete()
        {
            // The loop runs backward so removing index i does not shift an element not yet
            // visited. The stair sound plays once per removal.
            for (int i = this.unitList.Count-1; i >= 0; i--)
            {
                if (this.unitList[i].Name == "勇者1")
                {
                    this.unitList.Remove(this.unitList[i]);
                    m_soundPlayer.SoundManager().SoundPlay("階段音");
                }
            }
        }

        private void EventMeAdd()
        {
            // Re-creates 勇者1 on the left gate tile.
            Vector3 position = new Vector3(float.Parse(this.openingData["左門タイルX"]["要素"]), float.Parse(this.openingData["左門タイルY"]["要素"]), 0);

            this.unitList.Add(new OpeningUnit("勇者1", position));
        }

        private void EventFadeOut()
        {
            fadeouter = true;
        }

        private void EventMessageMe()
        {
            WindowLoop("./Data/messageme.txt");
        }

        private void EventMessageKing()
        {
            WindowLoop("./Data/messageking.txt");
        }

        private void EventMessageEnd()
        {
            WindowLoop("./Data/messageend.txt");
        }

        /// <summary>
        /// One entry per line, Shift-JIS decoded, blank lines included.
        /// </summary>
        private List<string> WindowMessageLoad(string filename)
        {
            List<string> messageList = new List<string>();
            StreamReader sr = new StreamReader(filename, Encoding.GetEncoding("SHIFT-JIS"));

            string textdata;

            while ((textdata = sr.ReadLine()) != null)
            {
                messageList.Add(textdata);
            }

            sr.Close();

            return messageList;
        }

        /// <summary>
        /// Shows at most two lines: the previous one, and the current one 14 pixels below it, both
        /// inset tileSize + 5 from the window corner.
        /// </summary>
        private void WindowDraw(List<string> messageList, int windowLineNum)
        {
            DX.DrawBox(int.Parse(screenData["選択ウィンドウ座標"]["画像X"]), int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]), int.Parse(screenData["選択ウィンドウ座標"]["画像X"]) + int.Parse(screenData["選択ウィンドウ座標"]["画像W"]), int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]) + int.Parse(screenData["選択ウィンドウ座標"]["画像H"]), Color.Black, DX.TRUE);

            Vector2 drawPos;
            drawPos.X = int.Parse(screenData["選択ウィンドウ座標"]["画像X"]) + GameManager.tileSize + 5;
            drawPos.Y = int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]) + GameManager.tileSize + 5;

            if (windowLineNum > 0)
            {
                DX.DrawString((int)drawPos.X, (int)drawPos.Y, messageList[windowLineNum - 1], Color.White);
                drawPos.Y += 14;
            }

            DX.DrawString((int)drawPos.X, (int)drawPos.Y, messageList[windowLineNum], Color.White);
            drawPos.Y += 14;
        }

        private int WindowUpdate(int windowLineNum)
        {
            // Advanced here because Update does not run while a window is open.
            this.WindowFrame += 1;

            MouseState mouse = this.Mouse.GetState();

            if (Mouse.LeftClick())
            {
                windowLineNum++;
                m_soundPlayer.SoundManager().SoundPlay("ボタン音");
            }

            if (Mouse.RightClick())
            {
                skip = true;
            }

            return windowLineNum;
        }

        private void EventDoorOpen()
        {
            // Only the names change, so the gates draw as floor while their move flags stay as
            // loaded.
            this.map[int.Parse(this.openingData["左門タイルX"]["要素"]), int.Parse(this.openingData["左門タイルY"]["要素"]), 0].name = "床";
            this.map[int.Parse(this.openingData["右門タイルX"]["要素"]), int.Parse(this.openingData["右門タイルY"]["要素"]), 0].name = "床";
            m_soundPlayer.SoundManager().SoundPlay("門開閉音");
        }

        private void EventDoorClose()
        {
            // These names must exist as keys in mapdata.csv, because DrawMapTile looks them up.
            this.map[int.Parse(this.openingData["左門タイルX"]["要素"]), int.Parse(this.openingData["左門タイルY"]["要素"]), 0].name = "ｐ";
            this.map[int.Parse(this.openingData["右門タイルX"]["要素"]), int.Parse(this.openingData["右門タイルY"]["要素"]), 0].name = "ｑ";
            m_soundPlayer.SoundManager().SoundPlay("門開閉音");
        }

        private void EventStart()
        {
            // Full brightness is restored and the fade stopped, so drawing after this scene is not
            // left dark.
            this.skip = true;
            this.fadeouter = false;
            this.m_blight.BlightNeutral();
        }

        private void DrawNavi()
        {
            // The hint is shown when windowFrame modulo (on + off) exceeds off. Example with 30
            // and 30: remainders 31 to 59 show it, 29 of every 60 frames.
            if (windowFrame % (int.Parse(this.openingData["ナビ点灯フレーム"]["要素"]) + int.Parse(this.openingData["ナビ消灯フレーム"]["要素"])) > int.Parse(this.openingData["ナビ消灯フレーム"]["要素"])) DX.DrawString(int.Parse(this.openingData["ナビX"]["要素"]), int.Parse(this.openingData["ナビY"]["要素"]), this.openingData["ナビメッセージ"]["要素"], Color.White);

        }

        /// <summary>
        /// Only z layer 0 is drawn, which is the whole map at mapSizeZ 1.
        /// </summary>
        private void DrawField()
        {
            Vector2 field = Vector2.Zero;

            for (int i = 0; i < mapSizeX; i++)
            {
                for (int n = 0; n < mapSizeY; n++)
                {
                    field.X = i;
                    field.Y = n;

                    this.DrawMapTile(map[(int)field.X, (int)field.Y, 0].name, field);
                }
            }
        }

        private void DrawMapTile(string tileName, Vector2 position)
        {
            // Grid units times 48 give the pixel position; the source rectangle comes from the
            // tile's 画像X and 画像Y columns.
            position *= 48;

            this.spriteBatch.DrawDouble(this.textureField, position, new Rectangle(int.Parse(this.mapData[tileName]["画像X"]), int.Parse(this.mapData[tileName]["画像Y"]), GameManager.tileSize, GameManager.tileSize), Color.White);
        }

        public void UnitMake(string eventName)
        {
            // Adds one 王様 per 冠 tile and one 大臣 per 臣 tile; 勇者1 is added only for the opening.
            foreach (mapData data in this.map)
            {
                if (data.name == "冠")
                {
                    this.unitList.Add(new OpeningUnit("王様", data.position));
                }
                if (data.name == "臣")
                {
                    this.unitList.Add(new OpeningUnit("大臣", data.position));
                }
            }

            if (eventName == "オープニング")
            {
                Vector3 position = new Vector3(float.Parse(openingData["勇者タイルX"]["要素"]), float.Parse(openingData["勇者タイルY"]["要素"]), 0);
                this.unitList.Add(new OpeningUnit("勇者1", position));
            }
        }

        private void DrawUnit()
        {
            Vector2 position = Vector2.Zero;

            foreach (OpeningUnit ou in this.unitList)
            {
                // Grid units are scaled by tileSize * 2, and each unit name needs a row in
                // unitData.
                position = new Vector2(ou.Position.X, ou.Position.Y) * GameManager.tileSize * 2;

                spriteBatch.DrawDouble(textureField, position, new Rectangle(int.Parse(unitData[ou.Name]["画像X"]), int.Parse(unitData[ou.Name]["画像Y"]), GameManager.tileSize, GameManager.tileSize), Color.White);
            }
        }

    }
}

/*
 * Renders each frame of the game screen with DxLib and handles the mouse input tied to what it
 * draws. Draw looks up the current m_GameManager.scene in a table of scene methods. The field
 * scenes draw the king, item palette, speed buttons, status panel, map tiles, items and units,
 * then run Update methods that read clicks to choose an item, change speed, or place and delete
 * items on the map. Positions come from two CSV tables parsed once in the constructor, and every
 * sprite is a rectangle cut from one loaded bitmap. Drawing and hit-testing compute the same
 * layout separately, so the two must change together.
 */
using DxLibDLL;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using System;



namespace king {
    /// <summary>
    /// Holds the layout tables, the sprite sheet handle and the scene table. While drawing it reads
    /// and writes GameManager state such as scene, speed, gold and the selected item.
    /// </summary>
    class DrawScreen {
        /// <summary>
        /// Signature shared by the per-scene methods stored in sceneList.
        /// </summary>
        private delegate void SceneFunction();


        GameManager m_GameManager;
        SpriteBatch m_spriteBatch = new SpriteBatch();

        /// <summary>
        /// Screen layout table from screendata.csv, keyed by an entry such as "マップ座標" and then a
        /// field such as "画像X". Values stay strings and are parsed to int at each use, so a bad or
        /// missing entry throws during drawing, not at load.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> screenData;
        /// <summary>
        /// Sprite table from picturedata.csv. Each entry gives the source rectangle (画像X, 画像Y, 画像W,
        /// 画像H) of a picture inside the sheet at textureField, and is read through
        /// PictureRectangle.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> pictureData;
        SoundPlayer m_soundPlayer;

        /// <summary>
        /// Palette object whose Black, White and Status members are passed to DxLib as colour
        /// values.
        /// </summary>
        color Color;

        /// <summary>
        /// Vertical pixel step between lines of text in the status panel and the windows.
        /// </summary>
        private const int statusTextHeight = 14;

        /// <summary>
        /// Maps scene names to the method Draw runs each frame. A name not added in the constructor
        /// makes Draw throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, SceneFunction> sceneList = new Dictionary<string, SceneFunction>();
        /// <summary>
        /// DxLib graphic handle of the sheet that every sprite is cut from.
        /// </summary>
        private int textureField;

        /// <summary>
        /// Mouse reader. Each method calls GetState again, so each one sees the current cursor
        /// position.
        /// </summary>
        private MouseState Mouse;

        public DrawScreen(GameManager GameManager, SoundPlayer soundPlayer) {

            m_GameManager = GameManager;
            m_soundPlayer = soundPlayer;
            // Loaded once. Every m_spriteBatch.Draw call below passes this handle together with a
            // source rectangle inside it.
            textureField = DX.LoadGraph( "./Graphic/king.bmp" );
            Color = new color();
            Mouse = new MouseState();

            CSVParser csvparser = new CSVParser();
            screenData = csvparser.parser( "./Data/screendata.csv" );
            pictureData = csvparser.parser( "./Data/picturedata.csv" );

            // Black pixels of the sheet are treated as transparent when drawn.
            DX.SetMaskTransColor( Color.Black );


            // "フィールド" and "魔王城" both run SceneField, so any difference between them has to come
            // from GameManager state.
            sceneList.Add("フィールド",SceneField);
            sceneList.Add("魔王城",SceneField);
            sceneList.Add("選択",SceneSelect);
            sceneList.Add("オープニング",SceneOpen);
            sceneList.Add("エンディング",SceneEnd);
        }


        /// <summary>
        /// Called once per frame. It runs the method for the current scene name, and that method
        /// may change m_GameManager.scene for the next frame.
        /// </summary>
        public void Draw() {

            sceneList[m_GameManager.scene]();

        }

        /// <summary>
        /// Draws first and handles input afterwards, so a click shows up in the next frame's
        /// drawing.
        /// </summary>
        public void SceneField() {

            DrawField();

            Update();

        }

        /// <summary>
        /// Draws the confirmation window over the field and runs only UpdateSelectWindow, so item
        /// and speed clicks are ignored while it is open.
        /// </summary>
        public void SceneSelect() {

            DrawField();
            DrawSelectWindow();

            UpdateSelectWindow();
            
        }

        /// <summary>
        /// Runs the blocking OpeningScene, then switches to the field scene and starts its sound,
        /// so the opening plays only once.
        /// </summary>
        public void SceneOpen() {

            OpeningScene scene = new OpeningScene("オープニング", m_GameManager.EtcData(), m_soundPlayer);
            scene.Exec();
            m_GameManager.scene = "フィールド";

            // SEを鳴らす
            m_soundPlayer.SoundManager().SoundPlay("フィールド");
        }

        /// <summary>
        /// Runs its own loop, flipping the screen itself, until a left click or until
        /// DX.ProcessMessage returns -1 (DxLib's quit signal). Only then does it play the "エンディング"
        /// sequence.
        /// </summary>
        public void SceneEnd() {
            while( true ) {

                // 画面を更新する
                DrawField();

                // エンディングウィンドウ
                DrawEndWindow();

                // The check comes before ScreenFlip, so the frame that sees the click is never
                // shown.
                if( Mouse.LeftClick() || (DX.ProcessMessage() == -1)) break;

                // 裏画面と表画面を入れ替え
                DX.ScreenFlip();

            }


            OpeningScene scene = new OpeningScene("エンディング", m_GameManager.EtcData(), m_soundPlayer);
            scene.Exec();
        }


        /// <summary>
        /// Input handling for the field scenes. UpdateItemSelect runs first, so a palette click
        /// changes SelectItem before UpdateItemPut reads it in the same frame.
        /// </summary>
        public void Update() {

            UpdateItemSelect();
            UpdateSpeedSelect();
            UpdateItemPut();


        }

        // フィールド描画

        private void DrawField() {

            // Draw order matters: panels first, then map tiles, items and units, so each later
            // layer covers the earlier ones. Hover text drawn from DrawMapTile lands on top of the
            // status frame already drawn here.
            DrawKing();

            // アイテム作成部
            DrawItemSelect();
            DrawSpeedSelect();

            DrawStatus();

            Vector3 mapposition = Vector3.Zero;
            // Z selects the map layer being shown; DrawItem and DrawUnit skip anything whose Z
            // differs.
            mapposition.Z = m_GameManager.drawmap;


            Vector2 vec = Vector2.Zero;

            // Visits every cell of the mapSizeX by mapSizeY grid; DrawMapTile converts the grid
            // coordinate to pixels itself.
            for( int x = 0; x < GameManager.mapSizeX; ++x ) {
                for( int y = 0; y < GameManager.mapSizeY; ++y ) {
                    mapposition.X = x;
                    mapposition.Y = y;



                    vec = new Vector2(mapposition.X,mapposition.Y);
                    DrawMapTile(m_GameManager.Map(mapposition).name, vec);
                }
            }

            // アイテム描画
            DrawItem();

            DrawUnit();


            // Called once per field draw.
            m_soundPlayer.SoundPlay();
        }


        /// <summary>
        /// Draws one map cell at grid coordinate position. When the mouse is over that cell, it
        /// also draws a half-transparent preview of the selected item and the hover text for the
        /// unit or tile there.
        /// </summary>
        private void DrawMapTile(string tileName, Vector2 position) {

            var data = m_GameManager.MapData();


            var mapposition = position;
            // Grid to screen: pixel = cell * tileSize + the "マップ座標" offset. For example, cell 3
            // with a tileSize of 16 and an offset of 100 gives 148. DrawItem, DrawUnit and
            // UpdateItemPut use the same formula.
            position *= GameManager.tileSize;
            position.X += int.Parse(screenData["マップ座標"]["画像X"]);
            position.Y += int.Parse(screenData["マップ座標"]["画像Y"]);



            string suffix;
            // Switches between two tile frames every N frames, where N is the "フレームアニメーション" value.
            // With N = 30, Frame 45 gives 1 (odd, columns 画像X/画像Y) and Frame 70 gives 2 (even,
            // columns 画像X2/画像Y2), so every tile entry needs both column pairs.
            if( (int)(m_GameManager.Frame / double.Parse(m_GameManager.EtcData()["フレームアニメーション"]["要素"]))%2 == 0) {
                suffix = "2";
            }
            else {
                suffix = "";
            }

            m_spriteBatch.Draw(textureField,
                position,
                new Rectangle(int.Parse(data[tileName]["画像X" + suffix]),
                int.Parse(data[tileName]["画像Y" + suffix]),
                GameManager.tileSize,
                GameManager.tileSize),
                Color.White);

            //マウス座標比較

            MouseState gmouse = Mouse.GetState();
            // A 1 by 1 rectangle at the cursor, so Intersects acts as a point-in-tile test.
            var mouse = new Rectangle(gmouse.X, gmouse.Y, 1, 1);


            //文字表示

            if( mouse.Intersects(new Rectangle((int)position.X, (int)position.Y, GameManager.tileSize, GameManager.tileSize)) ) {
                ItemManager im = m_GameManager.ItemManager();
                // Rebuilds the 3D map coordinate from mapposition, the grid position kept before
                // it was scaled to pixels.
                Vector3 pos = new Vector3( mapposition.X , mapposition.Y, m_GameManager.drawmap );

                // 大前提、草でなければ建てれない、また床、穴で門、棺ではなく、テント以外
                // アイテムが足りない
                if( (m_GameManager.Map(pos).name == "草" ||
                    m_GameManager.Map(pos).name == "床" || m_GameManager.Map(pos).name == "穴" || m_GameManager.Map(pos).name == "門" || m_GameManager.Map(pos).name == "棺") &&
                    (m_GameManager.Map(pos).name != "床" && m_GameManager.Map(pos).name != "穴" && m_GameManager.Map(pos).name != "門" && m_GameManager.Map(pos).name != "棺" ||
                      im.SelectItem != "テント") &&
                    int.Parse(im.ItemData[im.SelectItem]["金額"]) <= m_GameManager.gold ) {

                    // The preview appears only when three things hold. The tile must be "草", "床",
                    // "穴", "門" or "棺". The item must not be "テント" unless the tile is "草". The
                    // item's 金額 must be at most gold. So a tent over "床" shows nothing. Blend mode
                    // 1 with 128 draws at half alpha, and mode 0 restores normal drawing
                    // afterwards.
                    DX.SetDrawBlendMode(1,128);
                    m_spriteBatch.Draw(textureField, position, new Rectangle(
                        int.Parse(im.ItemData[im.SelectItem]["画像X"]),
                        int.Parse(im.ItemData[im.SelectItem]["画像Y"]),GameManager.tileSize,GameManager.tileSize), Color.White);
                    DX.SetDrawBlendMode(0,0);


                }

                // A unit on the cell takes precedence over the tile's own テキスト.
                if( MapUnitCheck(pos) != null )
                    DrawUnitText(MapUnitCheck(pos));
                else
                    DrawStatusText(m_GameManager.MapData()[tileName]["テキスト"]);

            }
        }



        /// <summary>
        /// Draws each item on the shown layer at its grid position, using the sprite coordinates
        /// that ItemData gives for its name.
        /// </summary>
        private void DrawItem() {

            Vector2 position;


            foreach( Item item in m_GameManager.ItemManager().ItemList()) {
                if( item.Position.Z != m_GameManager.drawmap ) continue;

                position = new Vector2(item.Position.X, item.Position.Y);
                position *= GameManager.tileSize;
                position.X += int.Parse(screenData["マップ座標"]["画像X"]);
                position.Y += int.Parse(screenData["マップ座標"]["画像Y"]);

                m_spriteBatch.Draw(textureField,
                    position,
                    new Rectangle(int.Parse(m_GameManager.ItemManager().ItemData[item.Name]["画像X"]),
                    int.Parse(m_GameManager.ItemManager().ItemData[item.Name]["画像Y"]),
                    GameManager.tileSize,
                    GameManager.tileSize),
                    Color.White);

           }
        }

        /// <summary>
        /// Returns the first unit whose full position, layer included, equals mapposition, or null
        /// if none does.
        /// </summary>
        private Unit MapUnitCheck(Vector3 mapposition) {
            foreach( Unit unit in m_GameManager.UnitManager().UnitList()) {
                if( unit.Position != mapposition ) continue;

                return unit;
            }

            return null;
        }

        /// <summary>
        /// Same search over the item list; returns the first match or null.
        /// </summary>
        private Item MapItemCheck(Vector3 mapposition) {
            foreach( Item item in m_GameManager.ItemManager().ItemList()) {
                if( item.Position != mapposition ) continue;

                return item;
            }

            return null;
        }



        /*
         * DrawGauge
         * 引数１ここにゲージ画像の座標を入力。
         * 引数２ここにゲージの色。
         * 引数３ここに現在のステータスの値。
         * 引数４ここに最大のステータスの値。
         */
        private void DrawGauge(Rectangle rectangle, int color, double status, double max_status) {

            // Fills the whole rectangle black as the gauge background. With max_status 0 only this
            // background is drawn, which also avoids dividing by zero.
            DX.DrawBox(
                rectangle.X,
                rectangle.Y,
                rectangle.X + rectangle.Width,
                rectangle.Y + rectangle.Height,
                Color.Black, DX.TRUE);

            // 最大値が0なら終了
            if(max_status == 0) { return; }

            // 座標の調整
            rectangle.X++;
            // Together with the X step on the line above and the height change below, this insets
            // the bar one pixel on every side of the background.
            rectangle.Y++;
            rectangle.Height -= 2;


            // Width値の更新
            rectangle.Width = Math.Max(1, (int)((rectangle.Width - 2) * ( status / max_status )));

            // The bar width is the inner width scaled by status / max_status, and never less than
            // 1. Width 32 with HP 5 of 20 gives (32 - 2) * 0.25 = 7.5, truncated to 7, and HP 0
            // still shows a 1 pixel bar.
            DX.DrawBox(
                rectangle.X,
                rectangle.Y,
                rectangle.X + rectangle.Width,
                rectangle.Y + rectangle.Height,
                color, DX.TRUE);

            // ゲージ本体はHPの数値によって長さを変化させてDrawBox
        }

        /*
         * DrawUnit
         * マップ上のユニットとHPゲージを描画する。
         */
        private void DrawUnit() {
            // Sprite coordinates come from UnitData, looked up by each unit's name.
            var unitmanager = m_GameManager.UnitManager();

            Vector2 position = Vector2.Zero;

            foreach (var unit in unitmanager.UnitList()) {
                if (unit.Position.Z != m_GameManager.drawmap) continue;

                // Pixel position of the unit, using the same grid formula as DrawMapTile.
                position = new Vector2(unit.Position.X, unit.Position.Y) * GameManager.tileSize;
                position.X += int.Parse(screenData["マップ座標"]["画像X"]);
                position.Y += int.Parse(screenData["マップ座標"]["画像Y"]);

                m_spriteBatch.Draw(textureField,
                    position,
                    new Rectangle(int.Parse(unitmanager.UnitData()[unit.Name]["画像X"]),
                    int.Parse(unitmanager.UnitData()[unit.Name]["画像Y"]),
                    GameManager.tileSize,
                    GameManager.tileSize),
                    Color.White);

                // ゲージ本体はHPの数値によって長さを変化させてDrawBox
                DrawGauge(new Rectangle((int)position.X, (int)position.Y + GameManager.tileSize - 3, GameManager.tileSize, 3), DX.GetColor(228, 118, 90), unit.Hp, unit.Mhp);

                // Label offsets inside the tile: the level goes at (x+1, y+12), then Y moves back
                // by 10 so the item marks sit on a row at y+2.
                position.X += 1;
                position.Y += 12;

                // Only units in camp "me" show a level.
                if (unit.Camp == "me") {
                    DX.DrawString((int)position.X, (int)position.Y, unit.Level.ToString(), Color.White);
                }

                position.Y -= 10;


                // Each ATK or DEF entry adds a mark 10 pixels right of the previous one; other
                // statuses draw nothing.
                foreach( var item in unit.ItemTimeList()) {

                    if( item.Status == "ATK" ) {
                        DX.DrawString((int)position.X, (int)position.Y, "剣", Color.White);
                        position.X += 10;
                    }

                    if( item.Status == "DEF" ) {
                        DX.DrawString((int)position.X, (int)position.Y, "盾", Color.White);
                        position.X += 10;
                    }
                }

            }

        }

        /// <summary>
        /// Draws the king's frame and picture, and shows a line of text while the cursor is over
        /// the picture.
        /// </summary>
        private void DrawKing() {
  

            Vector2 position = Vector2.Zero;

            // The frame is 48 pixels wider and taller than the picture, and the picture sits one
            // tile in from the frame's top-left corner.
            DrawFrame( int.Parse(screenData["王様座標"]["画像X"]), int.Parse(screenData["王様座標"]["画像Y"]),
                       int.Parse(pictureData[  "王様"   ]["画像W"])+48,int.Parse(pictureData[  "王様"   ]["画像H"])+48 );

            position.X += (int.Parse( screenData[ "王様座標" ][ "画像X" ] ) + GameManager.tileSize);
            position.Y += (int.Parse( screenData[ "王様座標" ][ "画像Y" ] ) + GameManager.tileSize);


            m_spriteBatch.Draw( textureField,
                position,
                PictureRectangle("王様"),
                Color.White);


            MouseState gmouse = Mouse.GetState();

            // The hit area matches the drawn picture exactly: same origin, with the picture's own
            // width and height.
            var mouse = new Rectangle(
                int.Parse( screenData[ "王様座標" ][ "画像X" ] ) + GameManager.tileSize,
                int.Parse( screenData[ "王様座標" ][ "画像Y" ] ) + GameManager.tileSize,
                int.Parse( pictureData[ "王様" ][ "画像W" ] ),
                int.Parse( pictureData[ "王様" ][ "画像H" ] ) );



            if( mouse.Intersects( gmouse.Rectangle() )) {
                DrawStatusText("わしじゃ");
            }

        }


        /// <summary>
        /// Lays out the ItemData entries four per row: entry n goes to column n % 4 and row n / 4,
        /// so entry n = 5 lands in column 1, row 1. The "削除" entry is pushed three columns further
        /// right. UpdateItemSelect repeats this layout for hit-testing and must stay identical.
        /// </summary>
        private void DrawItemSelect() {
            Vector2 position = Vector2.Zero;
            var im = m_GameManager.ItemManager();

            int listpos = 0;
            foreach( var item in im.ItemData) {

                position = Vector2.Zero;


                position.X = listpos % 4 * GameManager.tileSize;
                if( item.Key == "削除") position.X += GameManager.tileSize * 3;
 
                position.Y = listpos / 4 * GameManager.tileSize;

                // The grid starts one tile inside the "アイテム座標" origin.
                position.X += (int.Parse( screenData[ "アイテム座標" ][ "画像X" ] ) + GameManager.tileSize);
                position.Y += (int.Parse( screenData[ "アイテム座標" ][ "画像Y" ] ) + GameManager.tileSize);


                // An unselected entry gets a frame behind its icon; the selected one instead gets
                // the selection picture drawn over it.
                if (im.SelectItem != item.Key ) {
                    // 枠
                    m_spriteBatch.Draw(textureField,
                       position,
                       PictureRectangle("アイテム枠"),
                       Color.White);
                }

               
                m_spriteBatch.Draw(textureField,
                    position,
                    new Rectangle(
                    int.Parse(item.Value["画像X"]),
                    int.Parse(item.Value["画像Y"]),GameManager.tileSize, GameManager.tileSize),Color.White);


                if (im.SelectItem == item.Key) {
                    // 選択
                    m_spriteBatch.Draw(textureField,
                       position,
                       PictureRectangle("アイテム選択"),
                       Color.White);
                }

                listpos++;
            }
        }

        /// <summary>
        /// Draws the four speed buttons in a column starting at "速度座標". While the cursor is over a
        /// button, its "_ON" picture is drawn instead.
        /// </summary>
        private void DrawSpeedSelect() {
            Vector2 position = Vector2.Zero;


            MouseState gmouse = Mouse.GetState();
            var mouse = new Rectangle(gmouse.X, gmouse.Y, 1,1);


            position.X += int.Parse( screenData[ "速度座標" ][ "画像X" ] );
            position.Y += int.Parse( screenData[ "速度座標" ][ "画像Y" ] );


            string[] speedname = {
                "速度" + "STOP",
                "速度" + "SLOW",
                "速度" + "MID",
                "速度" + "FAST"
            };


            for( int x = 0; x < 4; ++x ) {

                // 枠
                var rect = new Rectangle((int)position.X, (int)position.Y, PictureRectangle(speedname[x]).Width, PictureRectangle(speedname[x]).Height);

                // The hover box uses the base picture's size, the same box UpdateSpeedSelect tests
                // clicks against.
                string suffix;
                if( rect.Intersects( mouse) ) {
                    suffix = "_ON";
                }
                else {
                    suffix = "";
                }

                m_spriteBatch.Draw(textureField,
   position,
   PictureRectangle(speedname[x]+suffix),
   Color.White);

                // Steps down by the height of the picture actually drawn, while UpdateSpeedSelect
                // steps by the base picture. The hit boxes therefore line up only while each "_ON"
                // picture has the same height as its base picture.
                position.Y += PictureRectangle(speedname[x] + suffix).Height;

            }
        }


        /// <summary>
        /// Draws the status panel frame and three lines: the day, the speed name as stored in
        /// GameManager, and gold.
        /// </summary>
        private void DrawStatus() {

            DrawFrame( int.Parse(screenData["ステータス座標"]["画像X"]), int.Parse(screenData["ステータス座標"]["画像Y"]),
                       int.Parse(screenData["ステータス座標"]["画像W"]),int.Parse(screenData["ステータス座標"]["画像H"]) );

            Vector2 position;


            // 少しずらす
            position.X = int.Parse(screenData["ステータス座標"]["画像X"])+GameManager.tileSize+5;
            // Text starts one tile plus 5 pixels in from the panel corner, inside the border tiles
            // drawn by DrawFrame.
            position.Y = int.Parse(screenData["ステータス座標"]["画像Y"])+GameManager.tileSize+5;

            DX.DrawString((int)position.X, (int)position.Y, "DAY " + m_GameManager.day.ToString(), Color.Status);
            position.Y += statusTextHeight;

            DX.DrawString((int)position.X, (int)position.Y, m_GameManager.speed, Color.Status);
            position.Y += statusTextHeight;

            DX.DrawString((int)position.X, (int)position.Y, "GOLD " + m_GameManager.gold.ToString(), Color.Status);


        }

        /// <summary>
        /// Writes hover text in the status panel 48 pixels below the three status lines. Text wraps
        /// every 8 characters, one line per statusTextHeight, and several calls in one frame draw
        /// over the same spot.
        /// </summary>
        private void DrawStatusText(string text) {

            Vector2 position;

            // 少しずらす
            position.X = int.Parse(screenData["ステータス座標"]["画像X"]) + GameManager.tileSize + 5;
            position.Y = int.Parse(screenData["ステータス座標"]["画像Y"]) + GameManager.tileSize + 5 + 48;

            var texts =  substringAtCount( text, 8 );



            foreach ( var t in texts ) {

                DX.DrawString((int)position.X, (int)position.Y, t, Color.Status);

                position.Y += statusTextHeight;
            }

        }

        /// <summary>
        /// Writes a unit's stats at the same spot as DrawStatusText: level (camp "me" only), HP as
        /// current/max, attack and defence, then its item marks and description.
        /// </summary>
        private void DrawUnitText(Unit unit) {

            Vector2 position;

            // 少しずらす
            position.X = int.Parse(screenData["ステータス座標"]["画像X"]) + GameManager.tileSize + 5;
            position.Y = int.Parse(screenData["ステータス座標"]["画像Y"]) + GameManager.tileSize + 5 + 48;

            

            if (unit.Camp == "me") {
                DX.DrawString((int)position.X, (int)position.Y, "レベル " + unit.Level.ToString(), Color.Status);
                position.Y += statusTextHeight;
            }

            DX.DrawString((int)position.X, (int)position.Y, "HP " + unit.Hp.ToString()+ "/" + unit.Mhp.ToString(), Color.Status);
            position.Y += statusTextHeight;


            DX.DrawString((int)position.X, (int)position.Y, "こうげき " + unit.Atk.ToString(), Color.Status);
            position.Y += statusTextHeight;

            DX.DrawString((int)position.X, (int)position.Y, "ぼうぎょ " + unit.Def.ToString(), Color.Status);
            position.Y += statusTextHeight;


            // Item marks shift X by 10 each without moving Y, so the description lines that follow
            // start from that shifted X on the same row.
            if( unit.Camp == "me" ) {
                // アイテム表示
                foreach( var item in unit.ItemTimeList() ) {

                    if( item.Status == "ATK" ) {
                        DX.DrawString((int)position.X, (int)position.Y, "剣", Color.Status);
                        position.X += 10;
                    }

                    if( item.Status == "DEF" ) {
                        DX.DrawString((int)position.X, (int)position.Y, "盾", Color.Status);
                        position.X += 10;
                    }
                }



            }

            // The description comes from UnitData for the unit's name and is wrapped at 8
            // characters.
            var texts = substringAtCount(m_GameManager.UnitManager().UnitData()[unit.Name]["テキスト"], 8);

            foreach( var t in texts ) {

              DX.DrawString( (int)position.X, (int)position.Y, t, Color.Status );

              position.Y += statusTextHeight;
          }



        }


        /// <summary>
        /// Splits source into consecutive pieces of count characters, with the last piece shorter.
        /// "ABCDEFGHIJ" with count 8 gives "ABCDEFGH" and "IJ", and an empty string gives an empty
        /// list.
        /// </summary>
        private List<string> substringAtCount(string source, int count) {

            var values = new List<string>();

            // Number of pieces, rounded up: 10 characters / 8 = 1.25, so 2.
            int substrCount = (int)Math.Ceiling((double)source.Length / count);

            

            //指定文字数にsubstringメソッドで文字列を切り分けてListに追加する
            for( int i = 0 ; i < substrCount ; i++ ) {
                int substrIndex = count * i;

                //切り分け開始位置が文字列数以下だった場合のみループに入る
                if( substrIndex >= source.Length ) {
                    break;
                }

                //切り分け開始位置+文字数が文字列数以下だった場合はString.Lengthを使用
                if( substrIndex + count > source.Length ) {
                    values.Add( source.Substring( substrIndex ) );
                } else {
                    values.Add( source.Substring( substrIndex, count ) );
                }
            }

            return values;
        }


        // 王選択ウィンドウ
        private void DrawSelectWindow() {
            

            // Confirmation window: a filled black box at "選択ウィンドウ座標", two message lines from
            // EtcData, then the YES and NO buttons.
            DX.DrawBox(
                int.Parse(screenData["選択ウィンドウ座標"]["画像X"]),
                int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]),
                int.Parse(screenData["選択ウィンドウ座標"]["画像X"]) + int.Parse(screenData["選択ウィンドウ座標"]["画像W"]),
                int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]) + int.Parse(screenData["選択ウィンドウ座標"]["画像H"]),
                Color.Black, DX.TRUE);

            Vector2 position;
            // 少しずらす
            position.X = int.Parse(screenData["選択ウィンドウ座標"]["画像X"]) + GameManager.tileSize + 5;
            position.Y = int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]) + GameManager.tileSize + 5;
            DX.DrawString((int)position.X, (int)position.Y, m_GameManager.EtcData()["移動ウィンドウメッセージ1"]["要素"], Color.White);
            position.Y += statusTextHeight;

            DX.DrawString((int)position.X, (int)position.Y, m_GameManager.EtcData()["移動ウィンドウメッセージ2"]["要素"], Color.White);
            position.Y += statusTextHeight;

            // YES選択と、NO選択
            // YES画像選択(グレー
            // NO画像(ボタン

            MouseState gmouse = Mouse.GetState();

            // Each button's hit box is its "選択YES"/"選択NO" screen position with the size of the
            // "YES"/"NO" picture, the same box UpdateSelectWindow tests for clicks. While a button
            // is hovered, its "_ON" picture is drawn instead.
            var checkPicture = new Rectangle(int.Parse(screenData[ "選択YES" ][ "画像X" ]), int.Parse(screenData[ "選択YES" ][ "画像Y" ]),
                int.Parse( pictureData[ "YES" ][ "画像W" ] ),int.Parse( pictureData[ "YES" ][ "画像H" ] ));

            if (checkPicture.Intersects(gmouse.Rectangle())) {
                m_spriteBatch.Draw(textureField, new Vector2(int.Parse(screenData[ "選択YES" ][ "画像X" ]), int.Parse( screenData[ "選択YES" ][ "画像Y" ] )), PictureRectangle("YES_ON"), Color.White);
            }
            else
                m_spriteBatch.Draw(textureField, new Vector2(int.Parse(screenData[ "選択YES" ][ "画像X" ]), int.Parse( screenData[ "選択YES" ][ "画像Y" ] )), PictureRectangle("YES"), Color.White);




            checkPicture = new Rectangle(int.Parse(screenData[ "選択NO" ][ "画像X" ]), int.Parse(screenData[ "選択NO" ][ "画像Y" ]),
                 int.Parse( pictureData[ "NO" ][ "画像W" ] ), int.Parse( pictureData[ "NO" ][ "画像H" ] ));

            if (checkPicture.Intersects(gmouse.Rectangle())) {
                m_spriteBatch.Draw(textureField, new Vector2(int.Parse(screenData[ "選択NO" ][ "画像X" ]), int.Parse( screenData[ "選択NO" ][ "画像Y" ] )), PictureRectangle("NO_ON"), Color.White);
            }
            else
                m_spriteBatch.Draw(textureField, new Vector2(int.Parse(screenData[ "選択NO" ][ "画像X" ]), int.Parse( screenData[ "選択NO" ][ "画像Y" ] )), PictureRectangle("NO"), Color.White);





        }


        /// <summary>
        /// Uses the same box and text offset as the confirmation window, with one fixed line of
        /// text.
        /// </summary>
        private void DrawEndWindow() {
            DX.DrawBox(
                int.Parse(screenData["選択ウィンドウ座標"]["画像X"]),
                int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]),
                int.Parse(screenData["選択ウィンドウ座標"]["画像X"]) + int.Parse(screenData["選択ウィンドウ座標"]["画像W"]),
                int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]) + int.Parse(screenData["選択ウィンドウ座標"]["画像H"]),
                Color.Black, DX.TRUE);

            Vector2 position;
            // 少しずらす
            position.X = int.Parse(screenData["選択ウィンドウ座標"]["画像X"]) + GameManager.tileSize + 5;
            position.Y = int.Parse(screenData["選択ウィンドウ座標"]["画像Y"]) + GameManager.tileSize + 5;
            DX.DrawString((int)position.X, (int)position.Y, "まおうを　たおした", Color.White);

        }



        /*
         * 枠を描画する。
         * このメソッドは、ウィンドウ枠の描画を担当する。
         * 第一、第二引数に描画する枠の左上の座標を入力する。
         * 第三、第四引数に描画する枠の横、縦の長さを入力する。
         */ 
        private void DrawFrame(int x, int y, int w, int h) {


            Vector2 position;
            string tileName = "";


            var data = m_GameManager.MapData();

            // Walks the area in tile steps and picks a border piece from MapData by name. The
            // checks run in order and later ones overwrite earlier ones, so corners ("┌", "┐",
            // "└", "┘") win over edges ("左", "上", "右", "下").
            for(int i=x; i < x + w; i+=GameManager.tileSize) {
                for(int j = y; j< y + h; j += GameManager.tileSize) {


                    position.X = i;
                    position.Y = j;

                    // 四隅の判定
                    if( i == x ) tileName = "左";
                    if( j == y ) tileName = "上";
                    // A tile counts as the right or bottom edge once it reaches or passes the far
                    // side. When the size is not a multiple of tileSize, the last tile overhangs:
                    // w = 40 with tileSize 16 draws columns at x, x+16 and x+32, the last reaching
                    // x+48.
                    if( i + GameManager.tileSize >= x + w ) tileName = "右";
                    if( j + GameManager.tileSize >= y + h)  tileName = "下";
                    if( i == x && j == y ) tileName = "┌";
                    if( i + GameManager.tileSize >= x + w && j == y ) tileName = "┐";
                    if( i == x && j + GameManager.tileSize >= y + h ) tileName = "└";
                    if( i + GameManager.tileSize >= x + w && j + GameManager.tileSize >= y + h ) tileName = "┘";

                    // 中身の判定
                    if (i != x && j != y && i + GameManager.tileSize < x + w && j + GameManager.tileSize < y + h) {
                        // Interior cells are left undrawn, so whatever was drawn there earlier
                        // shows through.
                        continue;                        
                    }


                    m_spriteBatch.Draw(textureField,
                        position,
                        new Rectangle(int.Parse(data[tileName]["画像X"]),
                        int.Parse(data[tileName]["画像Y"]),
                        GameManager.tileSize,
                        GameManager.tileSize),
                        Color.White);

                }
            }

        }



        // 速度変更操作
        private void UpdateSpeedSelect() {
            // Rebuilds the speed button column with the same start and step as DrawSpeedSelect. A
            // click on a button sets GameManager.speed to that button's name and plays a button
            // sound.
            Vector2 position = Vector2.Zero;

            MouseState gmouse = Mouse.GetState();
            Rectangle mouse = new Rectangle(gmouse.X, gmouse.Y, 1, 1);

            position.X += int.Parse( screenData[ "速度座標" ][ "画像X" ] );
            position.Y += int.Parse( screenData[ "速度座標" ][ "画像Y" ] );

            string[] speed = {
                "STOP",
                "SLOW",
                "MID",
                "FAST"
            };

            string[] speedname = new string[4];


            for (int x = 0; x < 4; ++x) {
                

                speedname[x] = "速度" + speed[x];


                var rect = new Rectangle((int)position.X, (int)position.Y, PictureRectangle( speedname[x] ).Width, PictureRectangle( speedname[x] ).Height);

                if (rect.Intersects(mouse) && gmouse.LeftClick()) {
                    // Stores the bare name ("STOP" and so on), which DrawStatus prints unchanged.
                    m_GameManager.speed = speed[x];
                    m_GameManager.SoundManager().SoundPlay("ボタン音");
                }

                position.Y += PictureRectangle(speedname[x]).Height;
            }
        }



        /// <summary>
        /// Finds the map cell under a left click on the shown layer, then either deletes there or
        /// places the selected item. The item's 金額 is charged only when the ItemManager call
        /// reports success.
        /// </summary>
        private void UpdateItemPut() {
            Vector2 position = Vector2.Zero;
            Vector3 mapposition = Vector3.Zero;

            MouseState gmouse = Mouse.GetState();
            Rectangle mouse = new Rectangle(gmouse.X, gmouse.Y, 1, 1);



            Rectangle rectangle;

            
            // Scans every cell rather than dividing the cursor position, so only points inside the
            // grid can match.
            for( int x = 0; x < GameManager.mapSizeX; ++x ) {
                for( int y = 0; y < GameManager.mapSizeY; ++y ) {
                    position.X = x;
                    position.Y = y;

                    position *= GameManager.tileSize;
                    position.X += int.Parse( screenData[ "マップ座標" ][ "画像X" ] );
                    position.Y += int.Parse( screenData[ "マップ座標" ][ "画像Y" ] );

                    // 入った時
                    rectangle = new Rectangle((int)position.X, (int)position.Y, GameManager.tileSize, GameManager.tileSize);
                    if( !rectangle.Intersects(mouse) ) continue;
                    // 左クリックしたとき
                    if( !gmouse.LeftClick() ) continue;

                    // Undoes the pixel formula to recover the grid cell, which equals x and y.
                    mapposition.X = (position.X - int.Parse(screenData["マップ座標"]["画像X"])) / GameManager.tileSize;
                    mapposition.Y = (position.Y - int.Parse(screenData["マップ座標"]["画像Y"])) / GameManager.tileSize;
                    mapposition.Z = m_GameManager.drawmap;


                    // アイテムの作成


                    // アイテムが足りるかどうか
                    if( m_GameManager.ItemManager().SelectItem == "削除" && m_GameManager.gold >= int.Parse(m_GameManager.ItemManager().ItemData[m_GameManager.ItemManager().SelectItem]["金額"])) {

                        // 削除
                        if( m_GameManager.ItemManager().Deleter(mapposition) ) {
                            // With "削除" selected, the cost is checked before trying. The branch
                            // ends with continue whether or not Deleter succeeded, so a delete
                            // never falls through to placing.
                            m_GameManager.SoundManager().SoundPlay("削除音");
                            m_GameManager.gold -= int.Parse(m_GameManager.ItemManager().ItemData[m_GameManager.ItemManager().SelectItem]["金額"]);
                        }
                        continue;
                    }

                    // お金が足りているなら
                    if( m_GameManager.gold >= int.Parse(m_GameManager.ItemManager().ItemData[m_GameManager.ItemManager().SelectItem]["金額"])) {


                        // Reached for any other selected item when gold covers its 金額; ItemMake
                        // decides whether the cell accepts it.
                        if( m_GameManager.ItemManager().ItemMake(m_GameManager.ItemManager().SelectItem, mapposition)) {
                            m_GameManager.gold -= int.Parse(m_GameManager.ItemManager().ItemData[m_GameManager.ItemManager().SelectItem]["金額"]);
                            m_GameManager.SoundManager().SoundPlay("設置音");
                        }

                        continue;
                        
                    }


                }

            }



        }

        /// <summary>
        /// Hit-tests the item palette with the same layout as DrawItemSelect. A left click selects
        /// that entry, and hovering shows its テキスト followed by its 金額 in the status panel.
        /// </summary>
        private void UpdateItemSelect() {

            Vector2 position = Vector2.Zero;

            MouseState gmouse = Mouse.GetState();
            Rectangle mouse = new Rectangle(gmouse.X, gmouse.Y, 1,1);




            var im = m_GameManager.ItemManager();

            int listpos = 0;
            foreach( var item in im.ItemData) {

                position = Vector2.Zero;


                position.X = listpos % 4 * GameManager.tileSize;
                if( item.Key == "削除") position.X += GameManager.tileSize * 3;
 
                position.Y = listpos / 4 * GameManager.tileSize;

                position.X += (int.Parse( screenData[ "アイテム座標" ][ "画像X" ] ) + GameManager.tileSize);
                position.Y += (int.Parse( screenData[ "アイテム座標" ][ "画像Y" ] ) + GameManager.tileSize);


                // マウス当たり判定
                var rect = new Rectangle((int)position.X, (int)position.Y, GameManager.tileSize, GameManager.tileSize);
                if (rect.Intersects(mouse)) {

                    if( gmouse.LeftClick() ) {
                        m_GameManager.SoundManager().SoundPlay("ボタン音");
                        m_GameManager.ItemManager().SelectItem = item.Key;

                    }
                    // ステータス部分の表示

                    DrawStatusText(item.Value["テキスト"] + item.Value["金額"]);


                }
                listpos++;
            }


        }

        /// <summary>
        /// Handles the confirmation window buttons: YES switches the scene to "魔王城" and NO back to
        /// "フィールド", each with a button sound.
        /// </summary>
        private void UpdateSelectWindow() {

            MouseState gmouse = Mouse.GetState();

            
            // 入った時
            var rect = new Rectangle(
                int.Parse(screenData["選択YES"]["画像X"]),
                int.Parse(screenData["選択YES"]["画像Y"]),
            int.Parse( pictureData[ "YES" ][ "画像W" ] ),
            int.Parse( pictureData[ "YES" ][ "画像H" ] ));
            var mouse = new Rectangle(gmouse.X, gmouse.Y, 1, 1);



            // YES reads the left button directly from DX.GetMouseInput, while NO goes through
            // MouseState.LeftClick.
            if(rect.Intersects(mouse) && ( DX.GetMouseInput() & DX.MOUSE_INPUT_LEFT) != 0) {

                m_GameManager.SoundManager().SoundPlay("ボタン音");

                m_GameManager.scene = "魔王城";
            }


            rect = new Rectangle(
                int.Parse(screenData["選択NO"]["画像X"]),
                int.Parse(screenData["選択NO"]["画像Y"]),
            int.Parse( pictureData[ "NO" ][ "画像W" ] ),
            int.Parse( pictureData[ "NO" ][ "画像H" ] ));

            if( rect.Intersects(mouse) && gmouse.LeftClick() ) {

                m_GameManager.SoundManager().SoundPlay("ボタン音");

                m_GameManager.scene = "フィールド";
            }


        }

        /// <summary>
        /// Builds a source rectangle in the sheet from a pictureData entry; throws if the name is
        /// missing or a value is not an integer.
        /// </summary>
        private Rectangle PictureRectangle(string name) {
            return new Rectangle(
                int.Parse(pictureData[name]["画像X"]),
                int.Parse(pictureData[name]["画像Y"]),
                int.Parse(pictureData[name]["画像W"]),
                int.Parse(pictureData[name]["画像H"]));

        }

    }
}

/*
 * Runs the day clock for the field and castle scenes. Update switches the background music when
 * the scene changes, counts frames, and calls NextDay every N frames, where N comes from the frame
 * setting chosen by speed. NextDay moves units, resolves deaths and on-death skills, applies items
 * to hero-camp units standing on them, spawns units from map tiles, handles pits, stairs and the
 * demon tile, then checks scene changes and the ending. The map array built in MapStatusInit is
 * the same array UnitManager and ItemManager receive, so tile edits made here are visible to them.
 * Gold and per-camp death counts accumulate across days.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using DxLibDLL;

namespace king
{
    /// <summary>
    /// One map cell: tile name, a move flag that gates monster spawns in NextDay, and its grid
    /// position. Because this is a struct, NameChange only alters the value it is called on, so
    /// NextDay calls it directly on the array element.
    /// </summary>
    public struct mapData
    {
        public string  name;
        public bool move;
        public Vector3 position;

        public void NameChange(string s_name)
        {
            name = s_name;
        }
    }

    class GameManager
    {
        /// <summary>
        /// The map is 20 by 20 cells on two layers; Z is compared with drawmap, where 0 is the
        /// field and 1 is the castle.
        /// </summary>
        public const int mapSizeX = 20,mapSizeY = 20,mapSizeZ = 2;

        public const int tileSize = 24;

        /// <summary>
        /// Rows of mapdata.csv, keyed by row name and then column name to cell text; MapFactory
        /// uses them to build the grid.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> mapData;
        /// <summary>
        /// General settings table; values are read from its 要素 column, for example the starting
        /// gold, the frame interval and the hero spawn interval.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_etcData;


        /// <summary>
        /// Indexed [x, y, z]; units look up their cell by casting their Position components to int.
        /// </summary>
        private mapData[, ,] map;
        private List<mapData> mapStatus = new List<mapData>();

        private ItemManager itemManager;
        private UnitManager unitManager;
        private SoundManager soundManager;

        public int Frame
        {
            get { return frame; }
            set { frame = value; }
        }

        private Random rand = new Random();

        /// <summary>
        /// Init seeds only the "me" and "enemy" keys, and NextDay increments the key for the dead
        /// unit's Camp, so every camp must be one of these two.
        /// </summary>
        private Dictionary<string, int> m_deadUnit = new Dictionary<string, int>();

        /// <summary>
        /// day starts at 0, and 0 % n is 0, so heroes and gate units can appear on the very first
        /// NextDay.
        /// </summary>
        public int day = 0,gold =0;
        /// <summary>
        /// Only フィールド and 魔王城 advance time in Update; every other scene returns early.
        /// </summary>
        public string scene = "オープニング";
        public int drawmap = 0;
        private int frame = 0;
        /// <summary>
        /// Selects the frame interval key, for example "フレームSLOW".
        /// </summary>
        public string speed = "SLOW";

        private delegate void ActionFunction(Unit user);

        /// <summary>
        /// Maps an on-death skill name to its handler; NextDay indexes this by skill.name, so every
        /// skill with use 死亡 needs an entry here.
        /// </summary>
        private Dictionary<string, ActionFunction> actionList = new Dictionary<string, ActionFunction>();


        /// <summary>
        /// Shares SoundPlayer's SoundManager, whose queued tasks SoundPlayer.SoundPlay later plays
        /// and clears.
        /// </summary>
        public GameManager(Dictionary<string, Dictionary<string, string>> etcData,SoundPlayer soundPlayer)
        {
            m_etcData = etcData;
            soundManager = soundPlayer.SoundManager();

            Init();
        }

        /// <summary>
        /// The map and managers are built first. The starting gold is parsed last and throws if the
        /// setting is not an integer.
        /// </summary>
        private void Init()
        {
            MapStatusInit();
            m_deadUnit["me"] = 0;
            m_deadUnit["enemy"] = 0;
            actionList.Add("復活", ActResurect);
            actionList.Add("剣落下", ActDrop);

            gold = int.Parse(m_etcData["初期所持金"]["要素"]);
        }

        /// <summary>
        /// The pits must be applied before UnitManager and ItemManager receive the map, because
        /// both keep this array, and BossMake then scans it for 王 and 棺 tiles.
        /// </summary>
        private void MapStatusInit()
        {

            CSVParser csvParser = new CSVParser();
            this.mapData = csvParser.parser("./Data/mapdata.csv");

            MapFactory factory = new MapFactory();
            map = factory.MapLoad("./Data/map.txt", mapSizeX, mapSizeY, mapSizeZ, this.mapData);
            map = factory.PitLoad(map, m_etcData);

            unitManager = new UnitManager(soundManager,map);
            itemManager = new ItemManager(map);

            unitManager.BossMake();
        }



        /// <summary>
        /// A BGM branch sets drawmap and then falls through to the frame counting, so the scene
        /// change and time advance happen in the same call.
        /// </summary>
        public void Update()
        {

            //シーンタイトル ----------------------- フィールド
            if(drawmap != 0 && scene == "フィールド")
            {
                soundManager.SoundPlay("フィールド"); //BGMチェンジ
                drawmap = 0;
            }
            //----------------------------------------- 魔王城
            else if(drawmap != 1 && scene == "魔王城")
            {
                soundManager.SoundPlay("魔王山"); //BGMチェンジ
                drawmap = 1;
            }
            else if (scene != "フィールド" && scene != "魔王城")
            {
                return;
            }

            Frame++;
            // An interval of 0 stops time here and also avoids a modulo by zero on the next line.
            if (int.Parse(m_etcData["フレーム" + speed]["要素"]) == 0) return;
            // For example, with an interval of 30, NextDay runs on frames 30, 60, 90 and so on.
            if (Frame % int.Parse(m_etcData["フレーム" + speed]["要素"])  == 0) NextDay();

        }

        /// <summary>
        /// Truncates the float coordinates and returns a copy of the cell; a position outside the
        /// grid throws.
        /// </summary>
        public mapData Map(Vector3 position)
        {
            return map[(int)position.X, (int)position.Y, (int)position.Z];
        }



        public Dictionary<string, Dictionary<string, string>> MapData()
        {
            return this.mapData;
        }

        public Dictionary<string, Dictionary<string, string>> EtcData()
        {
            return m_etcData;
        }

        public ItemManager ItemManager()
        {
            return itemManager;
        }

        public UnitManager UnitManager()
        {
            return unitManager;
        }



        private void NextDay()
        {
            unitManager.UnitMove(drawmap);

            // Iterates backward so that removing the current unit does not shift the units still
            // to be visited.
            for (int i = unitManager.UnitList().Count-1; i >= 0; i--)
            {
                if (!unitManager.UnitList()[i].Live)
                {
                    foreach (Skill skill in unitManager.UnitList()[i].SkillList())
                    {
                        // Each on-death skill rolls independently against its probability, so a
                        // unit can trigger several of them in one day.
                        if(skill.use == "死亡" && rand.NextDouble() < skill.probability)
                        {
                            actionList[skill.name](unitManager.UnitList()[i]);
                        }
                    }
                    // A skill such as 復活 may have revived the unit; it then stays, and its item
                    // timer cleanup is skipped for this day.
                    if (unitManager.UnitList()[i].Live) continue;
                    if(unitManager.UnitList()[i].Camp != "me")
                    {
                        // Only units outside the hero camp pay out gold, taken from their 金銭
                        // column in unitdata.
                        gold += int.Parse(unitManager.UnitData()[unitManager.UnitList()[i].Name]["金銭"]);
                    }
                    m_deadUnit[unitManager.UnitList()[i].Camp] = m_deadUnit[unitManager.UnitList()[i].Camp] + 1;
                    unitManager.UnitList().Remove(unitManager.UnitList()[i]);
                    continue;
                }
                // Expired item timers are removed from the end backward for the same index reason
                // as the outer loop.
                for (int j = unitManager.UnitList()[i].ItemTimeList().Count-1; j >= 0; j--)
                {
                    if (!unitManager.UnitList()[i].ItemTimeList()[j].Live)
                    {
                        unitManager.UnitList()[i].ItemTimeList().Remove(unitManager.UnitList()[i].ItemTimeList()[j]);
                    }
                }
            }

            

            //アイテム発生時処理
            foreach (Unit unit in unitManager.UnitList())
            {
                if (unit.Position.Z != drawmap) continue;
                if (unit.Camp != "me") continue;
                foreach (Item tempitem in itemManager.ItemList())
                {
                    // Sword and shield are skipped once the unit has two or more active timers, so
                    // a unit holding two buffs cannot pick up a third.
                    if ((tempitem.Name == "剣" || tempitem.Name == "盾") && unit.ItemTimeList().Count >= 2) continue;
                    if (unit.Position != tempitem.Position) continue;
                    tempitem.ItemUse(unit);
                    if (tempitem.Name == "剣" || tempitem.Name == "盾" || tempitem.Name == "薬")
                        soundManager.SoundPlay("アイテム取得音");
                }
            }
            // Runs after the loops, so ItemList is not changed while it is being enumerated.
            itemManager.ItemDelete();

            for (int x = 0; x <= map.GetUpperBound(0); x++)
            {
                for (int y = 0; y <= map.GetUpperBound(1); y++)
                {
                    for (int z = 0; z <= map.GetUpperBound(2); z++)
                    {
                        mapData tempmapdata = map[x, y, z];
                        // Only cells on the layer currently shown spawn anything.
                        if (tempmapdata.position.Z != drawmap) continue;

                        if (tempmapdata.name == "城")
                        {
                            // For example, with an interval of 5, heroes are offered on days 0, 5,
                            // 10 and so on; UnitMakeCastle does nothing if the castle cell is
                            // occupied.
                            if (day % int.Parse(m_etcData["勇者登場日数"]["要素"]) == 0)
                                unitManager.UnitMake(tempmapdata.name, tempmapdata.position);//勇者作成
                        }
                        if(tempmapdata.name == "門")
                        {
                            // The gate releases one queued unit on the same days, but only when
                            // the queue is not empty.
                            if(day % int.Parse(m_etcData["勇者登場日数"]["要素"]) == 0 && unitManager.UnitChargeList().Count != 0)
                            {
                                unitManager.ChargeUnitMake(tempmapdata.position);
                            }
                        }
                        foreach (string unit in unitManager.UnitData().Keys)
                        {
                            // A cell without the move flag spawns nothing; break leaves the
                            // unit-type loop for this cell.
                            if (!tempmapdata.move) break;
                            // Each unit type rolls separately; a roll above its 出現確率 skips it.
                            if (rand.NextDouble() > double.Parse(unitManager.UnitData()[unit]["出現確率"])) continue;
                            if (tempmapdata.name == "木" || tempmapdata.name == "草" || tempmapdata.name == "魔")
                            {
                                // The column name is built from the tile name, for example 木出現.
                                if (bool.Parse(unitManager.UnitData()[unit][tempmapdata.name + "出現"]))
                                {
                                    unitManager.MonsterMake(unit, tempmapdata.position);
                                }
                            }

                            //もんすたー
                            if(tempmapdata.position.Y > 10 && tempmapdata.position.Z == 0 && bool.Parse(unitManager.UnitData()[unit]["全出現"]))
                            {
                                unitManager.MonsterMake(unit, tempmapdata.position);
                            }
                        }
                    }
                }
            }

            // Units entering the demon tile are collected here and removed after the loop, because
            // removing them inside the foreach would invalidate the enumeration.
            List<Unit> tempUnit = new List<Unit>();
            foreach (Unit unit in unitManager.UnitList())
            {
                if (unit.Position.Z != drawmap) continue;
                // A hero on 穴 or any unit on 落 falls. The hero turns 穴 into 落, so from then on the
                // pit catches every unit.
                if ((unit.Camp == "me" && map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name == "穴") || map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name == "落")
                {
                    //おちないようにする
                    if (unit.Camp == "me" && map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name == "穴")
                        map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].NameChange("落");
                    unit.Stair(map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name, unitManager.UnitList(), map);
                    if (unit.Camp == "me") soundManager.SoundPlay("落とし穴音"); //音

                }

                // The cell is read again at the unit's current position, so a unit moved by the
                // pit step is checked against its new cell.
                if (map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name == "昇" || map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name == "降")
                    unit.Stair(map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name, unitManager.UnitList(), map);

                // A hero reaching 魔 switches the scene to 選択 and joins the charge queue, from
                // which a 門 tile later releases it.
                if (unit.Camp == "me" && map[(int)unit.Position.X, (int)unit.Position.Y, (int)unit.Position.Z].name == "魔")
                {
                    scene = "選択";
                    unitManager.UnitCharge(unit);
                    tempUnit.Add(unit);
                }

                if (unit.SkillHave("可変能力") != null)
                {
                    unit.ChangeStatus(unitManager.UnitList());
                }
            }
            foreach (Unit unit in tempUnit)
                unitManager.UnitList().Remove(unit);


            //カンオケ
            for (int i = unitManager.UnitList().Count - 1; i >= 0; i--)
            {
                if (unitManager.UnitList()[i].Position.Z != drawmap) continue;
                // A unit with the 敵発生 skill spawns 棺出現 types on its own cell; passing it as box
                // keeps its own presence from blocking the spawn.
                if(unitManager.UnitList()[i].SkillHave("敵発生") != null) 
                {
                    foreach (string unit in unitManager.UnitData().Keys)
                    {
                        if (!bool.Parse(unitManager.UnitData()[unit]["棺出現"])) continue;
                        if (rand.NextDouble() > double.Parse(unitManager.UnitData()[unit]["出現確率"])) continue;
                        unitManager.MonsterMake(unit, unitManager.UnitList()[i].Position, unitManager.UnitList()[i]);
                    }
                }
            }



            // Returns to the field once the queue is empty and no hero-camp unit remains off layer
            // 0.
            if (unitManager.UnitChargeList().Count == 0 && unitManager.UnitList().Find(PositionZFind) == null)
            {
                scene = "フィールド";
            }

            // With no まおう left, the scene becomes the ending and the results overwrite clear.txt.
            // Update then stops calling NextDay, so the file is written once.
            if (unitManager.UnitList().Find(BossFind) == null)
            {
                scene = "エンディング";
                StreamWriter sw = new StreamWriter("clear.txt");
                sw.WriteLine("クリア日数：" + day + "日");
                sw.WriteLine("所持金：＄" + gold);
                sw.WriteLine("死んだ勇者：" + m_deadUnit["me"] + "人");
                sw.WriteLine("倒した敵：" + m_deadUnit["enemy"] + "匹");
                sw.WriteLine("");
                sw.Flush();
                sw.Close();
            }
            // day advances last, so the first NextDay runs with day 0.
            day++;
        }

        /// <summary>
        /// Matches hero-camp units that are not on layer 0.
        /// </summary>
        private bool PositionZFind(Unit unit)
        {
            if (unit.Camp != "me") return false;
            if (unit.Position.Z == 0) return false;
            return true;
        }

        private bool BossFind(Unit unit)
        {
            if (unit.Name != "まおう") return false;
            return true;
        }

        /// <summary>
        /// Revives the unit with its maximum HP.
        /// </summary>
        private void ActResurect(Unit user)
        {
            user.Raise(user.Mhp);
        }

        /// <summary>
        /// Drops a sword item on the dying unit's cell.
        /// </summary>
        private void ActDrop(Unit user)
        {
            itemManager.ItemMake("剣",user.Position);
        }

        public SoundManager SoundManager()
        {
            return soundManager;
        }
    }
}

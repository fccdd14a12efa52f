/*
 * Owns the live unit list and a queue of units held off the map, building each unit from a row of
 * unitdata.csv. GameManager drives it: BossMake places the boss and coffins at startup, UnitMove
 * runs once per day, and the spawn methods are called from map tiles. Each spawn method returns
 * without adding a unit when the target position is already occupied. UnitCharge and
 * ChargeUnitMake move units from the queue to the field in first-in, first-out order. The map is
 * the same array GameManager holds, so tile changes made there are seen here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace king
{
    class UnitManager
    {
        private List<Unit> unitList = new List<Unit>();
        private List<Unit> chargeUnitList = new List<Unit>();
        private Dictionary<string, Dictionary<string, string>> m_unitData;
        private Dictionary<string, Dictionary<string, string>> m_statusData;
        private SoundManager m_soundManager;

        private delegate void Function(Vector3 position);
        /// <summary>
        /// Maps a tile name to its creator; only 城 is registered, so UnitMake with any other tile
        /// name throws.
        /// </summary>
        private Dictionary<string, Function> unitFactory = new Dictionary<string,Function>();
        private Random rand = new Random();

        private mapData[,,] m_map;

        public UnitManager(SoundManager soundManager,mapData[,,] map)
        {
            CSVParser csvParser = new CSVParser();
            m_unitData = csvParser.parser("./Data/unitdata.csv");
            m_statusData = csvParser.parser("./Data/statusdata.csv");
            unitFactory.Add("城", UnitMakeCastle);
            m_map = map;
            m_soundManager = soundManager;
        }

        public void UnitMake(string mapName, Vector3 position)
        {
            unitFactory[mapName].Invoke(position);
        }
        //モンスター-------------------------
        public void MonsterMake(string unitName, Vector3 position)
        {
            MonsterMake(unitName, position, null);
        }

        //段ボール作成用
        public void MonsterMake(string unitName, Vector3 position,Unit box)
        {
            foreach (Unit unit in unitList)
            {
                if (box == unit) continue;
                if (position == unit.Position) return;
            }

            Dictionary<string, string> tempdata = m_unitData[unitName];
            // HP, ATK and DEF are parsed as doubles from the row, and the camp comes from its 陣営
            // column.
            unitList.Add(new Unit(tempdata["名前"], double.Parse(tempdata["HP"]), double.Parse(tempdata["ATK"]), double.Parse(tempdata["DEF"]), tempdata["陣営"], position,m_statusData,m_unitData,m_soundManager));
        }
        //------------------------

        //魔王発生---------
        public void BossMake()
        {
            // foreach over the 3D array visits every cell on both layers; an occupied 王 or 棺 cell
            // is skipped.
            foreach (mapData map in m_map)
            {
                if (map.name == "王")
                {

                    if (unitList.Exists(unit => map.position == unit.Position)) continue;
                    Dictionary<string, string> tempdata = m_unitData["まおう"];
                    unitList.Add(new Unit(tempdata["名前"], double.Parse(tempdata["HP"]), double.Parse(tempdata["ATK"]), double.Parse(tempdata["DEF"]), tempdata["陣営"], map.position, m_statusData, m_unitData, m_soundManager));
                }

                if(map.name == "棺")
                {
                    if (unitList.Exists(unit => map.position == unit.Position)) continue;
                    Dictionary<string, string> tempdata = m_unitData["かんおけ"];
                    unitList.Add(new Unit(tempdata["名前"], double.Parse(tempdata["HP"]), double.Parse(tempdata["ATK"]), double.Parse(tempdata["DEF"]), tempdata["陣営"], map.position, m_statusData, m_unitData, m_soundManager));
                }


            }
        }

            //ユニット移動
        public void UnitMove(int drawmap)
        {
            foreach (Unit unit in unitList)
            {
                foreach(ItemTime itemtime in unit.ItemTimeList())
                {
                    itemtime.Move();
                }
                if(unit.Stuned())
                {
                    continue;
                }
                if (unit.Position.Z != drawmap) continue;
                if (unit.Attack(unitList,m_map))
                {
                    m_soundManager.SoundPlay("バトル音"); //音 
                    continue; 
                }
                unit.Move(unitList, m_map);
            }
        }

        //城-----------------
        private void UnitMakeCastle(Vector3 position)
        {
            // Picks uniformly among rows whose camp is not enemy; for example, with three such
            // rows, rand.Next(3) yields 0, 1 or 2.
            foreach (Unit unit in unitList)
            {
                if (position == unit.Position) return;
            }
            List<string> tempunit = new List<string>();
            foreach(string str in m_unitData.Keys)
            {
                if(m_unitData[str]["陣営"] == "enemy")
                {
                    continue;
                }
                tempunit.Add(str);
            }
            Dictionary<string, string> tempdata = m_unitData[tempunit[rand.Next(tempunit.Count)]];
            unitList.Add(new Unit(tempdata["名前"], double.Parse(tempdata["HP"]), double.Parse(tempdata["ATK"]), double.Parse(tempdata["DEF"]), tempdata["陣営"], position, m_statusData, m_unitData, m_soundManager));
            m_soundManager.SoundPlay("勇者発生");
        }

        /// <summary>
        /// Releases the oldest queued unit onto position; the caller must ensure the queue is not
        /// empty, as GameManager does before calling.
        /// </summary>
        public void ChargeUnitMake(Vector3 position)
        {
            foreach (Unit unit in unitList)
            {
                if (position == unit.Position) return;
            }

            Unit chargeUnit = chargeUnitList[0];
            chargeUnit.Down(position);
            chargeUnitList.Remove(chargeUnitList[0]);

            unitList.Add(chargeUnit);

        }
        public Dictionary<string, Dictionary<string, string>> UnitData()
        {
            return m_unitData;
        }
        public List<Unit> UnitList()
        {
            return unitList;
        }
        public List<Unit> UnitChargeList()
        {
            return chargeUnitList;
        }
        /// <summary>
        /// Only appends to the queue; GameManager removes the same unit from the live list after
        /// its loop.
        /// </summary>
        public void UnitCharge(Unit unit)
        {
            chargeUnitList.Add(unit);
        }
    }
}

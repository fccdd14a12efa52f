/*
 * Models a game unit on a three-index map grid: its stats, skills and timed stat bonuses, and how
 * it moves, takes stairs, attacks and levels. Movement uses two parallel tables keyed 0 to 5. The
 * check entry tests the destination through CheckPosition, the task entry shifts the position, and
 * Move and Stair must pass the same key to both. Attack finds one adjacent living enemy, lets a
 * 可変能力 target rebuild its stats, then applies either rolled skills through the action table or a
 * plain Atk minus Def hit. ItemTime bonuses add to Atk and Def and count down only in Stair.
 */
using System;
using System.Collections.Generic;
using DxLibDLL;
using Microsoft.Xna.Framework;
namespace king
{
    /// <summary>
    /// Holds one timed stat bonus. Move counts the day value down and marks the entry dead at zero
    /// or below. A bonus made with day 3 is dead after the third Move, and one made with 0 or less
    /// stays live until its first Move.
    /// </summary>
    class ItemTime
    {
        private string m_status;
        private double m_plusnum;
        private int m_day;
        private bool m_live;
        public ItemTime(string status, double plusnum, int day)
        {
            m_live = true;
            m_status = status;
            m_plusnum = plusnum;
            m_day = day;
        }
        public void Move()
        {
            m_day--;
            if (m_day <= 0) m_live = false;
        }
        public string Status
        {
            get { return m_status; }
        }
        public double Plusnum
        {
            get { return m_plusnum; }
        }
        public bool Live
        {
            get { return m_live; }
        }
    }
    /// <summary>
    /// probability is compared with Random.NextDouble, which lies in [0,1), so 1 or more always
    /// fires and 0 or less never does. Attack only rolls skills whose use is 攻撃.
    /// </summary>
    class Skill
    {
        public string name;
        public double probability;
        public string use;
    }
    class Unit
    {
        public List<ItemTime> ItemTimeList()
        {
            return itemTimeList;
        }
        public List<Skill> SkillList()
        {
            return skillList;
        }
        /// <summary>
        /// Returns the first skill with that name, or null when the unit lacks it. Attack relies on
        /// the null result to test for 周囲攻撃 and 可変能力.
        /// </summary>
        public Skill SkillHave(string name)
        {
            foreach(Skill s in skillList)
            {
                if(s.name == name)
                {
                    return s;
                }
            }
            return null;
        }

        /// <summary>
        /// レベル
        /// </summary>
        private int m_level = 0;
        /// <summary>
        /// 最大HP
        /// </summary>
        private double m_mhp;
        /// <summary>
        /// HP
        /// </summary>
        private double m_hp;
        /// <summary>
        /// 攻撃力
        /// </summary>
        private double m_atk;
        /// <summary>
        /// 防御力
        /// </summary>
        private double m_def;
        /// <summary>
        /// 名前
        /// </summary>
        private string m_name;
        /// <summary>
        /// 陣営
        /// </summary>
        private string m_camp;
        /// <summary>
        /// 生きてるか
        /// </summary>
        private bool m_live;
        /// <summary>
        /// スタン
        /// </summary>
        private int m_stun;
        /// <summary>
        /// 階段で移動直後
        /// </summary>
        private bool m_stair = false;
        /// <summary>
        /// 移動スイッチ
        /// </summary>
        private bool m_moveswitchon;
        /// <summary>
        /// 移動方向指定
        /// </summary>
        private int m_moveswitch;
        /// <summary>
        /// ステータスアイテム時間
        /// </summary>
        private List<ItemTime> itemTimeList = new List<ItemTime>();
        /// <summary>
        /// スキルリスト
        /// </summary>
        private List<Skill> skillList = new List<Skill>();
        /// <summary>
        /// 行動アクション
        /// </summary>
        private delegate void ActionFunction(Unit target,mapData[,,] map);
        /// <summary>
        /// 移動可能か判定するデリゲート
        /// </summary>
        private delegate bool CheckFunction(Vector3 position, List<Unit> unitList, mapData[,,] map);
        /// <summary>
        /// Funtionデリゲートの定義
        /// </summary>
        /// <param name="unitList"></param>
        /// <param name="map"></param>
        private delegate void Function(List<Unit> unitList, mapData[,,] map);
        /// <summary>
        /// 乱数
        /// </summary>
        private Random rand = new Random();
        /// <summary>
        /// 移動させる処理の登録
        /// </summary>
        private Dictionary<int, Function> taskList = new Dictionary<int, Function>();
        /// <summary>
        /// 移動できるかどうかの判定処理
        /// </summary>
        private Dictionary<int, CheckFunction> checkList = new Dictionary<int, CheckFunction>();

        /// <summary>
        /// ActionUse indexes this table directly, so a 攻撃 skill whose name is not one of the five
        /// keys added in the constructor throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, ActionFunction> actionList = new Dictionary<string, ActionFunction>();

        /// <summary>
        /// LevelUp and LevelDown read the 上昇HP, 上昇ATK and 上昇DEF columns of the レベルアップ row of this
        /// table.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_statusData;

        private Dictionary<string, Dictionary<string, string>> m_unitData;

        private SoundManager m_soundManager;
        /// <summary>
        /// 座標
        /// </summary>
        private Vector3 m_position;
        /// <summary>
        /// The unit starts at level 0 with full HP, since hp becomes both current and maximum.
        /// unitData must have a row for name with the columns 特技, 特技確率, 特技使用, 特技2, 特技2確率 and 特技2使用.
        /// An empty skill name adds no skill, and a non-numeric probability throws from
        /// double.Parse.
        /// </summary>
        public Unit(
            string name,
            double hp,
            double atk,
            double def,
            string camp,
            Vector3 position,
            Dictionary<string, Dictionary<string, string>> statusData,
            Dictionary<string, Dictionary<string, string>> unitData,
            SoundManager soundManager)
        {
            m_name = name;
            m_atk = atk;
            m_def = def;
            m_hp = hp;
            m_mhp = hp;
            m_camp = camp;
            m_position = position;
            m_live = true;
            
            m_statusData = statusData;
            m_moveswitchon = false;
            m_unitData = unitData;
            m_soundManager = soundManager;

            if (unitData[name]["特技"] != "")
            {
                Skill s = new Skill();
                s.name = unitData[name]["特技"];
                s.probability = double.Parse(unitData[name]["特技確率"]);
                s.use = unitData[name]["特技使用"];
                skillList.Add(s);
            }
            if (unitData[name]["特技2"] != "")
            {
                Skill s = new Skill();
                s.name = unitData[name]["特技2"];
                s.probability = double.Parse(unitData[name]["特技2確率"]);
                s.use = unitData[name]["特技2使用"];
                skillList.Add(s);
            }


            // Keys 0 to 3 match the values Arrow sets and rand.Next(4) returns, and keys 4 and 5
            // are used only by Stair. Each key here must pair with the same direction in
            // checkList.
            taskList.Add(0, MoveRight);
            taskList.Add(1, MoveLeft);
            taskList.Add(2, MoveUp);
            taskList.Add(3, MoveDown);
            taskList.Add(4, StairDown);
            taskList.Add(5, StairUp);

            checkList.Add(0, CheckRight);
            checkList.Add(1, CheckLeft);
            checkList.Add(2, CheckUp);
            checkList.Add(3, CheckDown);
            checkList.Add(4, CheckStairDown);
            checkList.Add(5, CheckStairUp);

            actionList.Add("森林化", ActForest);
            actionList.Add("スタン", ActStun);
            actionList.Add("痛恨", ActFatal);
            actionList.Add("ドレイン", ActDrain);
            actionList.Add("防御無視", ActThrough);
        }

        /// <summary>
        /// 陣営
        /// </summary>
        public string Camp
        {
            get { return m_camp; }
        }

        /// <summary>
        /// 移動方向指定
        /// </summary>
        /// <param name="name"></param>
        public void Arrow(string name)
        {
            // An unrecognised name still turns the switch on and keeps the previous direction,
            // which starts as 0 (right).
            m_moveswitchon = true;
            switch (name)
            {
                case "UP":
                    m_moveswitch = 2;
                    break;
                case "DOWN":
                    m_moveswitch = 3;
                    break;
                case "RIGHT":
                    m_moveswitch = 0;
                    break;
                case "LEFT":
                    m_moveswitch = 1;
                    break;
            }
        }
        /// <summary>
        /// ダメージを受ける
        /// </summary>
        /// <param name="number"></param>
        public void Damage(double number)
        {
            // Negative amounts are ignored, so Atk 5 against Def 7 gives -2 and changes nothing,
            // while Atk 10 against Def 4 removes 6 HP. HP at zero or below marks the unit dead.
            if (number < 0) return;
            m_hp -= number;
            if (m_hp <= 0) m_live = false;
        }

        /// <summary>
        /// かいふく
        /// </summary>
        /// <param name="number"></param>
        public void Heal(double number)
        {
            // Clamps HP to the maximum. LevelDown calls Heal(0) only for this clamp.
            m_hp += number;
            if (m_hp > m_mhp) m_hp = m_mhp;
        }

        /// <summary>
        /// Reiseする
        /// </summary>
        /// <param name="number"></param>
        public void Raise(double number)
        {
            // Revives only a dead unit, and the given value becomes HP without a cap at the
            // maximum.
            if (m_live) return;
            m_hp = number;
            m_live = true;
        }

        public void UseItem(string status,double plusnum,int day)
        {
            // Bonuses stack, so several entries with the same status all add to Atk or Def.
            itemTimeList.Add(new ItemTime(status, plusnum, day));
        }

        /// <summary>
        /// 攻撃。攻撃できればtrueを返し、できなければfalseを返す。
        /// </summary>
        /// <param name="unitList">ユニットリスト</param>
        /// <param name="map">座標map</param>
        /// <returns></returns>
        public bool Attack(List<Unit> unitList, mapData[,,] map)
        {

            // With 周囲攻撃 and a successful roll, the first adjacent living enemy in list order takes
            // a plain Atk minus Def hit and no other skill is rolled. Adjacent means the same Z
            // and a squared distance of at most 1, i.e. one step along X or Y. For example, (3,4)
            // and (4,4) give 1, while the diagonal (4,5) gives 2 and is out.
            if (SkillHave("周囲攻撃") != null&&rand.NextDouble()<SkillHave("周囲攻撃").probability)
            {

                foreach (Unit u in unitList)
                {
                    if (this.m_camp == u.Camp)
                    {
                        continue;
                    }
                    else if (!u.Live)
                    {
                        continue;
                    }
                    else if (Vector3.DistanceSquared(m_position, u.Position) <= 1 && m_position.Z == u.Position.Z)
                    {
                        // The target's stats are rebuilt before the damage is computed, so the hit
                        // uses its new Def.
                        if(u.SkillHave("可変能力")!=null)u.ChangeStatus(unitList);
                        u.Damage(this.Atk - u.Def);

                        // Only units in camp "me" gain a level from a kill.
                        if (!u.Live && m_camp == "me") LevelUp();
                        return true;
                    }
                }
            }
            else
            {
                foreach (Unit u in unitList)
                {
                    if (this.m_camp == u.Camp)
                    {
                        continue;
                    }
                    else if (!u.Live)
                    {
                        continue;
                    }
                    else if (Vector3.DistanceSquared(m_position, u.Position) <= 1 && m_position.Z == u.Position.Z)
                    {
                        bool use = false;
                        if (u.SkillHave("可変能力") != null) u.ChangeStatus(unitList);
                        // Each eligible skill is rolled on its own, so several can fire in one
                        // attack and each action deals its own damage. The plain hit below happens
                        // only when none fired.
                        foreach (Skill s in skillList)
                        {
                            if (s.name != "周囲攻撃" && s.use == "攻撃" && rand.NextDouble() < s.probability)
                            {
                                ActionUse(s.name, u, map);
                                use = true;
                            }
                        }
                        if (!use)
                        {
                            u.Damage(this.Atk - u.Def);
                        }

                        if (!u.Live && m_camp == "me") LevelUp();
                        // Returning here limits each call to one target, the first match in list
                        // order.
                        return true;
                    }
                }
            }
            // Reached when no living enemy is adjacent on the same Z.
            return false;
        }

        /// <summary>
        /// スキルを使う
        /// </summary>
        /// <param name="name"></param>
        /// <param name="target"></param>
        /// <param name="map"></param>
        public void ActionUse(string name, Unit target, mapData[,,] map)
        {
            actionList[name](target, map);
        }

        /// <summary>
        /// レベルアップ
        /// </summary>
        private void LevelUp()
        {
            // Raises max HP, Atk and Def by the レベルアップ row and heals by the same HP gain. With
            // 上昇HP 5, a unit at 12/20 becomes 17/25.
            m_level += 1;
            m_mhp += double.Parse(m_statusData["レベルアップ"]["上昇HP"]);
            m_atk += double.Parse(m_statusData["レベルアップ"]["上昇ATK"]);
            m_def += double.Parse(m_statusData["レベルアップ"]["上昇DEF"]);
            Heal(double.Parse(m_statusData["レベルアップ"]["上昇HP"]));
        }
        /// <summary>
        /// レベルダウン
        /// </summary>
        private void LevelDown()
        {
            m_level -= 1;
            // At level 0 the level drops to -1 and is reset to 0 with no stat loss, so LevelDown
            // never takes away more gains than levels were gained.
            if (m_level >= 0)
            {
                m_mhp -= double.Parse(m_statusData["レベルアップ"]["上昇HP"]);
                m_atk -= double.Parse(m_statusData["レベルアップ"]["上昇ATK"]);
                m_def -= double.Parse(m_statusData["レベルアップ"]["上昇DEF"]);
                if (m_hp > m_mhp) Heal(0);
            }
            else m_level = 0;
        }
        /// <summary>
        /// スタン
        /// </summary>
        /// <returns></returns>
        public bool Stuned()
        {
            // Each call while stunned uses up one stun count and returns true, so two Stun calls
            // make the next two calls return true.
            if (m_stun > 0)
            {
                m_stun--;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// スタンさせる
        /// </summary>
        private void Stun()
        {
            m_stun++;
        }

        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="unitList">ユニットリスト</param>
        /// <param name="map">座標map</param>
        public void Move(List<Unit> unitList, mapData[,,] map)
        {
            int random;
            // These two named units never move.
            if (Name == "まおう") return;
            if (Name == "かんおけ") return;

            // A random direction key from 0 to 3 is drawn on every call and is replaced when an
            // Arrow direction is set.
            random = rand.Next(4);
            if (m_moveswitchon == true)
            {
                random = m_moveswitch;
                // When the chosen direction is blocked, the switch is cleared so later calls fall
                // back to random moves. This call checks the same blocked key again below and so
                // does not move.
                if (!checkList[random](m_position, unitList, map))
                {
                    m_moveswitchon = false;
                }
            }

            if (checkList[random](m_position, unitList, map)) taskList[random](unitList, map);

        }

        /// <summary>
        /// 階段で上り下り
        /// </summary>
        /// <param name="stair"></param>
        /// <param name="unitList"></param>
        /// <param name="map"></param>
        public void Stair(string stair, List<Unit> unitList, mapData[,,] map)
        {
            int room;
            // 降 and 落 go down through key 4 (Y plus 5). Any other string goes up through key 5 (Y
            // minus 5).
            if (stair == "降" || stair == "落") room = 4;
            else room = 5;

            //「落」の場合
            if (stair == "落")
            {
                if (m_stair)//もし前の階で階段を使ったのなら
                {
                    if (rand.Next(10) < 1) m_stair = false;//10分の1の確率で次は落ちられるようにする
                    // This early return also skips the ItemTime countdown below.
                    return;
                }

                // Only 落 checks the destination. The other branch moves five rows without
                // CheckPosition, so the caller must only pass other values where the destination
                // is valid.
                if (checkList[room](m_position, unitList, map))
                {
                    taskList[room](unitList, map);

                    if (Camp == "me") m_soundManager.SoundPlay("階段音");
                }
            }
            else taskList[room](unitList, map);
            // Bonus timers count down only here, once per Stair call that gets this far; Move and
            // Attack never advance them.
            foreach(ItemTime i in itemTimeList)
            {
                i.Move();
            }


        }



        /// <summary>
        /// 右に移動する
        /// </summary>
        private void MoveRight(List<Unit> unitList, mapData[,,] map)
        {
            // Every ordinary step clears m_stair, so a later 落 can move again straight away.
            m_position.X += 1;
            m_stair = false;
        }

        /// <summary>
        /// 左に移動する
        /// </summary>
        private void MoveLeft(List<Unit> unitList, mapData[,,] map)
        {
            m_position.X -= 1;
            m_stair = false;
        }

        /// <summary>
        /// 上に移動する
        /// </summary>
        private void MoveUp(List<Unit> unitList, mapData[,,] map)
        {
            m_position.Y -= 1;
            m_stair = false;
        }

        /// <summary>
        /// 下に移動する
        /// </summary>
        private void MoveDown(List<Unit> unitList, mapData[,,] map)
        {
            m_position.Y += 1;
            m_stair = false;
        }

        /// <summary>
        /// 上り移動
        /// </summary>
        /// <param name="unitList"></param>
        /// <param name="map"></param>
        private void StairUp(List<Unit> unitList, mapData[,,] map)
        {
            // Stairs shift Y by five rows and leave X and Z unchanged.
            m_position.Y -= 5;
            m_stair = true;
        }

        /// <summary>
        /// 下り階段
        /// </summary>
        /// <param name="unitList"></param>
        /// <param name="map"></param>
        private void StairDown(List<Unit> unitList, mapData[,,] map)
        {
            m_position.Y += 5;
            m_stair = true;
        }

        /// <summary>
        /// 右に移動できるかどうか
        /// </summary>
        /// <param name="unitList">ユニットリスト</param>
        /// <param name="map"></param>
        private bool CheckRight(Vector3 position, List<Unit> unitList, mapData[,,] map)
        {
            // position is a copy of the Vector3 struct, so shifting it here tests the destination
            // without moving the unit.
            position.X += 1;
            return CheckPosition(position, unitList, map);
        }

        /// <summary>
        /// 左に移動できるかどうか
        /// </summary>
        /// <param name="unitList">ユニットリスト</param>
        /// <param name="map"></param>
        private bool CheckLeft(Vector3 position, List<Unit> unitList, mapData[,,] map)
        {
            position.X -= 1;
            return CheckPosition(position, unitList, map);
        }

        /// <summary>
        /// 上に移動できるかどうか
        /// </summary>
        /// <param name="unitList">ユニットリスト</param>
        /// <param name="map"></param>
        private bool CheckUp(Vector3 position, List<Unit> unitList, mapData[,,] map)
        {
            position.Y -= 1;
            return CheckPosition(position, unitList, map);
        }

        /// <summary>
        /// 下に移動できるかどうか
        /// </summary>
        /// <param name="unitList">ユニットリスト</param>
        /// <param name="map"></param>
        private bool CheckDown(Vector3 position, List<Unit> unitList, mapData[,,] map)
        {
            position.Y += 1;
            return CheckPosition(position, unitList, map);
        }

        /// <summary>
        /// 上り移動できるか
        /// </summary>
        /// <param name="unitList"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        private bool CheckStairUp(Vector3 position, List<Unit> unitList, mapData[,,] map)
        {
            position.Y -= 5;
            return CheckPosition(position, unitList, map);
        }
        /// <summary>
        /// 下り階段が使えるか
        /// </summary>
        /// <param name="unitList"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        private bool CheckStairDown(Vector3 position, List<Unit> unitList, mapData[,,] map)
        {
            position.Y += 5;
            return CheckPosition(position, unitList, map);
        }

        /// <summary>
        /// 移動できるか判定する
        /// </summary>
        /// <param name="position">移動先の場所</param>
        /// <param name="unitList">ユニットリスト</param>
        /// <param name="map">mapData</param>
        /// <returns></returns>
        private bool CheckPosition(Vector3 position, List<Unit> unitList, mapData[,,] map)
        {
            
            // X and Y are accepted from 0 to 20 inclusive, so map needs at least 21 entries in
            // those dimensions. Z is used as given.
            if (position.X > GameManager.mapSizeX) return false;
            if (position.X < 0) return false;
            if (position.Y > GameManager.mapSizeY) return false;
            if (position.Y < 0) return false;
            
            if (map[(int)position.X, (int)position.Y, (int)position.Z].move == false) return false;
            // Any unit already at the destination blocks it, whether or not it is alive.
            foreach (Unit u in unitList)
            {
                if (u.Position == position) return false;
            }


            return true;
        }

        /// <summary>
        /// 攻撃情報の定義
        /// </summary>
        /// <param name="target"></param>
        /// <param name="map"></param>
        private void ActForest(Unit target, mapData[,,] map)
        {
            // A 草 tile under the target becomes 木 before the normal hit, and other tiles are left
            // as they are.
            if (map[(int)target.Position.X, (int)target.Position.Y, (int)target.Position.Z].name == "草") map[(int)target.Position.X, (int)target.Position.Y, (int)target.Position.Z].name = "木";
            target.Damage(this.Atk - target.Def);
        }
        private void ActFatal(Unit target, mapData[,,] map)
        {
            // Atk is doubled before Def is subtracted, so Atk 6 against Def 4 deals 8 instead of
            // 2.
            target.Damage(this.Atk * 2 - target.Def);
        }
        private void ActStun(Unit target, mapData[,,] map)
        {
            target.Damage(this.Atk - target.Def);
            // Stun and LevelDown are private but reachable here because the target is also a Unit.
            target.Stun(); 
        }
        private void ActDrain(Unit target, mapData[,,] map)
        {
            target.Damage(this.Atk - target.Def);
            target.LevelDown();
        }
        private void ActThrough(Unit target, mapData[,,] map)
        {
            // Def is ignored entirely, so Atk 6 deals 6.
            target.Damage(this.Atk);
        }

        /// <summary>
        /// Sets this unit's base Atk to the lowest Def among adjacent enemies plus 1, and its base
        /// Def to their lowest Atk. Both values are read with item bonuses. For example, enemies at
        /// Atk 8/Def 3 and Atk 5/Def 6 give Atk 4 and Def 5.
        /// </summary>
        public void ChangeStatus(List<Unit> unitList)
        {
            double atkmin = 0;
            double defmin = 0;
            foreach(Unit u in unitList)
            {
                if (u == this) continue;
                if (m_camp == u.Camp)
                {
                    continue;
                }
                else if (Vector3.DistanceSquared(m_position, u.Position) <= 1 && m_position.Z == u.Position.Z)
                {
                    // Zero marks the minimums as unset, so the first adjacent enemy seeds both.
                    // With no adjacent enemy the result is Atk 1 and Def 0.
                    if (atkmin == 0)
                    {
                        atkmin = u.Atk;
                        defmin = u.Def;
                    }
                    atkmin = Math.Min(u.Atk, atkmin);
                    defmin = Math.Min(u.Def, defmin);
                }
            }
            m_atk = defmin + 1;
            // When the attacker is the only adjacent enemy and the target has no DEF bonus, the
            // target's Def becomes the attacker's Atk, so the plain hit in Attack deals 0.
            m_def = atkmin;
        }

        public void Down(Vector3 position)
        {
            // Sets the position directly with no bounds or occupancy check.
            m_position = position;
        }
        /// <summary>
        /// 名前
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// level
        /// </summary>
        /// <returns></returns>
        public int Level
        {
            get { return m_level; }
        }

        /// <summary>
        /// 攻撃力
        /// </summary>
        public double Atk
        {
            get
            {
                // Returns the base value plus the Plusnum of every ItemTime whose Status is ATK.
                double atk = m_atk;
                foreach(ItemTime i in itemTimeList)
                {
                    if (i.Status == "ATK") atk += i.Plusnum;
                }
                return atk; 
            }
        }

        /// <summary>
        /// 防御力
        /// </summary>
        public double Def
        {
            get
            {
                // Returns the base value plus the Plusnum of every ItemTime whose Status is DEF.
                double def = m_def;
                foreach (ItemTime i in itemTimeList)
                {
                    if (i.Status == "DEF") def += i.Plusnum;
                }
                return def;
            }
        }
        /// <summary>
        /// 最大HP
        /// </summary>
        public double Mhp
        {
            get { return m_mhp; }
        }

        /// <summary>
        /// HP
        /// </summary>
        public double Hp
        {
            get { return m_hp; }
        }

        /// <summary>
        /// 生きてるかどうか
        /// </summary>
        public bool Live
        {
            get { return m_live; }
        }

        /// <summary>
        /// 座標
        /// </summary>
        public Vector3 Position
        {
            // Returns a copy of the struct, so changing the result does not move the unit.
            get { return m_position; }
        }



    }

}

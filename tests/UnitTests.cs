/*
 * Checks Unit's fight and movement rules on units built straight from the status table and a
 * one-row unit table, without GameManager. Attack picks a living enemy in a side-adjacent cell of
 * the given list, deals attack less defence and may fire the unit's skill. The tests trace those
 * numbers, the level changes from kills and drains, the status a 可変能力 unit takes from its
 * neighbours, and the rows that Stair moves a unit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace king.Tests
{
    public class UnitTests
    {
        static readonly Dictionary<string, Dictionary<string, string>> Status = new CSVParser().parser("./Data/statusdata.csv");

        /// <summary>A unit with 20 HP at (x, 1, 0) whose one skill, if any, always fires.</summary>
        static Unit Make(string camp, double atk, double def, int x, string skill = "", string use = "攻撃")
        {
            var unitData = new Dictionary<string, Dictionary<string, string>>
            {
                ["u"] = new Dictionary<string, string>
                {
                    ["特技"] = skill, ["特技確率"] = "1", ["特技使用"] = use,
                    ["特技2"] = "", ["特技2確率"] = "0", ["特技2使用"] = ""
                }
            };
            return new Unit("u", 20, atk, def, camp, new Vector3(x, 1, 0), Status, unitData, new SoundManager());
        }

        static mapData[,,] Grass()
        {
            // Only row 1 is grass; the other cells keep the default mapData with no name.
            var map = new mapData[4, 3, 1];
            for (int x = 0; x < 4; x++) map[x, 1, 0].name = "草";
            return map;
        }

        [Fact]
        public void AttackHitsAnAdjacentLivingEnemyWithAttackLessDefence()
        {
            Unit attacker = Make("me", 10, 0, 1);
            Unit ally = Make("me", 1, 0, 0);
            Unit diagonal = Make("enemy", 1, 0, 2);
            // Moved to (2,2), it is diagonal to the attacker, so with only the ally at (0,1) there
            // is no target yet.
            diagonal.Down(new Vector3(2, 2, 0));
            var list = new List<Unit> { attacker, ally, diagonal };
            Assert.False(attacker.Attack(list, Grass()));

            Unit strong = Make("enemy", 1, 15, 2);
            list.Add(strong);
            Assert.True(attacker.Attack(list, Grass()));
            // Defence 15 over attack 10 leaves the HP at 20, though Attack still returns true.
            Assert.Equal(20, strong.Hp);
            // A new enemy at (2,1) with attack 15 hits the hero at (1,1), whose defence of 0 takes
            // all 15.
            Assert.True(Make("enemy", 15, 4, 2).Attack(list, Grass()));
            Assert.Equal(20 - 15, attacker.Hp);
        }

        /// <summary>
        /// Attack 10 against defence 4 does 6; 痛恨 doubles the attack first (20 − 4 = 16), 防御無視
        /// ignores the 4, and 森林化 turns the target's grass cell to 木.
        /// </summary>
        [Theory]
        [InlineData("森林化", 20 - 6, "木")]
        [InlineData("痛恨", 20 - (10 * 2 - 4), "草")]
        [InlineData("防御無視", 20 - 10, "草")]
        [InlineData("周囲攻撃", 20 - 6, "草")]
        [InlineData("スタン", 20 - 6, "草")]
        public void AttackSkillsActOnTheTarget(string skill, double hp, string tile)
        {
            Unit attacker = Make("me", 10, 0, 1, skill);
            Unit target = Make("enemy", 1, 4, 2);
            var map = Grass();

            Assert.True(attacker.Attack(new List<Unit> { attacker, target }, map));

            Assert.Equal(hp, target.Hp);
            Assert.Equal(tile, map[2, 1, 0].name);
            // Only スタン stuns, and Stuned reads the stun once, so a second call gives false.
            Assert.Equal(skill == "スタン", target.Stuned());
            Assert.False(target.Stuned());
        }

        [Fact]
        public void KillLevelsAHeroUpAndDrainLevelsItDownToZero()
        {
            Unit hero = Make("me", 30, 2, 1);
            hero.Damage(10);
            var list = new List<Unit> { hero, Make("enemy", 1, 0, 2) };
            hero.Attack(list, Grass());
            Assert.Equal(1, hero.Level);
            // One kill takes the hero from HP 10 to level 1: max HP goes from 20 to 25, HP from 10
            // to 15, attack from 30 to 32 and defence from 2 to 3.
            Assert.Equal(new double[] { 25, 15, 32, 3 }, new[] { hero.Mhp, hero.Hp, hero.Atk, hero.Def });

            Unit drainer = Make("enemy", 0, 0, 0, "ドレイン");
            list.Add(drainer);
            // The drainer at (0,1), with attack 0, takes the level back: max HP, attack and
            // defence drop to the level-0 values while HP stays at 15.
            drainer.Attack(list, Grass());
            Assert.Equal(0, hero.Level);
            Assert.Equal(new double[] { 20, 15, 30, 2 }, new[] { hero.Mhp, hero.Hp, hero.Atk, hero.Def });
            drainer.Attack(list, Grass());
            Assert.Equal(0, hero.Level);
            Assert.Equal(new double[] { 20, 15, 30, 2 }, new[] { hero.Mhp, hero.Hp, hero.Atk, hero.Def });
        }

        [Fact]
        public void VariableStatusTakesTheAdjacentEnemiesLowestDefencePlusOneAndLowestAttack()
        {
            Unit golem = Make("enemy", 1, 0, 1, "可変能力", "常時");
            var list = new List<Unit> { golem, Make("me", 8, 3, 0), Make("me", 5, 6, 2) };

            // The neighbours have defences 3 and 6 and attacks 8 and 5, so the golem's attack
            // becomes 3 + 1 = 4 and its defence 5.
            golem.ChangeStatus(list);
            Assert.Equal(new[] { 4.0, 5.0 }, new[] { golem.Atk, golem.Def });

            Unit hero = list[1];
            // The hero with attack 8 now does 8 − 5 = 3.
            Assert.True(hero.Attack(list, Grass()));
            Assert.Equal(20 - (8 - 5), golem.Hp);
        }

        [Fact]
        public void StairsMoveFiveRowsAndAPitOnlyWhenTheCellBelowIsFree()
        {
            var table = new CSVParser().parser("./Data/mapdata.csv");
            var map = new MapFactory().MapLoad("./Data/map.txt", 20, 20, 2, table);
            Unit climber = Make("me", 1, 1, 0);
            climber.Down(new Vector3(18, 16, 1));
            var list = new List<Unit> { climber };

            // 昇 moves the climber up five rows, from 16 to 11; 落 there leaves it in place; 降 moves
            // it five rows back down.
            climber.Stair("昇", list, map);
            Assert.Equal(new Vector3(18, 11, 1), climber.Position);
            climber.Stair("落", list, map);
            Assert.Equal(new Vector3(18, 11, 1), climber.Position);
            climber.Stair("降", list, map);
            Assert.Equal(new Vector3(18, 16, 1), climber.Position);

            Unit faller = Make("me", 1, 1, 0);
            faller.Down(new Vector3(5, 3, 1));
            climber.Down(new Vector3(5, 8, 1));
            list.Add(faller);
            // The climber at (5,8,1), five rows below, blocks the fall until it leaves the list.
            faller.Stair("落", list, map);
            Assert.Equal(new Vector3(5, 3, 1), faller.Position);
            list.Remove(climber);
            faller.Stair("落", list, map);
            Assert.Equal(new Vector3(5, 8, 1), faller.Position);
        }
    }
}

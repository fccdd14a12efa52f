/*
 * A map pickup whose effect is chosen by its name. The constructor binds each of the eight known
 * names to a handler, and ItemUse dispatches on m_name. A limited item clears Live after use so
 * that its owner can discard it. Arrow items redirect the unit, tent and potion heal, and sword
 * and shield give timed ATK or DEF boosts whose amounts and durations come from the status table.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace king
{
    class Item
    {
        private delegate void UseFunction(Unit tempunit);
        private string m_name;
        private Vector3 m_position;
        private bool m_live,m_limited;
        public string Name { get { return m_name; } }
        public Vector3 Position { get { return m_position; } }
        private Dictionary<string, Dictionary<string, string>> m_statusdata;
        private Dictionary<string, UseFunction> taskList = new Dictionary<string, UseFunction>();

        public Item(string name, Vector3 position,bool limited,Dictionary<string,Dictionary<string, string>> statusData)
        {
            m_name = name;
            m_position = position;
            m_limited = limited;
            m_live = true;
            m_statusdata = statusData;
            taskList.Add("上矢印", ItemUpArrow);
            taskList.Add("下矢印", ItemDownArrow);
            taskList.Add("右矢印", ItemRightArrow);
            taskList.Add("左矢印", ItemLeftArrow);
            taskList.Add("テント", ItemTent);
            taskList.Add("剣", ItemSword);
            taskList.Add("盾", ItemShield);
            taskList.Add("薬", ItemHeal);
        }

        /// <summary>
        /// A name outside the registered keys throws KeyNotFoundException. An unlimited item stays
        /// live and fires again each day a unit stands on it.
        /// </summary>
        public void ItemUse(Unit tempunit)
        {
            taskList[m_name].Invoke(tempunit);
            if (m_limited) m_live = false;
        }

        private void ItemUpArrow(Unit tempunit)
        {
            tempunit.Arrow("UP");
        }
        private void ItemDownArrow(Unit tempunit)
        {
            tempunit.Arrow("DOWN");
        }
        private void ItemRightArrow(Unit tempunit)
        {
            tempunit.Arrow("RIGHT");
        }
        private void ItemLeftArrow(Unit tempunit)
        {
            tempunit.Arrow("LEFT");
        }
        private void ItemTent(Unit tempunit)
        {
            // The tent heals by its 上昇HP column, while the potion below heals by the unit's full
            // Mhp.
            tempunit.Heal(double.Parse(m_statusdata["テント"]["上昇HP"]));        
        }
        private void ItemSword(Unit tempunit)
        {
            tempunit.UseItem("ATK",double.Parse(m_statusdata["剣"]["上昇ATK"]),int.Parse(m_statusdata["剣"]["効果日数"]));
        }
        private void ItemShield(Unit tempunit)
        {
            tempunit.UseItem("DEF", double.Parse(m_statusdata["盾"]["上昇DEF"]), int.Parse(m_statusdata["盾"]["効果日数"]));
        }
        private void ItemHeal(Unit tempunit)
        {
            tempunit.Heal(tempunit.Mhp);
        }

        public bool Live{ get { return m_live; } set{ m_live = value; } }
    }
}

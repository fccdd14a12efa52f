/*
 * Keeps the list of items placed on the map, built from rows of the item table and the status
 * table read at construction. ItemMake puts an item on an allowed tile and replaces any item
 * already at that position. Removal takes two steps: Deleter only marks the item at a position
 * dead, and ItemDelete later drops every dead item from the list.
 */
using System.Collections.Generic;
using DxLibDLL;
using Microsoft.Xna.Framework;

namespace king
{
    class ItemManager
    {
        /// <summary>
        /// Both tables are read once here. The map is kept by reference, so tile changes made
        /// elsewhere are seen by ItemMake.
        /// </summary>
        public ItemManager(mapData[,,] map)
        {
            CSVParser pa = new CSVParser();
            m_itemData = pa.parser("./Data/itemdata.csv");
            m_statusData = pa.parser("./Data/statusdata.csv");
            m_map = map;
            SelectItem = "上矢印";
        }

        /// <summary>
        /// アイテムリスト
        /// </summary>
        private List<Item> itemList = new List<Item>();
        /// <summary>
        /// 座標map
        /// </summary>
        private mapData[,,] m_map;
        /// <summary>
        /// アイテムのデータが入っている
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_itemData;

        /// <summary>
        /// ステータスのデータが入っている
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_statusData;
        /// <summary>
        /// アイテムのデータが入っている
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ItemData
        {
            get { return m_itemData; }
        }
        /// <summary>
        /// 選択されているアイテム
        /// </summary>
        private string m_selectItem;
        public string SelectItem
        {
            get { return m_selectItem; }
            set { m_selectItem = value; }
        }

        /// <summary>
        /// アイテムを作る
        /// </summary>
        /// <param name="itemName">アイテム名</param>
        /// <param name="position">アイテムの座標</param>
        public bool ItemMake(string itemName, Vector3 position)
        {
            // Items go only on tiles named 草, 床, 穴, 門 or 棺, and any other tile returns false. The
            // position is cast to int, so it must lie inside all three map dimensions.
            if(m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "草" ||
                m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "床" ||
                m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "穴" ||
                m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "門" ||
                m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "棺")
            {
                // テント is refused on the four non-草 tiles, so it can be placed only on 草.
                if(m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "床" ||
                    m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "穴" ||
                    m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "門" ||
                    m_map[(int)position.X, (int)position.Y, (int)position.Z].name == "棺") 
                {
                    if(itemName=="テント")
                    {
                        return false;
                    }
                }

                // Walking backwards keeps removals from skipping the next entry. This loop keeps
                // at most one item per position.
                for (int i = itemList.Count - 1; i >= 0; i--)
                {
                    if (position == itemList[i].Position)
                    {
                        itemList.Remove(itemList[i]);
                    }
                }

                Dictionary<string, string> dic = m_itemData[itemName];
                // itemName must be a key of the item table or a KeyNotFoundException is thrown.
                // Its リミテッド cell must read True or False for bool.Parse. The item also receives
                // the whole status table.
                itemList.Add(new Item(dic["名前"], position,  bool.Parse(m_itemData[itemName]["リミテッド"]),m_statusData));
                return true;
            }

            return false;
           
        }

        /// <summary>
        /// アイテムを削除する
        /// </summary>
        public void ItemDelete()
        {
            // The backward loop keeps indexes valid while dead entries are removed.
            for (int i = itemList.Count - 1; i >= 0; i--)
            {
                if (!itemList[i].Live) itemList.Remove(itemList[i]);
            }
        }

        /// <summary>
        /// アイテムを消す
        /// </summary>
        /// <param name="position">消すアイテムの座標</param>
        /// <returns></returns>
        public bool Deleter(Vector3 position)
        {
            // Marks only the last matching item and leaves it in the list until ItemDelete runs.
            // Returns false when no item is at that position.
            for (int i = itemList.Count - 1; i >= 0; i--)
            {
                if (itemList[i].Position == position)
                {
                    itemList[i].Live = false;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// アイテムリスト
        /// </summary>
        /// <returns></returns>
        public List<Item> ItemList()
        {
            // Returns the list itself, so callers see and can change the same items.
            return itemList;
        }
    }
}

/*
 * Builds three-dimensional mapData grids and places random pits that must leave a path. MapLoad
 * reads a text file into the grid, one character per tile, and takes each tile's passability from
 * a table. PitLoad scatters "穴" tiles over "床" tiles. It then floods outward from the first "門"
 * through NodeSearch, the direction probes and CheckPosition, and keeps the layout only when the
 * flood reaches a "王" tile. Otherwise it reverts and retries. NodeSearch depends on the checkList
 * table that PitLoad fills.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework;

namespace king
{
    class MapFactory
    {
        /// <summary>
        /// A direction probe returns the neighbouring node after appending it to nodeList, or null
        /// when that neighbour is already visited, out of range, a pit or impassable.
        /// </summary>
        private delegate Vector3? CheckFunction(List<Vector3> nodeList, Vector3 node, mapData[,,] map);

        /// <summary>
        /// Keys 0 to 3 are tried on every node; key 4 is tried only on "昇" tiles, so the
        /// registration order in PitLoad matters.
        /// </summary>
        private Dictionary<int, CheckFunction> checkList = new Dictionary<int, CheckFunction>();

        /// <summary>
        /// Each character's "侵入" column, parsed as a bool, becomes move, and a character with no
        /// row throws KeyNotFoundException. Example with 13 by 10 by 1: ten lines of 13 characters
        /// fill z = 0, the y wrap bumps z to 1, one more line is read and dropped, and the loop
        /// ends.
        /// </summary>
        public mapData[,,] MapLoad(string filename,int mapSizeX,int mapSizeY,int mapSizeZ,Dictionary<string,Dictionary<string,string>> mapDataTable) //オープニング・エンディング用
        {
            mapData[,,] returnMap = new mapData[mapSizeX, mapSizeY, mapSizeZ];

            StreamReader sr = new StreamReader(filename, Encoding.GetEncoding("SHIFT-JIS"));

            int x = 0;
            int y = 0;
            int z = 0;

            string textdata;

            while ((textdata = sr.ReadLine()) != null)
            {
                foreach (char mapObject in textdata)
                {
                    returnMap[x, y, z].name = mapObject.ToString();
                    returnMap[x, y, z].move = bool.Parse(mapDataTable[returnMap[x, y, z].name]["侵入"]);
                    returnMap[x, y, z].position = new Vector3(x, y, z);
                    x++;
                }

                if (x >= mapSizeX)
                {
                    x = 0;
                    y++;
                }

                if (y >= mapSizeY)
                {
                    y = 0;
                    z++;

                    // One line between z layers is consumed and discarded.
                    sr.ReadLine();

                    if (z >= mapSizeZ)
                    {
                        break;
                    }
                }
            }

            sr.Close();

            return returnMap;
        }

        public mapData[,,] PitLoad(mapData[,,] map,Dictionary<string,Dictionary<string,string>> etcData)
        {
            // Keys are added on every call, so a second PitLoad on the same instance throws
            // ArgumentException.
            this.checkList.Add(0, new CheckFunction(CheckRight));
            this.checkList.Add(1, new CheckFunction(CheckLeft));
            this.checkList.Add(2, new CheckFunction(CheckUp));
            this.checkList.Add(3, new CheckFunction(CheckDown));
            this.checkList.Add(4, new CheckFunction(CheckStairUp));

            // Retries until the reachability test passes; there is no attempt limit.
            while (true)
            {

                Random rand = new Random();

                // The first pass covers y 0 to 13. It makes a pit only where the tile five rows
                // further along Y passes the two-argument CheckPosition.
                for (int x = 0; x < GameManager.mapSizeX; x++)
                {
                    for (int y = 0; y < 14; y++)
                    {
                        for (int z = 0; z < GameManager.mapSizeZ; z++)
                        {
                            if (map[x, y, z].name == "床")
                            {
                                // A tile becomes a pit with probability 落とし穴率. With 0.1, a draw of
                                // 0.05 continues and a draw of 0.3 skips the tile.
                                if (rand.NextDouble() > double.Parse(etcData["落とし穴率"]["要素"])) continue;

                                if (CheckPosition(new Vector3(x, y + 5, z), map)) map[x, y, z].NameChange("穴");
                            }

                        }
                    }
                }


                // This second pass covers the whole array and skips the five-row test.
                foreach (mapData data in map)
                {
                    if (data.name == "床")
                    {
                        if (rand.NextDouble() > double.Parse(etcData["落とし穴率"]["要素"])) continue;

                        data.NameChange("穴");
                    }
                }

                // The first "門" in array order is the root; without one the flood starts at the
                // origin.
                Vector3 doorPosition = Vector3.Zero;

                foreach (mapData data in map)
                {
                    if (data.name == "門")
                    {
                        doorPosition = data.position;
                        break;
                    }
                }

                List<Vector3> nodelist = new List<Vector3>();
                Vector3 rootNode = doorPosition;
                nodelist.Add(rootNode);

                //経路の構築
                nodelist = this.NodeSearch(nodelist, rootNode, map);

                // A reached "王" adds 10, and each reached node at unit distance from it adds 1. A
                // score of 12 therefore means the king plus at least two neighbours are reachable.
                // Without a king the score stays below 12, because at most six unit neighbours
                // exist.
                int checkFindNode = 0;
                Vector3 findNode = Vector3.Zero;
                foreach (Vector3 node in nodelist)
                {
                    if (map[(int)node.X, (int)node.Y, (int)node.Z].name == "王")
                    {
                        checkFindNode += 10;
                        findNode = node;
                        break;
                    }
                }

                foreach (Vector3 node in nodelist)
                {
                    if (Vector3.DistanceSquared(node, findNode) == 1) checkFindNode++;
                }

                if (checkFindNode >= 12)
                {
                    break;
                }

                // Pits in y 0 to 13 return to "床" before the next attempt.
                for (int x = 0; x < GameManager.mapSizeX; x++)
                {
                    for (int y = 0; y < 14; y++)
                    {
                        for (int z = 0; z < GameManager.mapSizeZ; z++)
                        {
                            if (map[x, y, z].name == "穴")
                            {
                                map[x, y, z].NameChange("床");
                            }

                        }
                    }
                }
            }


            return map;
        }

        /// <summary>
        /// Depth-first flood that grows nodeList in place and returns it. Each accepted neighbour
        /// is already in the list before its recursive call, so CheckNode blocks revisits. From a
        /// "昇" tile endNumber is 5, which adds CheckStairUp.
        /// </summary>
        private List<Vector3> NodeSearch(List<Vector3> nodeList, Vector3 node, mapData[,,] map)
        {
            int endNumber = 4;
            Vector3 rootNode = node;

            if (map[(int)node.X, (int)node.Y, (int)node.Z].name == "昇") endNumber += 1;

            for (int i = 0; i < endNumber; i++)
            {
                node = rootNode;
                Vector3? childNode = checkList[i](nodeList, node, map);

                if (childNode != null)
                {
                    Vector3 children = (Vector3)childNode;

                    NodeSearch(nodeList, children, map);
                }
            }

            return nodeList;
        }

        private Vector3? CheckRight(List<Vector3> nodeList, Vector3 node, mapData[,,] map)
        {
            node.X += 1;

            if (CheckNode(nodeList, node) == false) return null;

            return CheckPosition(nodeList, node, map);
        }

        private Vector3? CheckLeft(List<Vector3> nodeList, Vector3 node, mapData[,,] map)
        {
            node.X -= 1;

            if (CheckNode(nodeList, node) == false) return null;

            return CheckPosition(nodeList, node, map);
        }

        /// <summary>
        /// Up means Y - 1 and Down means Y + 1.
        /// </summary>
        private Vector3? CheckUp(List<Vector3> nodeList, Vector3 node, mapData[,,] map)
        {
            node.Y -= 1;

            if (CheckNode(nodeList, node) == false) return null;

            return CheckPosition(nodeList, node, map);

        }

        private Vector3? CheckDown(List<Vector3> nodeList, Vector3 node, mapData[,,] map)
        {
            node.Y += 1;

            if (CheckNode(nodeList, node) == false) return null;

            return CheckPosition(nodeList, node, map);
        }

        /// <summary>
        /// A stair step moves five rows toward smaller Y, matching the y + 5 check in the first pit
        /// pass.
        /// </summary>
        private Vector3? CheckStairUp(List<Vector3> nodeList, Vector3 node, mapData[,,] map)
        {
            node.Y -= 5;


            if (CheckNode(nodeList, node) == false) return null;

            return CheckPosition(nodeList, node, map);
        }

        /// <summary>
        /// Z is used unchecked. A node is appended only after the bounds, pit and move tests pass,
        /// so a non-null return always matches a new list entry.
        /// </summary>
        private Vector3? CheckPosition(List<Vector3> nodeList, Vector3 node, mapData[,,] map)
        {
            if (node.X >= GameManager.mapSizeX)
            {
                return null;
            }

            if (node.X < 0)
            {
                return null;
            }

            if (node.Y >= GameManager.mapSizeY)
            {
                return null;
            }

            if (node.Y < 0)
            {
                return null;
            }

            if (map[(int)node.X, (int)node.Y, (int)node.Z].name == "穴") return null;

            if (map[(int)node.X, (int)node.Y, (int)node.Z].move == false)
            {
                return null;
            }

            nodeList.Add(node);
            return node;
        }

        /// <summary>
        /// Used for pit placement: same bounds and move tests, but no pit test and no append.
        /// </summary>
        private bool CheckPosition(Vector3 node, mapData[,,] map)
        {
            if (node.X >= GameManager.mapSizeX)
            {
                return false;
            }

            if (node.X < 0)
            {
                return false;
            }

            if (node.Y >= GameManager.mapSizeY)
            {
                return false;
            }

            if (node.Y < 0)
            {
                return false;
            }

            if (map[(int)node.X, (int)node.Y, (int)node.Z].move == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Linear scan with exact equality; coordinates come from whole-number steps, so they
        /// compare exactly.
        /// </summary>
        private bool CheckNode(List<Vector3> nodeList, Vector3 node)
        {
            foreach (Vector3 n in nodeList)
            {
                if (n == node) return false;
            }

            return true;
        }
    }
}

/*
 * Builds a grid map from a text file: each non-empty line is a row, and each character is a cell
 * symbol that is looked up in an XML chip definition set to get a chip type and a material. Once
 * the jagged array is filled, each cell is linked to its passable neighbours, including diagonals,
 * and one Ogre manual quad is created per cell in the scene. SearchPath runs A* over those
 * neighbour links. The SelectMapChip overloads find chips either from a unit's scene position or
 * by chip type. The query methods read data that Load builds, and Terminate destroys the visuals
 * Load created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Mogre;
using LanvoRio.SmallTactics.Core;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using System.Xml.Serialization;
using LanvoRio.Data;
using System.Reflection;
using log4net;
using LogManager = log4net.LogManager;

namespace LanvoRio.SmallTactics.GameObject
{
    public class Map
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static comparer shared by every Map and used by SearchPath to order its open list; the
        /// ordering rule lives in MapChipComparer.
        /// </summary>
        private static MapChipComparer m_mapChipComparer = new MapChipComparer();

        // MapChipを行・列で格納する。
        MapChip[][] m_mapData;

        /// <summary>
        /// Dataプロパティ
        /// </summary>
        public MapChip[][] Data
        {
            // Returns the array reference itself, so callers that change its elements change this
            // map.
            get { return m_mapData; }
        }

        /// <summary>
        /// 指定したマップデータファイル読み込んでマップ情報を構築する。
        /// </summary>
        public void Load(string mapDataFileName, string mapChipDefFileName)
        {
            try
            {
                // Both streams are closed once loading ends.
                using (FileStream mapDataStream = new FileStream(mapDataFileName, FileMode.Open))
                using (FileStream defStream = new FileStream(mapChipDefFileName, FileMode.Open))
                {
                    // LoadCommon reads the map stream to the end before it reads the definition
                    // stream.
                    LoadCommon(mapDataStream, defStream);
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged and rethrown, so the caller never goes on with no map.
                logger.ErrorFormat("Loading Map data failed. mapDataFileName: {0} mapChipDefFileName: {1} Exception: {2}", mapDataFileName, mapChipDefFileName, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Nothing here disposes the given streams, so the caller keeps ownership and must close
        /// them.
        /// </summary>
        public void Load(Stream mapDataStream, Stream mapChipDefStream)
        {
            try
            {
                // Failures are logged with the exception text and then rethrown unchanged.
                LoadCommon(mapDataStream, mapChipDefStream);
            }
            catch (System.Exception ex)
            {
                logger.ErrorFormat("Exception: Message: {0}", ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: read the text rows, deserialize the definitions, create
        /// every MapChip, link neighbours, then build visuals. MakeGraph reads the types of
        /// surrounding cells, so every cell must exist before linking. CreateMapVisual needs each
        /// chip's MaterialName.
        /// </summary>
        private void LoadCommon(Stream mapDataStream, Stream mapChipDefStream)
        {
            // マップデータファイルを開く。
            StreamReader streamReader = new StreamReader(mapDataStream, Encoding.UTF8);

            // マップデータファイル内の各行を格納する。
            List<String> lineList = new List<String>();

            // マップデータファイルを全行を読み込んでlineListに一時的に格納する。
            while (!streamReader.EndOfStream)
            {
                String line = streamReader.ReadLine();

                // 空行はロードしない。
                if (!String.IsNullOrEmpty(line))
                {
                    // Only truly empty lines are skipped; a line holding just spaces is kept as a
                    // row.
                    lineList.Add(line);
                }
            }

            // lineListの項目数が０の場合エラー報告して終了。
            if (lineList.Count == 0)
            {
                String message = String.Format("Loading Map file failed; lineList.Count == 0;");
                logger.ErrorFormat(message);
                // Inside Load this is caught, logged a second time with the file names, and
                // rethrown.
                throw new SmallTacticsExeption(message);
            }

            // mapChipDef.xmlのデシリアライズ
            MapChipDefinitionsType mapChipDefinitions = null;
            try
            {
                // Each MapChipDefinition supplies a one-character symbol, a type string and a
                // material name.
                mapChipDefinitions = (MapChipDefinitionsType)SerializationUtil.Deserialize(mapChipDefStream, typeof(MapChipDefinitionsType));
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("Loading MapChipDefinitions failed: Message: {0}", ex.ToString());
                throw ex;
            }

            // 配列の行数＝マップデータファイルの行数
            int rows = lineList.Count;

            // 配列の列数＝マップデータファイルの最初の行の文字数
            int cols = lineList[0].Length;

            // The column count comes from the first row only, so every row array gets that width.
            // A shorter later line makes the character index throw, and extra characters on a
            // longer line are ignored.
            m_mapData = new MapChip[rows][];

            // 指定された行・列の配列を生成する。
            for (int i = 0; i < m_mapData.Length; i++)
            {
                m_mapData[i] = new MapChip[cols];
            }

            // マップデータファイルの各文字に対応するMapChipを作る。
            for (int i = 0; i < m_mapData.Length; i++)
            {
                for (int j = 0; j < m_mapData[i].Length; j++)
                {
                    MapChipType type = MapChipType.Way;
                    String materialName = String.Empty;

                    // Each character is turned into a one-character string and compared with
                    // symbol, so '#' matches symbol "#". First() throws if no definition has that
                    // symbol, which aborts the load. If symbols repeat, the first definition in
                    // file order wins.
                    MapChipDefinitionType def = mapChipDefinitions.MapChipDefinition.Where(item => item.symbol == new string(lineList[i][j], 1)).First();
                    materialName = def.materialName;
                    // Enemy types map to the ComputerSide types and Player types to the PlayerSide
                    // types. Any unrecognised type string becomes Way, which makes that cell
                    // passable.
                    switch (def.type)
                    {
                        case "Way":
                            type = MapChipType.Way;
                            break;
                        case "Wall":
                            type = MapChipType.Wall;
                            break;
                        case "EnemyBase":
                            type = MapChipType.ComputerSideFortress;
                            break;
                        case "EnemyAssignmentPoint":
                            type = MapChipType.ComputerSideAssignmentPoint;
                            break;
                        case "PlayerBase":
                            type = MapChipType.PlayerSideFortress;
                            break;
                        case "PlayerAssignmentPoint":
                            type = MapChipType.PlayerSideAssignmentPoint;
                            break;
                        default:
                            type = MapChipType.Way;
                            break;
                    }
                    // Position is the cell centre, with the column on x and the row on z. With
                    // pitch p, row 2, column 3 sits at (3.5p, 0, 2.5p).
                    m_mapData[i][j] = new MapChip(type, materialName);

                    // 各マップないの座標は,各列は横軸なのでX、各行は縦軸なのでZに相当する。
                    m_mapData[i][j].Position = new Vector3((j + 0.5f) * Constants.Map_Pitch, 0, (i + 0.5f) * Constants.Map_Pitch);
                    // Every chip gets the same highlight material, whatever its type.
                    m_mapData[i][j].HighlightedMaterialName = "Application/Materials/MapChip/Highlighted";
                }
            }
            //隣接関係グラフの作成
            MakeGraph(m_mapData);

            // マップデータファイル読み込み後、Visual情報を生成する。
            CreateMapVisual();

        }

        /// <summary>
        /// Wall is absent from this list, so wall cells never appear in any NeighborsList.
        /// Fortresses and assignment points are as passable as Way.
        /// </summary>
        public static bool IsValidForPath(MapChip mapChip)
        {
            return
                mapChip.Type == MapChipType.ComputerSideAssignmentPoint ||
                mapChip.Type == MapChipType.ComputerSideFortress ||
                mapChip.Type == MapChipType.PlayerSideAssignmentPoint ||
                mapChip.Type == MapChipType.PlayerSideFortress ||
                mapChip.Type == MapChipType.Way;
        }

        /// <summary>
        /// Narrower than IsValidForPath: both fortress types are excluded, while assignment points
        /// and Way still pass.
        /// </summary>
        public static bool IsValidForPathSelection(MapChip mapChip)
        {
            return
                mapChip.Type == MapChipType.ComputerSideAssignmentPoint ||
                mapChip.Type == MapChipType.PlayerSideAssignmentPoint ||
                mapChip.Type == MapChipType.Way;
        }

        /// <summary>
        /// グラフを作るメソッド
        /// </summary>
        private static void MakeGraph(MapChip[][] mapData)
        {
            if (mapData == null)
            {
                String message = String.Format("mapData==null");
                logger.Error(message);
                throw new SmallTacticsExeption(message);
            }

            // Walls get outgoing links too, but since no cell links to a wall, a search never
            // enters one. The lists are only appended to, so the fresh chips LoadCommon creates
            // are what keep them free of duplicates.
            for (int i = 0; i < mapData.Length; i++)
            {
                for (int j = 0; j < mapData[i].Length; j++)
                {
                    // up
                    if ((i - 1 >= 0) && IsValidForPath(mapData[i - 1][j]))
                    {
                        // Neighbours are appended in this order: up, left, right, down, then the
                        // four diagonals. SearchPath visits them in that order.
                        mapData[i][j].NeighborsList.Add(mapData[i - 1][j]);
                    }

                    //left
                    if ((j - 1 >= 0) && IsValidForPath(mapData[i][j - 1]))
                    {
                        mapData[i][j].NeighborsList.Add(mapData[i][j - 1]);
                    }

                    //right
                    if ((j + 1 < mapData[i].Length) && IsValidForPath(mapData[i][j + 1]))
                    {
                        mapData[i][j].NeighborsList.Add(mapData[i][j + 1]);
                    }

                    //under
                    if ((i + 1 < mapData.Length) && IsValidForPath(mapData[i + 1][j]))
                    {
                        mapData[i][j].NeighborsList.Add(mapData[i + 1][j]);
                    }

                    // 左上
                    if ((i - 1 >= 0) && (j - 1 >= 0) && IsValidForPath(mapData[i - 1][j - 1]) && IsValidForPath(mapData[i - 1][j]) && IsValidForPath(mapData[i][j - 1]))
                    {
                        // A diagonal step needs both cells that share the corner to be passable.
                        // For the upper-left cell (i-1, j-1), both (i-1, j) and (i, j-1) must
                        // pass, so a path cannot slip between two walls that touch at a corner.
                        mapData[i][j].NeighborsList.Add(mapData[i - 1][j - 1]);
                    }

                    // 右上
                    if ((i - 1 >= 0) && (j + 1 < mapData[i - 1].Length) && IsValidForPath(mapData[i - 1][j + 1]) && IsValidForPath(mapData[i - 1][j]) && IsValidForPath(mapData[i][j + 1]))
                    {
                        mapData[i][j].NeighborsList.Add(mapData[i - 1][j + 1]);
                    }

                    // 左下
                    if ((i + 1 < mapData.Length) && (j - 1 >= 0) && IsValidForPath(mapData[i + 1][j - 1]) && IsValidForPath(mapData[i][j - 1]) && IsValidForPath(mapData[i + 1][j]))
                    {
                        mapData[i][j].NeighborsList.Add(mapData[i + 1][j - 1]);
                    }

                    // 右下
                    if ((i + 1 < mapData.Length) && (j + 1 < mapData[i + 1].Length) && IsValidForPath(mapData[i + 1][j + 1]) && IsValidForPath(mapData[i + 1][j]) && IsValidForPath(mapData[i][j + 1]))
                    {
                        mapData[i][j].NeighborsList.Add(mapData[i + 1][j + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// マップ用のVisualを生成する。
        /// </summary>
        private void CreateMapVisual()
        {
            if (m_mapData == null)
            {
                String message = "MapData empty: m_mapData == null.";
                throw new SmallTacticsExeption(message);
            }

            // Each quad is built in local x-z coordinates from (0,0,0) to (pitch,0,pitch), facing
            // +Y. Its node is placed at the cell's corner, so the quad covers the cell whose
            // centre is the chip's Position.
            float mapChipWidth = Constants.Map_Pitch;
            float mapChipHeight = Constants.Map_Pitch;
            for (int y = 0; y < m_mapData.Length; y++)
            {
                for (int x = 0; x < m_mapData[y].Length; x++)
                {
                    //四角の各馬s頂点の座標
                    float x0 = 0.0f;
                    float x1 = x0 + mapChipWidth;
                    float y0 = 0.0f;
                    float y1 = y0 + mapChipHeight;

                    // 各座標は(0, 0, 0)を左上とする位置情報で格納しなければならない。
                    ManualObject manualObject = AppContext.OgreWindow.SceneManager.CreateManualObject("ManualObject_" + (y * m_mapData[y].Length) + x);
                    // The name built just above joins strings, not numbers: y*rowLength is
                    // appended, then x. For y=1, rowLength=10, x=2 the name is "ManualObject_102".
                    manualObject.Begin(m_mapData[y][x].MaterialName, RenderOperation.OperationTypes.OT_TRIANGLE_LIST);
                    manualObject.Position(new Vector3(x0, 0, y0)); manualObject.TextureCoord(0, 0); manualObject.Normal(Vector3.UNIT_Y);
                    manualObject.Position(new Vector3(x0, 0, y1)); manualObject.TextureCoord(0, 1); manualObject.Normal(Vector3.UNIT_Y);
                    manualObject.Position(new Vector3(x1, 0, y1)); manualObject.TextureCoord(1, 1); manualObject.Normal(Vector3.UNIT_Y);
                    manualObject.Position(new Vector3(x1, 0, y0)); manualObject.TextureCoord(1, 0); manualObject.Normal(Vector3.UNIT_Y);
                    manualObject.End();
                    // Links the rendered object back to its MapChip; DestroyMapVisual clears this
                    // link before destroying the object.
                    manualObject.UserObject = m_mapData[y][x];
                    
                    // SceneNodeを生成する。
                    SceneNode mapVisualSceneNode = AppContext.OgreWindow.SceneManager.RootSceneNode.CreateChildSceneNode();
                    mapVisualSceneNode.AttachObject(manualObject);

                    // 座標については、(0,0)が左上で始まる絶対座標で指定しなければならない。
                    mapVisualSceneNode.Position = new Vector3(x * mapChipWidth, 0, y * mapChipHeight);

                    // Stored so DestroyMapVisual can reach the same ManualObject later.
                    m_mapData[y][x].Visual = manualObject;
                }
            }
        }

        /// <summary>
        /// Needs a loaded map. For each chip it clears the back-reference, then destroys the
        /// ManualObject through the scene manager.
        /// </summary>
        private void DestroyMapVisual()
        {
            for (int y = 0; y < m_mapData.Length; y++)
            {
                for (int x = 0; x < m_mapData[y].Length; x++)
                {
                    m_mapData[y][x].Visual.UserObject = null;
                    AppContext.OgreWindow.SceneManager.DestroyManualObject(m_mapData[y][x].Visual);
                }
            }
        }

        /// <summary>
        /// MovableUnitのbase.Positionに対応してmapChipを返す。
        /// </summary>
        public MapChip SelectMapChip(AbstractMovableUnit movableUnit)
        {
            // Null-safe lookup that returns null instead of throwing when the map, the unit or its
            // SceneNode is missing.
            if (m_mapData == null)
            {
                logger.Warn("Map NOT initialized: m_mapData == null.");
                return null;
            }

            if (movableUnit == null)
            {
                logger.Warn("Invalid MovableUnit: movableUnit == null.");
                return null;
            }

            if (movableUnit.SceneNode == null)
            {
                logger.Warn("Invalid MovableUnit: movableUnit.SceneNode == null.");
                return null;
            }

            // マップの要素数。
            int row = (int)(movableUnit.SceneNode.Position.z / Constants.Map_Pitch);
            int col = (int)(movableUnit.SceneNode.Position.x / Constants.Map_Pitch);
            // Row comes from z and column from x, with the fractional part truncated. With pitch
            // 10, position (35, 0, 12) gives row 1, column 3. Indices outside the grid return
            // null.
            if (0 < row && row < m_mapData.Length && 0 < col && col < m_mapData[row].Length)
            {
                return m_mapData[row][col];
            }

            return null;
        }

        /// <summary>
        /// MapChipTypeで指定したMapChipをListにして返す。
        /// </summary>
        public List<MapChip> SelectMapChip(MapChipType type)
        {
            // Scans row by row, so chips come back in row-major order. The list is empty when no
            // chip has the type. A map that was never loaded throws here.
            List<MapChip> retList = new List<MapChip>();

            for (int i = 0; i < m_mapData.Length; i++)
            {
                for (int j = 0; j < m_mapData[i].Length; j++)
                {
                    if (m_mapData[i][j].Type == type)
                    {
                        retList.Add(m_mapData[i][j]);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// A*アルゴリズムを用いてスタートからゴールのパスを返す
        /// </summary>
        public List<MapChip> SearchPath(MapChip startNode, MapChip goalNode)
        {
            // スタートとゴールが同じ場所のとき
            if (startNode == goalNode)
            {
                // Null is returned for equal endpoints, for a missing endpoint, and for an
                // unreachable goal alike.
                return null;
            }

            // スタートがnullのとき
            if (startNode == null)
            {
                return null;
            }

            // ゴールがnullのとき
            if (goalNode == null)
            {
                return null;
            }

            //全MapChipの初期化
            List<MapChip> openList = new List<MapChip>();
            List<MapChip> closeList = new List<MapChip>();
            // Only the cost fields are reset here. Parent is overwritten when a chip is first
            // discovered in this search, and that is all path reconstruction reads.
            for (int i = 0; i < m_mapData.Length; i++)
            {
                for (int j = 0; j < m_mapData[i].Length; j++)
                {
                    m_mapData[i][j].MoveCost = 0;
                    m_mapData[i][j].HeuristicCost = 0;
                }
            }

            // The start chip goes in with the zero costs set just above.
            openList.Add(startNode);

            // 中止条件は「openListの要素数がゼロになるかgoalNodeにたどり着くかの２つ
            while (openList.Count > 0)
            {
                // 移動コスト(MoveCost)と推定コスト(HeuristicCost)との和で小さい順に並び変える。
                openList.Sort(m_mapChipComparer);

                // openListの中から一番コストが小さいものを取り出す。
                MapChip minMapChip = openList[0];

                //　openListの一番コストの小さいものを削除
                openList.RemoveAt(0);

                //ゴール地点にたどり着いたら終了する
                // スタートノードになるまでそれまでの辿ってきた親ノードをリスト化して返す
                if (minMapChip == goalNode)
                {
                    // Parents are followed back from the goal. The start chip is excluded and the
                    // goal is included: for S→A→B with B as the goal, the result is [A, B].
                    List<MapChip> path = new List<MapChip>();

                    // 親を順に登録してリスト化
                    MapChip node = goalNode;

                    while (node != startNode)
                    {
                        path.Add(node);
                        node = node.Parent;
                    }

                    //スタートからの経路として格納されてほしいため逆順にする
                    path.Reverse();

                    return path;
                }

                //  closedListに取り出したノードの追加
                closeList.Add(minMapChip);

                // 取り出したノードの隣接ノードを調べる。
                List<MapChip> neighborsList = minMapChip.NeighborsList;

                // A neighbour's costs and Parent are set only when it is first discovered. A chip
                // already in the open or closed list is skipped, so later routes to it leave those
                // values unchanged. Contains is a linear scan of each list.
                for (int i = 0; i < neighborsList.Count; i++)
                {
                    if (!openList.Contains(neighborsList[i]) && !closeList.Contains(neighborsList[i]))
                    {
                        // コスト計算
                        neighborsList[i].CaluculateCosts(minMapChip, goalNode);

                        // オープンリストに追加
                        openList.Add(neighborsList[i]);
                    }
                }
            }

            // The open list ran out before the goal was taken from it, so the goal cannot be
            // reached through the neighbour links.
            return null;
        }

        /// <summary>
        /// マップの最小座標を取得(各マップチップの中央の位置)
        /// </summary>
        public Vector3 MinCoord
        {
            get
            {
                if (m_mapData == null)
                {
                    throw new SmallTacticsExeption("m_mapData == null");
                }

                // The centre of row 0, column 0, which is (0.5p, 0, 0.5p) for pitch p.
                return m_mapData[0][0].Position;
            }
        }

        /// <summary>
        /// マップの最大座標を取得(各マップチップの中央の位置)
        /// </summary>
        public Vector3 MaxCoord
        {
            get
            {
                if (m_mapData == null)
                {
                    throw new SmallTacticsExeption("m_mapData == null");
                }

                // The centre of the last cell in the last row. For 3 rows of 4 columns with pitch
                // p, that is (3.5p, 0, 2.5p).
                return m_mapData[m_mapData.Length - 1][m_mapData[m_mapData.Length - 1].Length - 1].Position;
            }
        }

        /// <summary>
        /// Only the visuals are destroyed; m_mapData and its chips stay in place.
        /// </summary>
        public void Terminate()
        {
            DestroyMapVisual();
        }
    }
}

/*
 * Builds a horizontally tiled, scrolling background out of Mogre billboards from an XML settings
 * file. Load first has CreateDataFromFile deserialize the file and fill the chip size, the
 * chip-id-to-material map, the origin offsets, the row repeat counts and a 2D id table. It then
 * creates one BillboardSet per chip id under a new child SceneNode, and one billboard per table
 * cell for every repetition plus margins. BackgroundWidth and BackgroundHeight read the same
 * parsed state. Terminate tears down the node and the billboard sets that Load built.
 */
namespace LanvoRio.Media.Visual
{
    using System.Linq;
    using System.Reflection;
    using System.Collections.Generic;
    using Mogre;
    using log4net;
    using LogManager = log4net.LogManager;
    using LanvoRio.Data;
    
    /// <summary>
    /// Call Load before reading the size properties or calling Terminate, because every derived
    /// value comes from state that Load fills in.
    /// </summary>
    public class Background
    {
        #region メンバ変数

        /// <summary>ロガー</summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>マップチップの幅</summary>
        private float m_mapChipWidth = 1000.0f;

        /// <summary>マップチップの高さ</summary>
        private float m_mapChipHeight = 1000.0f;
        
        /// <summary>両端の余白として使用するための繰り返し数</summary>
        private int m_endMarginCount = 4;

        /// <summary>原点X座標オフセット値</summary>
        private float m_originOffsetX = 0;

        /// <summary>原点Y座標オフセット値</summary>
        private float m_originOffsetY = 0;

        /// <summary>各行のチップ繰り返し数</summary>
        private int[] m_chipRepeatCountsInRow = null;
        
        /// <summary>背景SceneNode</summary>
        private SceneNode m_sceneNode = null;

        /// <summary>マテリアルに対するビルボードセットの表</summary>
        private Dictionary<string, BillboardSet> m_materialName2BillboardSet = null;

        /// <summary>マップチップ配置テーブル</summary>
        private string[,] m_mapChipTable = null;
        
        /// <summary>マップチップIDとマテリアル名のハッシュテーブル</summary>
        private Dictionary<string, string> m_id2MaterialName = new Dictionary<string, string>();

        #endregion
        #region プロパティ

        /// <summary>
        /// 管理するSceneNode
        /// </summary>
        public SceneNode SceneNode
        {
            get
            {
                return m_sceneNode;
            }
        }

        /// <summary>
        /// マップチップの幅
        /// </summary>
        public float MapChipWidth
        {
            get
            {
                return m_mapChipWidth;
            }
        }

        /// <summary>
        /// マップチップの高さ
        /// </summary>
        public float MapChipHeight
        {
            get
            {
                return m_mapChipHeight;
            }
        }

        /// <summary>
        /// 両端の余白として使用するための繰り返し数
        /// </summary>
        public int EndMarginCount
        {
            get
            {
                return m_endMarginCount;
            }
            // The value is read only inside Load, so a change affects the layout only on the next
            // Load.
            set
            {
                m_endMarginCount = value;
            }
        }

        /// <summary>
        /// 背景の横幅（chipは横長であること）
        /// </summary>
        public float BackgroundWidth
        {
            get
            {
                // Returns 0 with a warning until CreateDataFromFile has built the table and the
                // repeat counts.
                if (m_mapChipTable == null)
                {
                    logger.Warn("m_mapChipTable == null");
                    return 0;
                }

                if (m_chipRepeatCountsInRow == null)
                {
                    logger.Warn("m_chipRepeatCountsInRow == null");
                    return 0;
                }

                if (m_chipRepeatCountsInRow.Length == 0)
                {
                    logger.Warn("m_chipRepeatCountsInRow.Length==0");
                    return 0;
                }

                // Uses the repeat count of table row 0, which is the last row in the file, and
                // leaves out the margins. For example, 3 columns, repeat 2 and chip width 100 give
                // 600.
                return m_mapChipTable.GetLength(1) * m_chipRepeatCountsInRow[0] * m_mapChipWidth;
            }
        }

        /// <summary>
        /// 背景の高さ（chipWidth > chipHeightであること）
        /// </summary>
        public float BackgroundHeight
        {
            get
            {
                if (m_mapChipTable == null)
                {
                    return 0;
                }

                // Rows are not repeated, so the height is just rows times chip height. For
                // example, 4 rows of height 100 give 400.
                return m_mapChipTable.GetLength(0) * m_mapChipHeight;
            }
        }

        #endregion
        #region メソッド

        /// <summary>
        /// 背景ファイルの読み込み
        /// </summary>
        /// <param name="fileName">ロードするファイル名</param>
        /// <param name="parentSceneNode">親となるSceneNode</param>
        /// <returns>ロードが正しくできた場合はtrue、失敗した場合はfalse</returns>
        public bool Load(string fileName, SceneNode parentSceneNode)
        {
            try
            {
                // On failure no SceneNode is created, so Terminate does nothing afterwards.
                if (CreateDataFromFile(fileName))
                {
                    // 背景用SceneNodeを作る
                    m_sceneNode = parentSceneNode.CreateChildSceneNode("ScrollBackground");

                    // 辞書を新規作成
                    m_materialName2BillboardSet = new Dictionary<string, BillboardSet>();

                    // maptipのビルボードセット作成
                    foreach (string mapChipId in m_id2MaterialName.Keys)
                    {
                        try
                        {
                            // The set is named after the chip id, and each set draws only the
                            // billboards whose chip uses its material.
                            BillboardSet workBillboardSet = new BillboardSet(mapChipId);
                            workBillboardSet.MaterialName = m_id2MaterialName[mapChipId];
                            
                            // 以後、materialNameからビルボードセットを使うことがあるので辞書に追加する
                            m_materialName2BillboardSet[workBillboardSet.MaterialName] = workBillboardSet;

                            m_sceneNode.AttachObject(workBillboardSet);
                            // With a bottom-left origin, the position passed to CreateBillboard is
                            // the lower-left corner of the chip.
                            workBillboardSet.BillboardOrigin = BillboardOrigin.BBO_BOTTOM_LEFT;
                            workBillboardSet.CullIndividually = true;
                        }
                        catch (System.Exception ex)
                        {
                            logger.ErrorFormat("BillboardSet(for map-chip) creation error.: mapChipId='{0}' MaterialName='{1}' exception: {2}", mapChipId, m_id2MaterialName[mapChipId], ex);
                            // A single failing set aborts the whole load with false; sets already
                            // attached stay on the node.
                            return false;
                        }
                    }

                    // mapchipのビルボード作成と配置
                    for (int rowIndex = 0; rowIndex < m_mapChipTable.GetLength(0); rowIndex++)
                    {
                        // 少し余計に作ることで背景を左右にスクロールした時に不自然な部分がでるのを防ぐ
                        int columnCount = m_mapChipTable.GetLength(1) * m_chipRepeatCountsInRow[rowIndex] + m_endMarginCount;
                        // Columns run from -margin to width*repeat+margin-1. For example, width 3,
                        // repeat 2 and margin 4 give columns -4 through 9, which is 14 billboards
                        // in the row.
                        for(int columnIndex = -m_endMarginCount; columnIndex < columnCount; columnIndex++)
                        {
                            try
                            {
                                // C# % keeps the sign of the dividend, so a negative column is
                                // shifted back into range. For example, column -1 with width 3
                                // gives -1, then 2, which is the last table column, so the left
                                // margin continues the pattern seamlessly.
                                int tableColumnIndex = columnIndex % m_mapChipTable.GetLength(1);
                                if (tableColumnIndex < 0)
                                {
                                    tableColumnIndex += m_mapChipTable.GetLength(1);
                                }

                                // ビルボードを作る
                                string mapChipId = m_mapChipTable[rowIndex, tableColumnIndex];
                                // An id that appears in the table but not in the MapChip list is
                                // skipped, which leaves a gap rather than failing the load.
                                if (!m_id2MaterialName.Keys.Contains(mapChipId))
                                {
                                    logger.WarnFormat("mapChipId'{0}' not found in m_id2MaterialName.", mapChipId);
                                    continue;
                                }

                                string materialName = m_id2MaterialName[mapChipId];
                                // If two ids share a material, the dictionary holds the set
                                // created later, and the billboards of both ids go into that set.
                                if (!m_materialName2BillboardSet.Keys.Contains(materialName))
                                {
                                    logger.WarnFormat("materialName'{0}' not found in materialName2BillboardSet.", materialName);
                                    continue;
                                }

                                // x = column*width + offsetX and y = row*height + offsetY. Row 0
                                // is the last file row, so the file's first row ends up highest.
                                // For example, row 1, column -2, size 100 and zero offsets give
                                // (-200, 100).
                                Billboard workBillboard = m_materialName2BillboardSet[materialName].CreateBillboard(columnIndex * m_mapChipWidth + m_originOffsetX, rowIndex * m_mapChipHeight + m_originOffsetY, 0.0f);
                                workBillboard.SetDimensions(m_mapChipWidth, m_mapChipHeight);
                            }
                            catch (System.Exception ex)
                            {
                                logger.InfoFormat("Billboard creation error.: mapRowIndex='{0}' mapColumnIndex='{1}' exception: {2}",rowIndex, columnIndex, ex);
                                // Stops at the first failing cell; the billboards created so far
                                // are kept.
                                return false;
                            }
                        }
                    }

                    // Reached only after every row, including margin columns, has been placed.
                    return true;
                }
                else
                {
                    // CreateDataFromFile失敗
                    return false;
                }
            }
            catch(System.Exception ex)
            {
                logger.ErrorFormat("Exception: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// Parses the settings file into the member fields that Load and the size properties read.
        /// Returns false on an empty row list or on any exception, such as a missing element or a
        /// short row.
        /// </summary>
        private bool CreateDataFromFile(string fileName)
        {
            try
            {
                // Any failure while reading or converting the file is caught below and turns into
                // false.
                ScrollBackgroundSettingsType settings = (ScrollBackgroundSettingsType)SerializationUtil.Deserialize(fileName, typeof(ScrollBackgroundSettingsType));
                
                // 背景用設定情報の解析
                if (settings.MapChipList.chipWidthSpecified)
                {
                    // 指定あり
                    m_mapChipWidth = settings.MapChipList.chipWidth;
                }
                else
                {
                    // 指定なし
                    m_mapChipWidth = 100.0f;
                    // This assignment replaces the 1000 field initializer whenever the file
                    // parses, so an unspecified size becomes 100.
                    logger.InfoFormat("Default mapchip WIDTH adopted.: mapchip width: {0}", m_mapChipWidth);
                }

                if (settings.MapChipList.chipHeightSpecified)
                {
                    // 指定あり
                    m_mapChipHeight = settings.MapChipList.chipHeight;
                }
                else
                {
                    // 指定なし
                    m_mapChipHeight = 100.0f;
                    logger.InfoFormat("Default mapchip HEIGHT adopted.: mapchip height: {0}", m_mapChipHeight);
                }

                // マップチップIDとマテリアル名の組み合わせを覚える
                foreach(MapChipType mapChip in settings.MapChipList.MapChip)
                {
                    // A repeated id overwrites the material of the earlier entry.
                    m_id2MaterialName[mapChip.id] = mapChip.materialName;
                }

                // マップチップ配置テーブルの作成
                // リストからコンテナへ
                if (settings.MapChipTable.originOffsetXSpecified)
                {
                    // If an offset is not specified, it keeps its current value, which is 0 on a
                    // fresh instance.
                    m_originOffsetX = settings.MapChipTable.originOffsetX;
                }
                if (settings.MapChipTable.originOffsetYSpecified)
                {
                    m_originOffsetY = settings.MapChipTable.originOffsetY;
                }
                
                // With no rows there is nothing to lay out; a missing row element instead throws
                // and ends in the catch.
                if (settings.MapChipTable.MapChipRow.Length == 0)
                {
                    // データがない
                    return false;
                }
                else
                {
                    // テーブルと２次元配列
                    char[] spilitChar = {','};
                    // The comma count of the first row fixes the table width for all rows.
                    string[] idListInRow = settings.MapChipTable.MapChipRow[0].Value.Split(spilitChar);

                    int width = idListInRow.Length;
                    int height = settings.MapChipTable.MapChipRow.Length;
                    
                    m_mapChipTable = new string[height, width];
                    List<int> chipRepeatCountsInRow = new List<int>();

                    int orgRowIndex = 0;
                    // The rows are stored bottom-up, so file row 0 lands at index height-1 and the
                    // last file row at index 0.
                    int inversionRowIndex = height-1;
                    while(orgRowIndex < height)
                    {
                        // 繰り返し数の登録
                        if (settings.MapChipTable.MapChipRow[orgRowIndex].repeatCountSpecified)
                        {
                            // Counts are put in front, so they end up in the same inverted
                            // order as the table rows that Load indexes them with.
                            chipRepeatCountsInRow.Insert(0, settings.MapChipTable.MapChipRow[orgRowIndex].repeatCount);
                        }
                        else
                        {
                            // A row without a repeat count is laid out once per scroll width.
                            chipRepeatCountsInRow.Insert(0, 1);
                        }

                        // 行データの登録
                        idListInRow = settings.MapChipTable.MapChipRow[orgRowIndex].Value.Split(spilitChar);
                        // Every later row needs at least width entries; a shorter row throws an
                        // index exception, which returns false, and extra entries are ignored.
                        for(int columnIndex=0; columnIndex<width; columnIndex++)
                        {
                            m_mapChipTable[inversionRowIndex, columnIndex] = idListInRow[columnIndex];
                        }

                        orgRowIndex++;
                        inversionRowIndex--;
                    }

                    // 一次元の配列に変換してメンバに登録
                    m_chipRepeatCountsInRow = chipRepeatCountsInRow.ToArray();
                    // Leaves m_mapChipTable and m_chipRepeatCountsInRow consistent, each indexed
                    // by the inverted row.
                    return true;
                }
            }
            catch(System.Exception ex)
            {
                logger.ErrorFormat("Exception: {0}", ex);
                return false;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Terminate()
        {
            // Runs only after a successful Load has created the node, so calling it twice or after
            // a failed parse is harmless.
            if (m_sceneNode != null)
            {
                // ノードにつながれているのはマップチップのビルボードが入ったビルボードセットのみ
                m_sceneNode.DetachAllObjects();

                // シーンノードはビルボードセットを入れておくための入れ物。なので削除
                SceneManager sceneManager = m_sceneNode.Creator;
                // The SceneManager is fetched before this point because the node is destroyed and
                // disposed here and can no longer provide it.
                m_sceneNode.ParentSceneNode.RemoveChild(m_sceneNode);
                sceneManager.DestroySceneNode(m_sceneNode);
                m_sceneNode.Dispose();
                m_sceneNode = null;

                // ビルボードを削除
                foreach (BillboardSet workBillboardSet in m_materialName2BillboardSet.Values)
                {
                    // Clearing removes the billboards before the set itself is destroyed through
                    // the manager and disposed.
                    workBillboardSet.Clear();
                    sceneManager.DestroyBillboardSet(workBillboardSet);
                    workBillboardSet.Dispose();
                }
            }
        }

        #endregion
    }
}

/*
 * Runs the computer side's unit production as static state shared by all calls. Initialize stores
 * the map, seeds m_random and finds both fortresses. SetupProductionSettings turns deserialized
 * percentages into cumulative ranges for each critical level. Update, given elapsed seconds,
 * produces a unit whenever the countdown reaches zero: it picks a type from the level matching the
 * computer fortress's remaining HP, places the unit near the first computer assignment point and
 * sends it along a searched path to the player fortress. The next wait comes from the interval
 * generator of m_criticalLevel. Terminate drops references, and Initialize must run again before
 * reuse.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Mogre;
using log4net;
using LogManager = log4net.LogManager;
using LanvoRio.Math;
using LanvoRio.Data;
using LanvoRio.Media.MogreForms;
using LanvoRio.SmallTactics.Core;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.GameObject.Bullets;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.GameObject.Explosions;
using LanvoRio.SmallTactics.Scene;
using LanvoRio.SmallTactics.UI;
using SdlDotNet.Input;

namespace LanvoRio.SmallTactics.GameObject
{
    public class ComputerSideContext
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        #region メンバ変数定義

        /// <summary>
        /// 敵側序盤~終盤までの生産量定義リスト
        /// </summary>
        private static List<CriticalLevelDesc> m_criticalLevelList = null;

        /// <summary>
        /// 乱数生成器
        /// </summary>
        private static System.Random m_random = null;

        /// <summary>
        /// マップ
        /// </summary>
        private static Map m_map = null;

        /// <summary>
        /// ポアソン分布に従わせる乱数生成器
        /// </summary>
        private static PoissonRand m_poissonRandForProductionInterval = null;

        /// <summary>
        /// プレイヤー要塞
        /// </summary>
        private static AbstractMovableUnit m_playerFortress = null;

        /// <summary>
        /// コンピュータ要塞
        /// </summary>
        private static AbstractMovableUnit m_computerFortress = null;

        #endregion

        /// <summary>
        /// 次に生産するまでの時間。これが0になった時点で生産する
        /// </summary>
        private static float m_productTimer = 3f;

        /// <summary>
        /// Seconds left at the current raised level. Infinity means no level has been raised yet,
        /// so Update does not count it down. Once it reaches zero, the next DecideUnitToProduct
        /// raises the level again if a higher one exists.
        /// </summary>
        private static float m_criticalLevelTimer = float.PositiveInfinity;
        /// <summary>
        /// Index into m_criticalLevelList that selects the production interval; it only increases,
        /// and never past the last entry.
        /// </summary>
        private static int m_criticalLevel = 0;

        /// <summary>
        /// Kept so that every PoissonRand built for a new level is seeded with the same value as
        /// m_random.
        /// </summary>
        private static int m_randomSeed = 0;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="map"></param>
        /// <param name="randomSeed"></param>
        public static void Initialize(Map map, int randomSeed)
        {
            m_map = map;
            // Resets the countdowns so a new game starts at level 0 with its first production 3
            // seconds in.
            m_productTimer = 3f;
            m_criticalLevelTimer = float.PositiveInfinity;
            m_criticalLevel = 0;
            // SetupProductionSettings clears this list, so Initialize has to run before it.
            m_criticalLevelList = new List<CriticalLevelDesc>();
            m_randomSeed = randomSeed;
            m_random = new System.Random(randomSeed);
            try
            {
                // First() throws InvalidOperationException when a side has no fortress; the error
                // is logged and rethrown to the caller.
                m_playerFortress = MovableUnitManager.SelectMovableUnit(typeof(Fortress), MovableUnitSide.Player).First();
                m_computerFortress = MovableUnitManager.SelectMovableUnit(typeof(Fortress), MovableUnitSide.Computer).First();
            }
            catch (Exception e)
            {
                logger.ErrorFormat("Fortressが生成されていません。");
                throw e;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public static void Terminate()
        {
            // Only references are cleared; the timers, level and seed keep their values until the
            // next Initialize.
            m_map = null;
            m_criticalLevelList = null;
            m_random = null;
            m_poissonRandForProductionInterval = null;
            m_playerFortress = null;
            m_computerFortress = null;
        }

        /// <summary>
        /// 生産設定を読み込む
        /// </summary>
        /// <param name="stream"></param>
        public static void SetupProductionSettings(Stream stream)
        {
            m_criticalLevelList.Clear();

            // The deserialized object is modified in place below when its percentages are
            // normalised.
            ComputerSideProductionSettingsType productionSettings
                = (ComputerSideProductionSettingsType)SerializationUtil.Deserialize(stream, typeof(ComputerSideProductionSettingsType));

            foreach (ProductProportionType proportionDef in productionSettings.ProductProportion)
            {
                CriticalLevelDesc desc = new CriticalLevelDesc();

                // パラメータ変換
                desc.HpUpperLimitPercent = proportionDef.hpLeft_Percent;
                desc.MeanProductionInterval = proportionDef.meanProductionInterval;
                desc.Duration = proportionDef.duration;

                // A level with all five percentages at zero has no sum to divide by, so it is
                // rejected.
                if (proportionDef.gunner_Percent == 0 &&
                    proportionDef.missileLauncher_Percent == 0 &&
                    proportionDef.bomber_Percent == 0 &&
                    proportionDef.laserGunner_Percent == 0 &&
                    proportionDef.railGunner_Percent == 0)
                {
                    throw new SmallTacticsExeption("生産比率が全て0です。");
                }

                // 生産比率の正規化
                // 各ユニットの生産比率の和が100%になるように正規化しておく
                float beforeProportionSum =
                    proportionDef.gunner_Percent + 
                    proportionDef.missileLauncher_Percent + 
                    proportionDef.bomber_Percent +
                    proportionDef.laserGunner_Percent +
                    proportionDef.railGunner_Percent;
                // Example: 2, 1, 1, 0, 0 sum to 4 and become 50, 25, 25, 0, 0.
                proportionDef.gunner_Percent = proportionDef.gunner_Percent / beforeProportionSum * 100f;
                proportionDef.missileLauncher_Percent = proportionDef.missileLauncher_Percent / beforeProportionSum * 100f;
                proportionDef.bomber_Percent = proportionDef.bomber_Percent / beforeProportionSum * 100f;
                proportionDef.laserGunner_Percent = proportionDef.laserGunner_Percent / beforeProportionSum * 100f;
                proportionDef.railGunner_Percent = proportionDef.railGunner_Percent / beforeProportionSum * 100f;

                // 生産比率のを表現するRangeExpressionListを作成
                // ※生産比率はデータ上は各ユニットの比率として定義されているが、
                // 生産時にはRangeExpressionを用いて範囲表現に変換するべし
                float lowerLimit = 0;

                desc.ProductProportion.RangeExpressionList.Add(new ProductProportion_RangeExpression()
                {
                    TargetMovableUnitType = typeof(Gunner),
                    LowerLimit = lowerLimit,
                    UpperLimit = proportionDef.gunner_Percent
                });
                lowerLimit += proportionDef.gunner_Percent;

                desc.ProductProportion.RangeExpressionList.Add(new ProductProportion_RangeExpression()
                {
                    TargetMovableUnitType = typeof(MissileLauncher),
                    LowerLimit = lowerLimit,
                    UpperLimit = lowerLimit + proportionDef.missileLauncher_Percent
                });
                lowerLimit += proportionDef.missileLauncher_Percent;

                desc.ProductProportion.RangeExpressionList.Add(new ProductProportion_RangeExpression()
                {
                    TargetMovableUnitType = typeof(Bomber),
                    LowerLimit = lowerLimit,
                    UpperLimit = lowerLimit + proportionDef.bomber_Percent
                });
                lowerLimit += proportionDef.bomber_Percent;

                desc.ProductProportion.RangeExpressionList.Add(new ProductProportion_RangeExpression()
                {
                    TargetMovableUnitType = typeof(LaserGunner),
                    LowerLimit = lowerLimit,
                    UpperLimit = lowerLimit + proportionDef.laserGunner_Percent
                });
                lowerLimit += proportionDef.laserGunner_Percent;

                desc.ProductProportion.RangeExpressionList.Add(new ProductProportion_RangeExpression()
                {
                    TargetMovableUnitType = typeof(RailGunner),
                    LowerLimit = lowerLimit,
                    UpperLimit = lowerLimit + proportionDef.railGunner_Percent
                });
                lowerLimit += proportionDef.railGunner_Percent;

                // Levels keep their file order. DecideUnitToProduct scans from the last entry
                // down, so the highest index whose threshold is at or above the HP percent wins.
                m_criticalLevelList.Add(desc);
            }

            // ポアソン分布の設定
            m_poissonRandForProductionInterval =
                new PoissonRand(m_criticalLevelList[0].MeanProductionInterval, m_randomSeed);
        }

        /// <summary>
        /// 生産する
        /// </summary>
        public static void Update(float delta)
        {
            // At most one unit is produced per call, however far below zero the timer has gone.
            if (m_productTimer <= 0)
            {
                // 生産する

                Type producedType = DecideUnitToProduct();
                AbstractMovableUnit movableUnit = AssignUnit(producedType);
                StartUnitTowardPlayerFortress(movableUnit);

                // Adding the interval instead of assigning it carries any overshoot forward: a
                // timer at -0.02 with a next interval of 2.5 becomes 2.48 before delta is
                // subtracted.
                m_productTimer += NextProductTiming();
            }

            m_productTimer -= delta;

            // 臨界状態レベルの管理
            if (m_criticalLevelTimer != float.PositiveInfinity)
            {
                // The level timer only runs once DecideUnitToProduct has raised the level; its
                // expiry is acted on at the next production, not here.
                m_criticalLevelTimer -= delta;
            }
        }

        /// <summary>
        /// 状況を判断して何を生産するか決める
        /// </summary>
        private static Type DecideUnitToProduct()
        {
            int tempCriticalLevel = 0;
            // Percentage of the computer fortress's hit points remaining, compared with each
            // level's HpUpperLimitPercent.
            float hpPercent = m_computerFortress.HitPoint / m_computerFortress.MaxHitPoint * 100;
            // Scans from the last level down and takes the first whose threshold is at or above
            // the HP percent; if none qualifies, the level is 0. Example: thresholds 100, 60, 30
            // with 50 % HP give level 1.
            for (int i = m_criticalLevelList.Count - 1; i >= 0; i--)
            {
                if (hpPercent <= m_criticalLevelList[i].HpUpperLimitPercent)
                {
                    tempCriticalLevel = i;
                    break;
                }
            }

            // 臨界状態レベルが変更される場合、
            // もしくは臨界状態の有効期限が切れた場合は
            // 臨界状態レベルを上げる
            if (m_criticalLevel < tempCriticalLevel || m_criticalLevelTimer <= 0.0f)
            {
                // Index超えチェック
                if ((m_criticalLevel + 1) < m_criticalLevelList.Count)
                {
                    // 臨界状態レベルを上げる
                    ++m_criticalLevel;
                    // タイマーを再設定
                    m_criticalLevelTimer = m_criticalLevelList[m_criticalLevel].Duration;
                    // ポアソン分布データの参照変更
                    m_poissonRandForProductionInterval =
                        new PoissonRand(m_criticalLevelList[m_criticalLevel].MeanProductionInterval, m_randomSeed);
                }
            }

            // Proportions come from the HP-derived level, while the production interval follows
            // m_criticalLevel. That level steps up by at most one per production and can move
            // ahead of the HP-derived level as durations expire.
            CriticalLevelDesc criticalLevelDesc = m_criticalLevelList[tempCriticalLevel];

            // 生産比率データをもとに生産対象となるタイプを探す
            float randValue = (float)(m_random.NextDouble() * 100);

            // randValue lies in [0, 100). The loop has no break, so on a shared boundary, such as
            // exactly 50 in the example above, the later range (MissileLauncher) wins.
            Type producingMovableUnitType = null;

            foreach (ProductProportion_RangeExpression rangeExpression
                in criticalLevelDesc.ProductProportion.RangeExpressionList)
            {
                if (rangeExpression.LowerLimit != rangeExpression.UpperLimit) // レンジ式では下限と上限が等しいときは対象なしとして扱う。
                {
                    if (rangeExpression.LowerLimit <= randValue && randValue <= rangeExpression.UpperLimit)
                    {
                        producingMovableUnitType = rangeExpression.TargetMovableUnitType;
                    }
                }
            }

            return producingMovableUnitType;
        }

        /// <summary>
        /// 生産対象ユニットを生産場所配置
        /// </summary>
        private static AbstractMovableUnit AssignUnit(Type movableUnitType)
        {
            // 生産場所を決める
            MapChip assignmentMapChip = m_map.SelectMapChip(MapChipType.ComputerSideAssignmentPoint).First();

            // ユニット生産
            AbstractMovableUnit movableUnit =
                MovableUnitManager.CreateMovableUnit(movableUnitType, MovableUnitSide.Computer);

            // 誤差をつける
            movableUnit.OffsetPositionToMapCoord =
                new Vector3(
                    (float)(m_random.NextDouble() - 0.5) * 0.5f, // ランダム +-0.25
                    0,
                    (float)(m_random.NextDouble() - 0.5) * 0.5f);  // ランダム +-0.25
            // 生産場所に配置
            movableUnit.SceneNode.Position = assignmentMapChip.Position + movableUnit.OffsetPositionToMapCoord;

            // The returned unit sits at the first ComputerSideAssignmentPoint chip plus an offset
            // in [-0.25, 0.25) on x and z; a draw of 0.9 gives +0.2. The offset is also stored on
            // the unit as OffsetPositionToMapCoord.
            return movableUnit;
        }

        /// <summary>
        /// ユニットをプレイヤー砦に向かわせる
        /// </summary>
        /// <param name="movableUnit"></param>
        private static void StartUnitTowardPlayerFortress(AbstractMovableUnit movableUnit)
        {
            // The start chip is looked up from the unit's position, so AssignUnit must place the
            // unit first.
            MapChip startMapChip = m_map.SelectMapChip(movableUnit);
            MapChip goalMapChip = m_map.SelectMapChip(m_playerFortress);
            List<MapChip> findedPath = m_map.SearchPath(startMapChip, goalMapChip);
            // The player fortress is passed along with the path as the unit's target.
            movableUnit.TracePath(findedPath, m_playerFortress);
        }

        /// <summary>
        /// ポアソン分布に従う乱数を使用して、
        /// 次の生産までの時間を算出する
        /// </summary>
        /// <returns></returns>
        private static float NextProductTiming()
        {
            // Draws from the generator of the current m_criticalLevel, and the result is used
            // directly as the number of seconds to wait.
            return (float)m_poissonRandForProductionInterval.NextDouble();
        }
    }
}

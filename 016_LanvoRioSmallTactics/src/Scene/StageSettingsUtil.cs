/*
 * Reads a stage settings resource as bytes and deserializes it into StageSettingsType.
 */
using System;
using System.Windows.Forms;
using log4net;
using LanvoRio.Math;
using LanvoRio.Data;
using LanvoRio.Media.Data;
using LanvoRio.Media.MogreForms;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.GameObject;
using LanvoRio.SmallTactics.GameObject.MovableUnits;
using LanvoRio.SmallTactics.UI;

namespace LanvoRio.SmallTactics.Scene
{
    public class StageSettingsUtil
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ステージ初期設定の読み込みを行います。
        /// </summary>
        /// <param name="fileName">ファイルパス</param>
        /// <returns></returns>
        public static StageSettingsType Load(string fileName)
        {
            try
            {
                return (StageSettingsType)SerializationUtil.Deserialize(ResourceUtil.ReadAsBytes(fileName), typeof(StageSettingsType));
            }
            catch (Exception e)
            {
                // Any failure, whether a missing resource or malformed data, is logged and turned
                // into null, so callers must check the result before using it.
                logger.Error(e.ToString());
                return null;
            }
        }
    }
}

/*
 * Central store of game-wide settings: fixed names for overlays, elements and materials, layout
 * numbers, unit and bullet statistics, upgrade costs, and string keys into the application's
 * appSettings section. Fixed values are const or static fields. Settings taken from the
 * configuration are static properties that re-read and parse AppSettings on every access instead
 * of caching the result. Most of these getters catch read or parse failures, log them through the
 * shared logger and return a fallback such as 0, an empty string, false or the ortho window size.
 * A few return the raw setting and let exceptions through to the caller.
 */
using System;
using System.Configuration;
using Mogre;
using System.Reflection;

namespace LanvoRio.SmallTactics {
    public class Constants {
        /// <summary>
        /// Shared by the configuration getters below, which log a failed read or parse here instead
        /// of throwing to the caller.
        /// </summary>
        static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static int BGMVolume = 98; // 32767=100%, 98=0.3%
        public static int SEVolume = 128; // 65535=100%, 128=0.2%

        // string to identify the main form in Win32
        public static string FormTitle = "小戦術 (C) LanvoRio 2011";

        // Config key strings
        public const string ConfigKey_ResourcePath = "ResourcePath";
        /// <summary>
        /// The properties further down look settings up by these names, so changing a value here
        /// requires the same change to the key in the configuration file.
        /// </summary>
        public const string ConfigKey_SceneTransitionGraphFileName = "SceneTransitionGraphFileName";
        public const string ConfigKey_NumStages = "NumStages";
        public const string ConfigKey_StageFileName = "StageFileName";
        public const string ConfigKey_StageStatusCollectionFileName = "StageStatusCollectionFileName";

        /// <summary>
        /// When these video keys are missing or malformed, the getters fall back to the ortho size,
        /// windowed mode and 32 bits per pixel.
        /// </summary>
        public const string ConfigKey_Video_WindowWidth = "Video.WindowWidth";
        public const string ConfigKey_Video_WindowHeight = "Video.WindowHeight";
        public const string ConfigKey_Video_BitPerPixel = "Video.BitPerPixel";
        public const string ConfigKey_Video_FullScreen = "Video.FullScreen";

        /// <summary>
        /// The dotted prefix is only part of the key string; AppSettings is a flat list, so the
        /// whole text, dot included, must match.
        /// </summary>
        public const string ConfigKey_TitleScene_BgmFileName = "TitleScene.BgmFileName";
        public const string ConfigKey_StageSelectScene_BgmFileName = "StageSelectScene.BgmFileName";
        public const string ConfigKey_ImageBrowseScene_InitialScale = "ImageBrowseScene.InitialScale";
        public const string ConfigKey_ImageBrowseScene_MaxScale = "ImageBrowseScene.MaxScale";
        public const string ConfigKey_ImageBrowseScene_MinScale = "ImageBrowseScene.MinScale";
        public const string ConfigKey_ImageBrowseScene_ScaleFactor = "ImageBrowseScene.ScaleFactor";
        public const string ConfigKey_ImageBrowseScene_BgmFileName = "ImageBrowseScene.BgmFileName";
        public const string ConfigKey_EndRollScene_BgmFileName = "EndRollScene.BgmFileName";
        public const string ConfigKey_TutorialScene_BgmFileName = "TutorialScene.BgmFileName";

        public const string ConfigKey_Audio_LogoGingleFileName = "Audio.LogoGingleFileName";
        public const string ConfigKey_Audio_NumberInputFileName = "Audio.NumberInputFileName";
        public const string ConfigKey_Audio_UnitAssignedFileName = "Audio.UnitAssignedFileName";
        public const string ConfigKey_Audio_LinearBulletFiredFileName = "Audio.LinearBulletFiredFileName";
        public const string ConfigKey_Audio_MissileFiredFileName = "Audio.MissileFiredFileName";
        public const string ConfigKey_Audio_BombFiredFileName = "Audio.BombFiredFileName";
        public const string ConfigKey_Audio_LaserBeamFiredFileName = "Audio.LaserBeamFiredFileName";
        public const string ConfigKey_Audio_RailGunFiredFileName = "Audio.RailGunFiredFileName";
        public const string ConfigKey_Audio_MovableUnitExplodedFileName = "Audio.MovableUnitExplodedFileName";
        public const string ConfigKey_Audio_FortressExplodedFileName = "Audio.FortressExplodedFileName";
        public const string ConfigKey_EndRollScene_SettingsFileName = "EndRollScene.SettingsFileName";
        public const string ConfigKey_EndRollScene_ScrollVelocity = "EndRollScene.ScrollVelocity";

        // Resource names

        // Overlays
        public const string Overlay_DebugWindow = "Framework/Overlays/DebugPanel"; // Used by DebugWindow
        public const string OverlayElement_DebugWindow_DebugModeText = "Framework/Elements/DebugPanel/DebugModeText";

        public const string Overlay_MessageWindow = "Application/Overlays/MessageWindow";  // Used by MessageWindow
        public const string OverlayElement_MessageWindow_BaseName = "Application/Elements/MessageWindow";

        public const string Overlay_Logo = "Application/Overlays/Logo"; // Used by LogoScene
        public const string OverlayElement_Title_Credit = "Application/Elements/TitleScene/Button/Credit"; // Used by TitleScene

        public const string Overlay_StageSelection_ProfileWindow = "Application/Overlays/StageSelectionScene/ProfileWindow"; // Used by StageSelectionScene
        public const string OverlayElement_StageSelection_ProfileWindow_BaseName = "Application/Elements/StageSelectionScene/ProfileWindow";
        
        public const string Overlay_StageSelection_StageDescriptionWindow = "Application/Overlays/StageSelectionScene/StageDescriptionWindow"; // Used by StageSelectionScene
        public const string OverlayElement_StageSelection_StageDescriptionWindow_BaseName = "Application/Elements/StageSelectionScene/StageDescriptionWindow";
        
        public const string Overlay_StageSelection_ClearedStamp = "Application/Overlays/StageSelectionScene/ClearedStamp";
        public const string Overlay_StageSelection = "Application/Overlays/StageSelectionScene"; // Used by StageSelectionScene

        public const string Overlay_Stage_ResourceQuantity = "Application/Overlays/ResourceQuantity";
        public const string OverlayElement_ResourceQuantityText = "Application/Elements/ResourceQuantity/Text";

        public const string Overlay_Stage_ProductAssignment = "Application/Overlays/ProductAssignment";
        
        public const string Overlay_Stage_Upgrade = "Application/Overlays/Upgrade"; // Used by UpgradeMenu
        
        public const string Overlay_TitleScene = "Application/Overlays/TitleScene";  // Used by TitleScene
        public const string Overlay_ImageBrowse = "Application/Overlays/ImageBrowse";
        public const string Overlay_Stage_FortressHitpointBar = "Application/Overlays/FortressHitpointBar";
        public const string Overlay_Stage_ClearedMessage = "Application/Overlays/CleardMessage";
        public const string Overlay_Stage_FailedMessage = "Application/Overlays/GameoverMessage";
        public const string Overlay_Stage_Pause = "Application/Overlays/Pause"; // Used by Stage

        public const string Overlay_PauseScreen = "Application/Overlays/PauseScreen";
        public const string OverlayElement_ImageBrowse_ImageScaleText = "Application/Elements/ImageBrowse/ImageScaleText";
        public const string Overlay_EndRoll = "Application/Overlays/EndingScene";  // Used by EndingScene

        public const string Overlay_StageForbidden = "Application/Overlays/StageForbidden"; // Used by TitleScreen

        public static readonly Vector3 GalPanel_Position = new Vector3(540f, 0f, 0f);

        /// <summary>
        /// The x value 130.5 is exactly half of GalPanel_Width, 261.
        /// </summary>
        public static readonly Vector3 GalPanel_ImageBaseNodeOrigin = new Vector3(130.5f, 359f, 0f);
        // GalBackgroundPanel overlaid partialy on Image panel.
        public static readonly Vector3 GalPanel_GalBackgroundPosition = new Vector3(28f, 149f, 5f);

        /// <summary>
        /// The description window spans y 0.025 to 0.355, and the profile window starts 0.03 lower
        /// at 0.385. Both share x 0.57625 and width 0.4025, so their right edges sit at 0.97875.
        /// </summary>
        public static readonly Vector2 StageSelectionScene_StageDescriptionPosition = new Vector2(0.57625f, 0.025f);
        public static readonly Vector2 StageSelectionScene_StageDescriptionSize = new Vector2(0.4025f, 0.33f);

        public static readonly Vector2 StageSelectionScene_ProfileWindowPosition = new Vector2(0.57625f, 0.385f);
        /// <summary>
        /// A height of 0.5533 starting at y 0.385 ends the profile window at about 0.9383.
        /// </summary>
        public static readonly Vector2 StageSelectionScene_ProfileWindowSize = new Vector2(0.4025f, 0.5533f);

        #region Scene names
        /// <summary>
        /// Name of the scene entered first; the value matches the LogoScene class shown below.
        /// </summary>
        public const string Scene_InitialScene = "LogoScene";
        #endregion

        #region Variable names
        /// <summary>
        /// These are keys for values passed between scenes, such as through the table a scene hands
        /// to Exit. Writers and readers must use the same strings.
        /// </summary>
        public const string SceneVariable_NumStages = "NumStages";
        public const string SceneVariable_StageNumber = "StageNumber";
        public const string SceneVariable_AllStagesCleared = "AllStagesCleared";
        public const string SceneVariable_EndRollProcessed = "EndRollProcessed";
        #endregion

        /// <summary>
        /// Fixed resolution for the 2D camera in LogoScene. It is also the fallback in
        /// Video_WindowWidth and Video_WindowHeight when the configured size cannot be parsed.
        /// </summary>
        public const uint Video_OrthoWindowWidth = 1024;
        public const uint Video_OrthoWindowHeight = 768;

        // Layout

        public const float GalPanel_Width = 261f;
        public const float GalPanel_Height = 600f;

        // GAL background
        public const float GalPanel_GalBackgroundWidth = 209f;
        public const float GalPanel_GalBackgroundHeight = 425f;
        
        // Image layer
        public const float GalImage_Width = 768;
        public const float GalImage_Height = 1024;
        /// <summary>
        /// At this scale, a 768 by 1024 gal image measures about 268.8 by 358.4.
        /// </summary>
        public const float GalPanel_InitialImageScale = 0.35f;

        /// <summary>
        /// These modes are plain strings rather than an enum, so any code comparing against them
        /// needs the exact spelling and case.
        /// </summary>
        public const string ImageLayerAnimationMode_None = "None";
        public const string ImageLayerAnimationMode_Remove = "Remove";
        public const string ImageLayerAnimationMode_Show = "Show";
        public const string ImageLayerAnimationMode_Hide = "Hide";

        // Animation names
        public const string Animation_Fadeout = "Fadeout";
        public const string Animation_Fadein = "Fadein";

        public const int MessageWindow_NumTexts = 10;

        /// <summary>
        /// Same 2-second value that LogoScene hard-codes as the starting value of its timer.
        /// </summary>
        public const float LogoScene_TransitionInterval = 2f;

        public const int StageSelectionScene_GalBackgroundWidth = 369;
        public const int StageSelectionScene_GalBackgroundHeight = 491;
        public const int StageSelectionScene_GalBackgroundX = 47;
        public const int StageSelectionScene_GalBackgroundY = 35;

        /// <summary>
        /// The 350 by 466 preview keeps roughly the 3:4 shape of the 768 by 1024 gal image (350 ×
        /// 1024 / 768 ≈ 466.7).
        /// </summary>
        public const int StageSelectionScene_PreviewImageWidth = 350;
        public const int StageSelectionScene_PreviewImageHeight = 466;
        public const int StageSelectionScene_PreviewImageX = 298;
        public const int StageSelectionScene_PreviewImageY = 373;

        /// <summary>
        /// The fade-out lasts three times as long as the fade-in: 1.5 versus 0.5.
        /// </summary>
        public const float Visual_FadeInDuration = 0.5f;
        public const float Visual_FadeOutDuration = 1.5f;

        // MessageWindow parameters
        public const string Material_NumericPanel = "Application/NumericPanel01";
        public const string Font_NumericPanel = "Font/NumericPanel";
        public const int NumericPanel_BillboardSize = 64;
        public const int NumericPanel_TextHeight = 39;
        public static readonly ColourValue NumericPanel_BillboardColor = new ColourValue(1f, 1f, 1f);
        public static readonly ColourValue NumericPanel_TextColor = new ColourValue(1f, 1f, 1f);

        // Multiplier to the fontsize in character width to real width(in the 3D world) conversion
        public const float NumericPanel_TextWidthAdjustFactor = 0.9f;

        // ImageBrowseScene
        public static float[] ImageBrowseScene_RemovePhaseUpDistances = {10f, 20f, 30f, 40f};

        /// <summary>
        /// Re-read and parsed on every access. A missing key (null from AppSettings) or text that
        /// float.Parse rejects is logged as an error and yields 0, so callers see 0 rather than an
        /// exception.
        /// </summary>
        public static float ImageBrowseScene_InitialScale {
            get {
                try {
                    return float.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_ImageBrowseScene_InitialScale]);
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return 0;
                }
            }
        }

        /// <summary>
        /// Same pattern as ImageBrowseScene_InitialScale: 0 when the value is missing or
        /// unparsable.
        /// </summary>
        public static float ImageBrowseScene_MaxScale {
            get {
                try {
                    return float.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_ImageBrowseScene_MaxScale]);
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return 0;
                }
            }
        }

        /// <summary>
        /// Same pattern as ImageBrowseScene_InitialScale: 0 when the value is missing or
        /// unparsable.
        /// </summary>
        public static float ImageBrowseScene_MinScale {
            get {
                try {
                    return float.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_ImageBrowseScene_MinScale]);
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return 0;
                }
            }
        }

        /// <summary>
        /// Same pattern as ImageBrowseScene_InitialScale: 0 when the value is missing or
        /// unparsable.
        /// </summary>
        public static float ImageBrowseScene_ScaleFactor {
            get {
                try {
                    return float.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_ImageBrowseScene_ScaleFactor]);
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return 0;
                }
            }
        }

        public static float ImageBrowseScene_LayerGap = 100f;

        // Spring constant for mass-spring system
        public static float ImageBrowseScene_SpringConstant = 20f;

        // Map
        public static float Map_Pitch = 1f;

        // MovableUnit statistics
        public static float MovableUnit_Gunner_ProductionResources = 1000f;
        /// <summary>
        /// Unit statistics are static, non-readonly fields, so any code can change them at run
        /// time. A change affects every unit whose SetupParameters runs afterward, since that
        /// method copies these values.
        /// </summary>
        public static float MovableUnit_Gunner_MaxHitPoint = 100f;
        public static float MovableUnit_Gunner_MoveSpeed = 2f;
        public static float MovableUnit_Gunner_FireInterval = 0.7f; // second
        public static float MovableUnit_Gunner_ShootRange = 1f; // map chip

        /// <summary>
        /// The missile launcher has the longest ShootRange of the five unit types: 2.5, against 1,
        /// 1, 2 and 1 for the others.
        /// </summary>
        public static float MovableUnit_MissileLauncher_ProductionResources = 1250f;
        public static float MovableUnit_MissileLauncher_MaxHitPoint = 250f;
        public static float MovableUnit_MissileLauncher_MoveSpeed = 1.5f;
        public static float MovableUnit_MissileLauncher_FireInterval = 1.2f; // second
        public static float MovableUnit_MissileLauncher_ShootRange = 2.5f; // map chip

        public static float MovableUnit_Bomber_ProductionResources = 1500f;
        public static float MovableUnit_Bomber_MaxHitPoint = 200f;
        public static float MovableUnit_Bomber_MoveSpeed = 1f;
        public static float MovableUnit_Bomber_FireInterval = 1f; // second
        public static float MovableUnit_Bomber_ShootRange = 1f; // map chip

        public static float MovableUnit_LaserGunner_ProductionResources = 3500f;
        public static float MovableUnit_LaserGunner_MaxHitPoint = 700f;
        public static float MovableUnit_LaserGunner_MoveSpeed = 0.9f;
        public static float MovableUnit_LaserGunner_FireInterval = 1.5f; // second
        public static float MovableUnit_LaserGunner_ShootRange = 2f; // map chip

        public static float MovableUnit_RailGunner_ProductionResources = 5000f;
        public static float MovableUnit_RailGunner_MaxHitPoint = 1000f;
        public static float MovableUnit_RailGunner_MoveSpeed = 0.8f;
        public static float MovableUnit_RailGunner_FireInterval = 0.7f; // second
        public static float MovableUnit_RailGunner_ShootRange = 1f; // map chip

        /// <summary>
        /// The fortress has only a hit point value here; it has no cost, speed or range.
        /// </summary>
        public static float MovableUnit_Fortress_MaxHitPoint = 5000f;

        /// <summary>
        /// Share of a unit's production cost that becomes its CollectableResources. For example, a
        /// Bomber costing 1500 yields 1500 × 0.6 = 900, as computed in Bomber.SetupParameters.
        /// </summary>
        public const float MovableUnit_ResourceCollectionRate = 0.6f; // production resources multiplier

        // Bullet statistics
        public static float Bullet_LinearBullet_Power = 10f;
        /// <summary>
        /// At 4 map chips per second, a linear bullet covers its 2-chip TravelRange in 0.5 seconds.
        /// </summary>
        public static float Bullet_LinearBullet_Speed = 4f; // Map chip/second
        public static float Bullet_LinearBullet_TravelRange = 2f; // Map chip

        public static float Bullet_HomingMissile_Power = 20f;
        public static float Bullet_HomingMissile_Speed = 2f; // Map chip/second
        /// <summary>
        /// Unlike its neighbours this is a const, so its value is fixed at compile time and copied
        /// into every place that uses it.
        /// </summary>
        public const float Bullet_HomingMissile_RotateAngle = 0.05f; // radian
        public static float Bullet_HomingMissile_TravelRange = 3f; // Map chip

        public static float Bullet_Bomb_Power = 10f;
        public static float Bullet_Bomb_Speed = 6f; // Map chip/second
        public static float Bullet_Bomb_TravelRange = 1f; // Map chip

        public static float Bullet_Laser_Power = 40f;
        public static float Bullet_Laser_Speed = 6f; // Map chip/second
        public static float Bullet_Laser_TravelRange = 2f; // Map chip

        public static float Bullet_FastLinearBullet_Power = 60f;
        public static float Bullet_FastLinearBullet_Speed = 8f; // Map chip/second
        public static float Bullet_FastLinearBullet_TravelRange = 2f; // Map chip

        // Bullet material names
        public static string Material_LinearBullet = "Application/Materials/Bullet";
        public static string Material_FastLinearBullet = "Application/Materials/FastLinearBullet";
        public static string Material_ImageBrowseScene_Background = "Application/Materials/ImageBrowseScene/Background";
        public static string Material_StageSelectionScene_Background = "Application/Materials/StageSelectionScene/Background";
        public static string Material_Bomb = "Application/Materials/Bomb";
        public static string Material_LaserBeam = "Application/Materials/LaserBeam";

        /// <summary>
        /// A property returning a fixed string rather than a field; its value is never read from
        /// the configuration.
        /// </summary>
        public static string EndRollScene_TransparentMaterial {
            get {
                return "Application/Materials/EndRoll/Transparent";
            }
        }

        // Bullet attributes
        public const float Bullet_IntersectionRadius = 0.2f; // Map chip

        /// <summary>
        /// A missing key makes AppSettings return null, which is passed through unchanged. The
        /// catch and its empty-string result apply only when reading the configuration itself
        /// throws.
        /// </summary>
        public static string TitleScene_BgmFileName {
            get {
                try {
                    return ConfigurationManager.AppSettings[Constants.ConfigKey_TitleScene_BgmFileName];
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same as TitleScene_BgmFileName: null for a missing key, and an empty string only when
        /// the read fails.
        /// </summary>
        public static string StageSelectScene_BgmFileName {
            get {
                try {
                    return ConfigurationManager.AppSettings[Constants.ConfigKey_StageSelectScene_BgmFileName];
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same as TitleScene_BgmFileName: null for a missing key, and an empty string only when
        /// the read fails.
        /// </summary>
        public static string ImageBrowseScene_BgmFileName {
            get {
                try {
                    return ConfigurationManager.AppSettings[Constants.ConfigKey_ImageBrowseScene_BgmFileName];
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same as TitleScene_BgmFileName: null for a missing key, and an empty string only when
        /// the read fails.
        /// </summary>
        public static string TutorialScene_BgmFileName {
            get {
                try {
                    return ConfigurationManager.AppSettings[Constants.ConfigKey_TutorialScene_BgmFileName];
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return string.Empty;
                }
            }
        }

        // Light attributes
        public const string Light_Light1 = "Light1";

        /// <summary>
        /// Missing or non-numeric values, including negatives that uint.Parse rejects, are logged
        /// as warnings rather than errors. The width then falls back to the 1024 ortho width.
        /// </summary>
        public static uint Video_WindowWidth {
            get {
                try {
                    return uint.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_Video_WindowWidth]);
                }
                catch (Exception ex) {
                    logger.Warn(ex.ToString());
                    return Video_OrthoWindowWidth;
                }
            }
        }

        /// <summary>
        /// A failed read falls back to the 768 ortho height, logged as a warning.
        /// </summary>
        public static uint Video_WindowHeight {
            get {
                try {
                    return uint.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_Video_WindowHeight]);
                }
                catch (Exception ex) {
                    logger.Warn(ex.ToString());
                    return Video_OrthoWindowHeight;
                }
            }
        }

        /// <summary>
        /// bool.Parse accepts only true or false, ignoring case and surrounding spaces. Values such
        /// as 1 or yes therefore fall back to windowed mode.
        /// </summary>
        public static bool Video_FullScreen {
            get {
                try {
                    return bool.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_Video_FullScreen]);
                }
                catch (Exception ex) {
                    logger.Warn(ex.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// A missing or non-numeric value falls back to 32 bits per pixel.
        /// </summary>
        public static uint Video_BitPerPixel {
            get {
                try {
                    return uint.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_Video_BitPerPixel]);
                }
                catch (Exception ex) {
                    logger.Warn(ex.ToString());
                    return 32;
                }
            }
        }

        /// <summary>
        /// There is no try block, so this returns null for a missing key. Path.Combine in
        /// StageStatusCollectionUtil then throws, which Load catches and Save lets through.
        /// </summary>
        public static string ResourcePath {
            get {
                return ConfigurationManager.AppSettings[Constants.ConfigKey_ResourcePath];
            }
        }

        /// <summary>
        /// Raw setting with no fallback; null when the key is absent.
        /// </summary>
        public static string SceneTransitionGraphFileName {
            get {
                return ConfigurationManager.AppSettings[Constants.ConfigKey_SceneTransitionGraphFileName];
            }
        }

        /// <summary>
        /// Returns 0, not the -1 it starts with, when the value is missing or not an integer,
        /// because int.TryParse sets its out argument to 0 on failure. The failure is only logged.
        /// </summary>
        public static int NumStages {
            get {
                string numStagesText = ConfigurationManager.AppSettings[Constants.ConfigKey_NumStages];
                int numStages = -1;
                if (!int.TryParse(numStagesText, out numStages)) {
                    string message = "Parsing NumStages failed.";
                    logger.Error(message);
                }

                return numStages;
            }
        }

        /// <summary>
        /// Joined with ResourcePath to locate the clear-status file that StageStatusCollectionUtil
        /// reads and writes; null when the key is absent.
        /// </summary>
        public static string StageStatusCollectionFileName {
            get {
                return ConfigurationManager.AppSettings[Constants.ConfigKey_StageStatusCollectionFileName];
            }
        }

        /// <summary>
        /// Same as TitleScene_BgmFileName: null for a missing key, and an empty string only when
        /// the read fails.
        /// </summary>
        public static string EndRollScene_SettingsFileName {
            get {
                try {
                    return ConfigurationManager.AppSettings[Constants.ConfigKey_EndRollScene_SettingsFileName];
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same as TitleScene_BgmFileName: null for a missing key, and an empty string only when
        /// the read fails.
        /// </summary>
        public static string EndRollScene_BgmFileName {
            get {
                try {
                    return ConfigurationManager.AppSettings[Constants.ConfigKey_EndRollScene_BgmFileName];
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// A missing or unparsable value is logged and yields 0.
        /// </summary>
        public static float EndRollScene_ScrollVelocity {
            get {
                try {
                    return float.Parse(ConfigurationManager.AppSettings[Constants.ConfigKey_EndRollScene_ScrollVelocity]);
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return 0;
                }
            }
        }

        // MapChip definition file name
        public const string Map_MapChipDefsFileName = "stages/MapChipDefs.xml";

        // MapMover paremeters
        public const float MapMove_MinZ_Offset = 6;
        public const float MapMove_MaxZ_Offset = 5;

        // Player attributes
        public const float PlayerSideContext_InitialResourceRecoveryInterval = 1f; // Second

        /// <summary>
        /// With the initial values, 100 resources are recovered per 1-second interval.
        /// </summary>
        public const float PlayerSideContext_InitialResourceRecoveryAmount = 100f;

        // Upgrade statistics
        public static float[] Upgrade_Productivity_RequiredResources = { 500, 600, 700, 800 };

        /// <summary>
        /// One more than the number of prices: four costs give a maximum of 5. This value is
        /// computed once at type initialization, which relies on the array being declared above it,
        /// because static fields initialize in textual order. Replacing the array later does not
        /// update the maximum.
        /// </summary>
        public static int Upgrade_Productivity_MaxValue = Upgrade_Productivity_RequiredResources.Length + 1;

        public static float[] Upgrade_Technoloty_RequiredResources = { 1000, 1300, 1800, 2500 };

        public static int Upgrade_Technology_MaxValue = Upgrade_Technoloty_RequiredResources.Length + 1;

        public static float[] Upgrade_Recoverability_RequiredResources = { 800, 900, 1000, 1100 };

        public static int Upgrade_Recoverability_MaxValue = Upgrade_Recoverability_RequiredResources.Length + 1;

        /// <summary>
        /// The key is a literal string rather than a ConfigKey_ constant. A missing or bad value is
        /// logged and replaced by 0.02.
        /// </summary>
        public static float Upgrade_Recoverability_Coefficient {
            get {
                try {
                    return float.Parse(ConfigurationManager.AppSettings["Upgrade.Recoverability.Coefficient"]);
                }
                catch (Exception ex) {
                    logger.Error(ex.ToString());
                    return 0.02f;
                }
            }
        }
    }
}

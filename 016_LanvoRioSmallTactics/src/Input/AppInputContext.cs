using LanvoRio.Media.Input;

namespace LanvoRio.SmallTactics.Input
{
    /// <summary>
    /// Keeps one set of VirtualButton objects shared by the whole game. The constructor is private,
    /// so callers reach the buttons only through the static Button_ properties and never hold a
    /// second copy.
    /// </summary>
    public class AppInputContext
    {
        #region シングルトンインスタンス

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        private static AppInputContext s_instance;

        /// <summary>
        /// Creates the instance lazily on the first read of any Button_ property. All 29
        /// VirtualButton field initializers run at that moment, not when the type is loaded.
        /// </summary>
        private static AppInputContext Instance
        {
            get
            {
                if ( s_instance == null )
                {
                    s_instance = new AppInputContext( );
                }

                // Returns the cached instance, so every later read of a Button_ property yields
                // the same button object. Any state kept inside a VirtualButton is therefore seen
                // by every reader.
                return s_instance;
            }
        }

        #endregion

        #region バーチャルボタン一覧

        /// <summary>
        /// [0] キー
        /// </summary>
        private VirtualButton m_num0Button = new VirtualButton( "Num0" );

        /// <summary>
        /// [1] キー
        /// </summary>
        private VirtualButton m_num1Button = new VirtualButton( "Num1" );

        /// <summary>
        /// [2] キー
        /// </summary>
        private VirtualButton m_num2Button = new VirtualButton( "Num2" );

        /// <summary>
        /// [3] キー
        /// </summary>
        private VirtualButton m_num3Button = new VirtualButton( "Num3" );

        /// <summary>
        /// [4] キー
        /// </summary>
        private VirtualButton m_num4Button = new VirtualButton( "Num4" );

        /// <summary>
        /// [5] キー
        /// </summary>
        private VirtualButton m_num5Button = new VirtualButton( "Num5" );

        /// <summary>
        /// [6] キー
        /// </summary>
        private VirtualButton m_num6Button = new VirtualButton( "Num6" );

        /// <summary>
        /// [7] キー
        /// </summary>
        private VirtualButton m_num7Button = new VirtualButton( "Num7" );

        /// <summary>
        /// [8] キー
        /// </summary>
        private VirtualButton m_num8Button = new VirtualButton( "Num8" );

        /// <summary>
        /// [9] キー
        /// </summary>
        private VirtualButton m_num9Button = new VirtualButton( "Num9" );

        /// <summary>
        /// [Enter] キー
        /// </summary>
        private VirtualButton m_enterButton = new VirtualButton( "Enter" );

        /// <summary>
        /// [BackSpace] キー
        /// </summary>
        private VirtualButton m_backSpaceButton = new VirtualButton( "BackSpace" );

        /// <summary>
        /// [Spcae] キー
        /// </summary>
        private VirtualButton m_spaceButton = new VirtualButton( "Space" );

        /// <summary>
        /// [ESC] キー
        /// </summary>
        private VirtualButton m_escapeButton = new VirtualButton( "ESC" );

        /// <summary>
        /// 上キー
        /// </summary>
        private VirtualButton m_upButton = new VirtualButton( "Up" );

        /// <summary>
        /// 下キー
        /// </summary>
        private VirtualButton m_downButton = new VirtualButton( "Down" );

        /// <summary>
        /// 左キー
        /// </summary>
        private VirtualButton m_leftButton = new VirtualButton( "Left" );

        /// <summary>
        /// 右キー
        /// </summary>
        private VirtualButton m_rightButton = new VirtualButton( "Right" );

        /// <summary>
        /// Ｙキー
        /// </summary>
        private VirtualButton m_yesButton = new VirtualButton( "Yes" );

        /// <summary>
        /// Ｎキー
        /// </summary>
        private VirtualButton m_noButton = new VirtualButton( "No" );

        /// <summary>
        /// 画像ブラウズキー
        /// </summary>
        private VirtualButton m_imageBrowseButton = new VirtualButton( "ImageBrowse" );

        /// <summary>
        /// デバックウィンドウキー
        /// </summary>
        private VirtualButton m_debugWindowButton = new VirtualButton( "DebugWindow" );

        /// <summary>
        /// ワイヤーフレームキー
        /// </summary>
        private VirtualButton m_wireFrameButton = new VirtualButton( "WireFrame" );

        /// <summary>
        /// 終了キー
        /// </summary>
        private VirtualButton m_quitButton = new VirtualButton( "Quit" );

        /// <summary>
        /// 拡大ボタン
        /// </summary>
        private VirtualButton m_zoomButton = new VirtualButton( "Zoom" );

        /// <summary>
        /// 洗うボタン
        /// </summary>
        private VirtualButton m_wipeButton = new VirtualButton( "Wipe" );

        /// <summary>
        /// 画像ブラウズリセットキー
        /// </summary>
        private VirtualButton m_imageBrowseResetButton = new VirtualButton( "ImageBrowseReset" );

        /// <summary>
        /// エンドロールキー
        /// </summary>
        private VirtualButton m_endRollButton = new VirtualButton( "EndRoll" );

        /// <summary>
        /// エンドロールポーズキー
        /// </summary>
        private VirtualButton m_pauseEndRollButton = new VirtualButton( "PauseEndRoll" );

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private AppInputContext( )
        {
        }

        #endregion

        #region ボタンフィールド

        /// <summary>
        /// [0] キー
        /// </summary>
        public static VirtualButton Button_Num0
        {
            // Each accessor returns a field of the shared instance. Whichever Button_ property is
            // read first triggers construction of all the buttons, not just its own.
            get { return Instance.m_num0Button; }
        }

        /// <summary>
        /// [1] キー
        /// </summary>
        public static VirtualButton Button_Num1
        {
            get { return Instance.m_num1Button; }
        }

        /// <summary>
        /// [2] キー
        /// </summary>
        public static VirtualButton Button_Num2
        {
            get { return Instance.m_num2Button; }
        }

        /// <summary>
        /// [3] キー
        /// </summary>
        public static VirtualButton Button_Num3
        {
            get { return Instance.m_num3Button; }
        }

        /// <summary>
        /// [4] キー
        /// </summary>
        public static VirtualButton Button_Num4
        {
            get { return Instance.m_num4Button; }
        }

        /// <summary>
        /// [5] キー
        /// </summary>
        public static VirtualButton Button_Num5
        {
            get { return Instance.m_num5Button; }
        }

        /// <summary>
        /// [6] キー
        /// </summary>
        public static VirtualButton Button_Num6
        {
            get { return Instance.m_num6Button; }
        }

        /// <summary>
        /// [7] キー
        /// </summary>
        public static VirtualButton Button_Num7
        {
            get { return Instance.m_num7Button; }
        }

        /// <summary>
        /// [8] キー
        /// </summary>
        public static VirtualButton Button_Num8
        {
            get { return Instance.m_num8Button; }
        }

        /// <summary>
        /// [9] キー
        /// </summary>
        public static VirtualButton Button_Num9
        {
            get { return Instance.m_num9Button; }
        }

        /// <summary>
        /// [Enter] キー
        /// </summary>
        public static VirtualButton Button_Enter
        {
            get { return Instance.m_enterButton; }
        }

        /// <summary>
        /// [BackSpace] キー
        /// </summary>
        public static VirtualButton Button_BackSpace
        {
            get { return Instance.m_backSpaceButton; }
        }

        /// <summary>
        /// [Spcae] キー
        /// </summary>
        public static VirtualButton Button_Space
        {
            get { return Instance.m_spaceButton; }
        }

        /// <summary>
        /// [ESC] キー
        /// </summary>
        public static VirtualButton Button_Escape
        {
            // This button is constructed with the name "ESC", which differs from its property name
            // Button_Escape and its field name.
            get { return Instance.m_escapeButton; }
        }

        /// <summary>
        /// 上キー
        /// </summary>
        public static VirtualButton Button_Up
        {
            get { return Instance.m_upButton; }
        }

        /// <summary>
        /// 下キー
        /// </summary>
        public static VirtualButton Button_Down
        {
            get { return Instance.m_downButton; }
        }

        /// <summary>
        /// 左キー
        /// </summary>
        public static VirtualButton Button_Left
        {
            get { return Instance.m_leftButton; }
        }

        /// <summary>
        /// 右キー
        /// </summary>
        public static VirtualButton Button_Right
        {
            get { return Instance.m_rightButton; }
        }

        /// <summary>
        /// Ｙキー
        /// </summary>
        public static VirtualButton Button_Yes
        {
            // The name is "Yes" rather than the Y key named in the summary. This class sets no
            // physical key for any button, only the name.
            get { return Instance.m_yesButton; }
        }

        /// <summary>
        /// Ｎキー
        /// </summary>
        public static VirtualButton Button_No
        {
            // The name is "No" rather than the N key named in the summary, matching the "Yes"
            // button above.
            get { return Instance.m_noButton; }
        }

        /// <summary>
        /// 画像ブラウズキー
        /// </summary>
        public static VirtualButton Button_ImageBrowse
        {
            get { return Instance.m_imageBrowseButton; }
        }

        /// <summary>
        /// デバックウィンドウキー
        /// </summary>
        public static VirtualButton Button_DebugWindow
        {
            get { return Instance.m_debugWindowButton; }
        }

        /// <summary>
        /// ワイヤーフレームキー
        /// </summary>
        public static VirtualButton Button_WireFrame
        {
            get { return Instance.m_wireFrameButton; }
        }

        /// <summary>
        /// 終了キー
        /// </summary>
        public static VirtualButton Button_Quit
        {
            get { return Instance.m_quitButton; }
        }

        /// <summary>
        /// 拡大ボタン
        /// </summary>
        public static VirtualButton Button_Zoom
        {
            get { return Instance.m_zoomButton; }
        }

        /// <summary>
        /// 洗うボタン
        /// </summary>
        public static VirtualButton Button_Wipe
        {
            // The button name is "Wipe" and the property is Button_Wipe. Use these names as they
            // stand.
            get { return Instance.m_wipeButton; }
        }

        /// <summary>
        /// 画像ブラウズリセットキー
        /// </summary>
        public static VirtualButton Button_ImageBrowseReset
        {
            // This is a separate button from ImageBrowse, so browsing and resetting the browse are
            // read independently.
            get { return Instance.m_imageBrowseResetButton; }
        }

        /// <summary>
        /// エンドロールキー
        /// </summary>
        public static VirtualButton Button_EndRoll
        {
            get { return Instance.m_endRollButton; }
        }

        /// <summary>
        /// エンドロールポーズキー
        /// </summary>
        public static VirtualButton Button_PauseEndRoll
        {
            // PauseEndRoll is its own button, apart from EndRoll, so pausing the credits and
            // starting them are read as two inputs.
            get { return Instance.m_pauseEndRollButton; }
        }

        #endregion
    }
}

/*
 * Holds overlay UI state: per-event handled flags exposed read-only, a user capture flag toggled
 * by GetCapture and ReleaseCapture, an Enabled switch and a duplicate-free list of controls.
 */
using System;
using LanvoRio.Math;
using LanvoRio.Media.MogreForms;
using SdlDotNet.Input;
using System.Collections.Generic;

namespace LanvoRio.SmallTactics.UI
{
    /// <summary>
    /// オーバーレイUIのマウスイベント処理状態とコントロールを管理する
    /// </summary>
    public class OverlayUIContext
    {
        /// <summary>
        /// Internal so that other classes in the assembly can write them; outside code sees them
        /// only through the getters below.
        /// </summary>
        internal bool m_mouseUpHandled;
        internal bool m_mouseDownHandled;
        internal bool m_mouseMoveHandled;

        internal bool m_mouseEventCapturedByUser = false;
        internal bool m_mouseEventCapturing;

        private bool m_enabled = true;


        public bool MouseUpHandled { get { return m_mouseUpHandled; } }
        public bool MouseDownHandled { get { return m_mouseDownHandled; } }
        public bool MouseMoveHandled { get { return m_mouseMoveHandled; } }

        /// <summary>
        /// 機能を利用できるかどうか
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// マウスイベントをキャプチャ
        /// </summary>
        public void GetCapture()
        {
            m_mouseEventCapturedByUser = true;
        }

        /// <summary>
        /// マウスイベントのキャプチャを解除
        /// </summary>
        public void ReleaseCapture()
        {
            m_mouseEventCapturedByUser = false;
        }

        internal List<StaticControl> m_controlList = new List<StaticControl>();

        /// <summary>
        /// コントロールを追加する（登録済みの場合は何もしない）
        /// </summary>
        public void AddControl(StaticControl control)
        {
            // Contains compares with Equals, so registering the same control twice leaves a single
            // entry.
            if (!m_controlList.Contains(control))
            {
                m_controlList.Add(control);
            }
        }

        public void RemoveControl(StaticControl control)
        {
            // List.Remove deletes the first matching entry and does nothing when the control is
            // absent.
            m_controlList.Remove(control);
        }
    }
}

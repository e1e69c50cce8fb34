// Plain stand-in for the QuickGUI library (MQuickGUI) so the project's code runs here: sheets and
// images hold their rectangles and each image gets its material; the injected mouse position is
// hit-tested against the shown images, raising enter, leave and button events. Nothing is drawn.
using System;
using System.Collections.Generic;
using Mogre;
using MOIS;

namespace MQuickGUI
{
    /// <summary>A mouse event on a widget; the handlers take the widget from the sender.</summary>
    public class MouseEventArgs : EventArgs
    {
    }

    /// <summary>A named rectangle (relative to the GUI's size) that can be shown or hidden.</summary>
    public abstract class Widget : IDisposable
    {
        public delegate void MouseButtonDownEventHandler(object source, MouseEventArgs e);
        public delegate void MouseEnterEventHandler(object source, MouseEventArgs e);
        public delegate void MouseLeavesEventHandler(object source, MouseEventArgs e);

        public event MouseButtonDownEventHandler OnMouseButtonDown;
        public event MouseEnterEventHandler OnMouseEnter;
        public event MouseLeavesEventHandler OnMouseLeaves;

        private readonly string mName;
        private readonly Vector4 mDimensions;
        private bool mVisible = true;

        internal Widget(string name, Vector4 relativeDimensions)
        {
            mName = name;
            mDimensions = relativeDimensions;
        }

        public string getInstanceName() { return mName; }

        public bool isVisible() { return mVisible; }

        public virtual void show() { mVisible = true; }

        public virtual void hide() { mVisible = false; }

        /// <summary>True when the point (relative to the GUI) lies in the rectangle.</summary>
        internal bool Contains(float x, float y)
        {
            return x >= mDimensions.x && x < mDimensions.x + mDimensions.z && y >= mDimensions.y && y < mDimensions.y + mDimensions.w;
        }

        internal void FireMouseButtonDown(MouseEventArgs e) { if (OnMouseButtonDown != null) OnMouseButtonDown(this, e); }
        internal void FireMouseEnter(MouseEventArgs e) { if (OnMouseEnter != null) OnMouseEnter(this, e); }
        internal void FireMouseLeaves(MouseEventArgs e) { if (OnMouseLeaves != null) OnMouseLeaves(this, e); }

        public virtual void Dispose() { mVisible = false; }
    }

    /// <summary>An image: a rectangle showing a texture through its own material, "name_RenderTextureMaterial".</summary>
    public class Image : Widget
    {
        private readonly Sheet mSheet;
        private readonly MaterialPtr mMaterial;
        private bool mDisposed;

        internal Image(Sheet sheet, string name, Vector4 relativeDimensions, string texture)
            : base(name, relativeDimensions)
        {
            mSheet = sheet;
            TextureManager.Singleton.Load(texture, ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME, TextureType.TEX_TYPE_2D, 0);
            mMaterial = MaterialManager.Singleton.Create(name + "_RenderTextureMaterial", ResourceGroupManager.DEFAULT_RESOURCE_GROUP_NAME);
            mMaterial.GetTechnique(0).GetPass(0).CreateTextureUnitState(texture);
        }

        /// <summary>Takes the image off its sheet and removes its material.</summary>
        public override void Dispose()
        {
            if (mDisposed) return;
            mDisposed = true;
            base.Dispose();
            mSheet.Remove(this);
            MaterialManager.Singleton.Remove(mMaterial.Name);
        }
    }

    /// <summary>A page of widgets; the one set active is shown and receives the mouse.</summary>
    public class Sheet : Widget
    {
        private readonly List<Widget> mChildren = new List<Widget>();

        internal Sheet(string name) : base(name, new Vector4(0, 0, 1, 1)) { }

        /// <summary>An image at x, y with width z and height w, relative to the GUI's size.</summary>
        public Image createImage(string name, Vector4 relativeDimensions, string texture)
        {
            Image image = new Image(this, name, relativeDimensions, texture);
            mChildren.Add(image);
            return image;
        }

        internal void Remove(Widget widget) { mChildren.Remove(widget); }

        /// <summary>The shown widget on top (made last) at the point, or null.</summary>
        internal Widget FindWidget(float x, float y)
        {
            if (!isVisible()) return null;
            for (int i = mChildren.Count - 1; i >= 0; i--)
                if (mChildren[i].isVisible() && mChildren[i].Contains(x, y)) return mChildren[i];
            return null;
        }
    }

    /// <summary>The GUI's cursor; nothing is drawn, so hiding it changes nothing.</summary>
    public class MouseCursor
    {
        internal MouseCursor() { }

        public void hide() { }
    }

    /// <summary>
    /// Sheets, the cursor and the mouse for a GUI of the given size in pixels. Each change of the
    /// mouse position finds the widget under it on the active sheet: the one left gets a leave
    /// event, the one entered an enter event; a button press goes to the widget under the mouse.
    /// </summary>
    public class GUIManager
    {
        private readonly uint mWidth, mHeight;
        private int mSheetCount;
        private Sheet mActiveSheet;
        private MouseCursor mCursor;
        private Vector2 mMousePosition;
        private Widget mWidgetUnderMouse;

        public GUIManager(uint width, uint height)
        {
            mWidth = width;
            mHeight = height;
        }

        public Sheet createSheet()
        {
            Sheet sheet = new Sheet("Sheet" + (++mSheetCount));
            sheet.hide();
            return sheet;
        }

        public void setActiveSheet(Sheet sheet)
        {
            if (mActiveSheet != null && mActiveSheet != sheet) mActiveSheet.hide();
            mActiveSheet = sheet;
            sheet.show();
            UpdateWidgetUnderMouse();
        }

        public Sheet getActiveSheet() { return mActiveSheet; }

        public MouseCursor createMouseCursor(Vector2 size)
        {
            mCursor = new MouseCursor();
            return mCursor;
        }

        public MouseCursor getMouseCursor() { return mCursor; }

        public void injectMousePosition(int x, int y)
        {
            mMousePosition = new Vector2(x, y);
            UpdateWidgetUnderMouse();
        }

        public void injectMouseMove(int xRel, int yRel)
        {
            injectMousePosition((int)mMousePosition.x + xRel, (int)mMousePosition.y + yRel);
        }

        public void injectMouseButtonDown(MouseButtonID button)
        {
            if (mWidgetUnderMouse != null)
                mWidgetUnderMouse.FireMouseButtonDown(new MouseEventArgs());
        }

        /// <summary>Nothing here acts on a release.</summary>
        public void injectMouseButtonUp(MouseButtonID button)
        {
        }

        /// <summary>Nothing here is timed.</summary>
        public void injectTime(float time)
        {
        }

        private void UpdateWidgetUnderMouse()
        {
            Widget under = mActiveSheet == null ? null : mActiveSheet.FindWidget(mMousePosition.x / mWidth, mMousePosition.y / mHeight);
            if (under == mWidgetUnderMouse) return;
            Widget left = mWidgetUnderMouse;
            mWidgetUnderMouse = under;
            if (left != null) left.FireMouseLeaves(new MouseEventArgs());
            if (under != null) under.FireMouseEnter(new MouseEventArgs());
        }
    }
}

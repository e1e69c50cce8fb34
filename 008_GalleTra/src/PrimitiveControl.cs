/*
 * Renders a WinForms user control as a rectangle, square, ellipse or one of two diagonal lines.
 * FormArt picks the shape. Every paint first reshapes the control's Region through CheckMyArt, so
 * an ellipse clips the control to its outline. It then draws the border or the line using the
 * RandFarbe colour and the RandDicke width. The SizeChanged handler keeps Quadrat square and
 * restores a locked height or width. GetLine builds a control whose bounds span two points and
 * draws the diagonal between them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GalleTra
{
    public class PrimitiveControl : UserControl
    {
        /// <summary>
        /// The order of the values matters, because the FormArt setter treats values above 2 (the
        /// two diagonal kinds) as lines.
        /// </summary>
        public enum FormArtEnum
        {
            [Description("Control wird als Rechteck dargestellt(als Linie nutzbar!)")]
            Rechteck,
            [Description("Stellt einen Kreis/Elipse dar")]
            Kreis,
            [Description("Das Control ist IMMMER Quadratisch")]
            Quadrat,
            [Description("links oben nach rechts unten")]
            LinksOben_RechtsUnten,
            [Description("rechts oben nach links unten")]
            RechtsOben_LinksUnten
        }

        private FormArtEnum _FormArt;
        /// <summary>
        /// Height captured whenever SizeHeightLock is assigned; SizeChanged snaps back to it while
        /// the lock is on.
        /// </summary>
        private int _LockHeight;
        private bool _SizeHeightLock;
        /// <summary>
        /// Width captured whenever SizeWidthLock is assigned, used the same way as _LockHeight.
        /// </summary>
        private int _LockWidth;
        private bool _SizeWidthLock;
        private bool _RandSichtbar;
        /// <summary>
        /// Pen width for both borders and diagonal lines; the property setter keeps it at 0 or
        /// above.
        /// </summary>
        private int _RandDicke;
        private Color _RandFarbe;
        private SmoothingMode _Qualitaet;

        public PrimitiveControl()
        {
            Load += uscSymbols_Load;
            Paint += uscSymbols_Paint;
            SizeChanged += uscSymbols_SizeChanged;

            _FormArt = FormArtEnum.Rechteck;
            _SizeHeightLock = false;
            _SizeWidthLock = false;
            _RandSichtbar = false;
            _RandDicke = 0;
            _RandFarbe = Color.White;
            _Qualitaet = SmoothingMode.Default;
        }

        private void uscSymbols_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds a control whose bounds are the box spanned by two points, with the diagonal drawn
        /// in blue at width 2. Example: (10,50) and (30,20) swap to y1 = 20, y2 = 50, x1 = 30, x2 =
        /// 10, giving Top 20, Height 31, Left 10, Width 21 and RechtsOben_LinksUnten.
        /// </summary>
        public static PrimitiveControl GetLine(int x1, int y1, int x2, int y2)
        {
            int hold;

            // Swaps the points as whole pairs so that y1 is the upper one; each x travels with its
            // y, so the line keeps its direction.
            if (y2 < y1)
            {
                hold = y1; y1 = y2; y2 = hold;
                hold = x1;
                x1 = x2; x2 = hold;
            }

            PrimitiveControl returnValue;
            returnValue = new PrimitiveControl();

            returnValue.Top = y1;
            // The +1 keeps both end pixels inside the control.
            returnValue.Height = checked((y2 - y1) + 1);
            returnValue.RandDicke = 2;
            returnValue.RandFarbe = Color.Blue;
            returnValue.BorderStyle = BorderStyle.FixedSingle;

            // After the swap, the x order picks the diagonal: an upper point on the left gives
            // top-left to bottom-right, otherwise top-right to bottom-left.
            if (x1 < x2)
            {
                returnValue.Left = x1;
                returnValue.Width = checked((x2 - x1) + 1);
                returnValue.FormArt = PrimitiveControl.FormArtEnum.LinksOben_RechtsUnten;
            }
            else
            {
                returnValue.Left = x2;
                returnValue.Width = checked((x1 - x2) + 1);
                returnValue.FormArt = PrimitiveControl.FormArtEnum.RechtsOben_LinksUnten;
            }

            return returnValue;
        }

        [Description("Die Darstellungsart")]
        public FormArtEnum FormArt
        {
            get { return _FormArt; }
            set
            {
                // Leaving Kreis replaces the elliptic Region with the new shape's region at once,
                // instead of waiting for the next Paint.
                if (_FormArt == FormArtEnum.Kreis && value != _FormArt)
                    CheckMyArt(value);

                _FormArt = value;
                // Values 3 and 4 are the diagonals; RandSichtbar is switched on for them and stays
                // on if the shape changes back later.
                if ((int)value > 2)
                    _RandSichtbar = true;

                Refresh();
            }
        }

        [Description("Sperrt die aktuelle Höhe")]
        public bool SizeHeightLock
        {
            get { return _SizeHeightLock; }
            set
            {
                _SizeHeightLock = value;
                // The current Height is stored even when the lock is being cleared, so turning the
                // lock on later freezes the height the control has at that moment.
                _LockHeight = Height;
                Refresh();
            }
        }

        [Description("Sperrt die aktuelle Breite")]
        public bool SizeWidthLock
        {
            get { return _SizeWidthLock; }
            set
            {
                _SizeWidthLock = value;
                _LockWidth = Width;
                Refresh();
            }
        }

        [Description("Rand Darstellen")]
        public bool RandSichtbar
        {
            get { return _RandSichtbar; }
            set { _RandSichtbar = value; Refresh(); }
        }

        [Description("Randdicke in Pixeln. Kann nicht kleiner 0 sein!")]
        public int RandDicke
        {
            get { return _RandDicke; }
            set
            {
                // A negative value leaves the old thickness in place, but the control is still
                // redrawn.
                if (value >= 0) { _RandDicke = value; }

                Refresh();
            }
        }

        [Description("Randfarbe")]
        public Color RandFarbe
        {
            get { return _RandFarbe; }
            set
            {
                _RandFarbe = value;
                Refresh();
            }
        }

        [Description("Qualität des Objekts (zur zeit nur mit Effekt auf den Rand)")]
        public SmoothingMode Qualitaet
        {
            get { return _Qualitaet; }
            set { _Qualitaet = value; Refresh(); }
        }

        /// <summary>
        /// Sets the control's clipping Region: an ellipse inset by 2 pixels for Kreis, and the full
        /// client rectangle for every other kind. Example: at 162x150 the ellipse sits at (2,2)
        /// with size 157x145. A new Region is built on each call, and Paint calls this on every
        /// redraw.
        /// </summary>
        private void CheckMyArt(FormArtEnum myart)
        {
            switch (myart)
            {
                case FormArtEnum.Kreis:
                    var ellipsePath = new GraphicsPath();

                    checked
                    {
                        ellipsePath.AddEllipse(2, 2, (Width - 5), (Height - 5));
                    }
                    Region = new Region(ellipsePath);
                    break;

                default:
                    GraphicsPath rectPath = new GraphicsPath();
                    Rectangle rt = new Rectangle(0, 0, Width, Height);
                    rectPath.AddRectangle(rt);
                    Region = new Region(rectPath);
                    break;
            }
        }

        private void uscSymbols_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = _Qualitaet;
            // Rebuilding the Region on every paint keeps the clip in step with the current size
            // and shape.
            CheckMyArt(_FormArt);

            Pen pt;
            Rectangle drt;

            switch (_FormArt)
            {
                case FormArtEnum.Kreis:
                    if (RandSichtbar)
                    {
                        pt = new Pen(_RandFarbe, (float)_RandDicke);
                        checked
                        {
                            // This is the same rectangle the Region ellipse uses in CheckMyArt, so
                            // the border follows the clip edge.
                            drt = new Rectangle(2, 2, (Width - 5), (Height - 5));
                        }
                        e.Graphics.DrawEllipse(pt, drt);
                    }

                    break;

                case FormArtEnum.Rechteck:
                case FormArtEnum.Quadrat:
                    if (RandSichtbar)
                    {
                        pt = new Pen(_RandFarbe, (float)_RandDicke);
                        drt = new Rectangle(0, 0, Width, Height);
                        e.Graphics.DrawRectangle(pt, drt);
                    }

                    break;

                case FormArtEnum.LinksOben_RechtsUnten:
                    // Diagonal lines are drawn whether or not RandSichtbar is set; their colour
                    // and width come from the border settings.
                    pt = new Pen(_RandFarbe, (float)_RandDicke);
                    e.Graphics.DrawLine(pt, 0, 0, Width, Height);
                    break;

                case FormArtEnum.RechtsOben_LinksUnten:
                    pt = new Pen(_RandFarbe, (float)_RandDicke);
                    // Runs from the top-right corner to the bottom-left, which matches GetLine's
                    // choice when the upper point lies on the right.
                    e.Graphics.DrawLine(pt, Width, 0, 0, Height);
                    break;
            }
        }

        private void uscSymbols_SizeChanged(object sender, EventArgs e)
        {
            switch (_FormArt)
            {
                case FormArtEnum.Quadrat:
                    // Forces a square by taking the width, or the height while it is locked.
                    // Setting the other side raises SizeChanged again, which then finds both
                    // sides equal.
                    if (Width != Height)
                    {
                        if (_SizeHeightLock)
                            Width = Height;
                        else
                            Height = Width;
                    }

                    break;
            }

            // The locks are applied after the square rule, so a locked side wins over it;
            // assigning the locked value raises SizeChanged again, which then finds that side
            // already at its stored value.
            if (_SizeHeightLock)
                Height = _LockHeight;

            if (_SizeWidthLock)
                Width = _LockWidth;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            //
            // uscSymbols
            //
            Name = "uscSymbols";
            Size = new Size(162, 150);
            ResumeLayout(false);
        }
    }
}

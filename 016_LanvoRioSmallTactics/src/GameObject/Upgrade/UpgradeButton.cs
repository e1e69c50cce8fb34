/*
 * Clickable upgrade button that shows its grade as a row of squares. On a left click it asks its
 * IUpgrade to reach the next grade, and advances only when that succeeds. Its three overlay
 * elements are found by appending the constructor's name to fixed prefixes.
 */
using System;
using System.Text;
using Mogre;
using LanvoRio.SmallTactics.Audio;
using LanvoRio.SmallTactics.Core;
using LanvoRio.SmallTactics.UI;
using log4net;
using LogManager = log4net.LogManager;
using System.Reflection;

namespace LanvoRio.SmallTactics.GameObject.Upgrade
{
    public class UpgradeButton : StaticControl
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private const String OverlayElement_ButtonBase = "Application/Elements/Upgrade/Button";
        private const String OverlayElement_Icon = "Application/Elements/Upgrade/Icon";
        private const String OverlayElement_Grade = "Application/Elements/Upgrade/Grade";

        private int m_grade = 1;
        public int Grade
        {
            get { return m_grade; }
            // Values outside 1 to 5 are ignored, but the display is refreshed either way.
            set
            {
                if (1 <= value && value <= 5)
                {
                    m_grade = value;
                }
                ReflectGradeToVisual();
            }
        }

        private void ReflectGradeToVisual()
        {
            if (m_gradeElement != null)
            {
                StringBuilder stb = new StringBuilder();
                // One square per grade, e.g. grade 3 shows three squares.
                for (int i = 1; i <= m_grade; i++)
                {
                    stb.Append("■");
                }
                m_gradeElement.Caption = stb.ToString();
            }
            else
            {
                logger.Warn("m_gradeElement == null.");
            }
        }

        private OverlayElement m_iconElement;
        private OverlayElement m_gradeElement;
        private IUpgrade m_upgrade;

        public UpgradeButton(String name, IUpgrade upgrade)
        {
            // Uses the protected base constructor, so the base element and its name are set here
            // instead.
            m_overlayElementName = OverlayElement_ButtonBase + name;
            m_overlayElement = OverlayManager.Singleton.GetOverlayElement(OverlayElement_ButtonBase + name);
            m_iconElement = OverlayManager.Singleton.GetOverlayElement(OverlayElement_Icon + name);
            m_gradeElement = OverlayManager.Singleton.GetOverlayElement(OverlayElement_Grade + name);
            // Shows the default grade of 1 before any upgrade.
            ReflectGradeToVisual();

            m_upgrade = upgrade;
        }

        protected internal override void OnMouseDown(int x, int y, MOIS.MouseButtonID buttonId)
        {
            base.OnMouseDown(x, y, buttonId);

            // Grade 5 is the cap; the upgrade receives the target grade, 2 to 5.
            if (buttonId == MOIS.MouseButtonID.MB_Left && m_grade < 5)
            {
                if (m_upgrade.DoUpgrade(m_grade + 1))
                {
                    Grade += 1;
                }
            }
        }
    }
}

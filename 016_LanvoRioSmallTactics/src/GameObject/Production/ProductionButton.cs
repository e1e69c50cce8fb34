/*
 * A clickable production slot. It binds four overlay elements whose names are a fixed prefix plus
 * the given name, and orders one unit from its Production on each left click. Whenever the
 * production raises ProductionProceed, it redraws a status bar and an order count. The bar's full
 * width is captured at construction, set to 0, and restored on Terminate.
 */
using System.Linq;
using LanvoRio.SmallTactics.UI;
using LanvoRio.SmallTactics.GameObject;
using Mogre;
using MOIS;

namespace LanvoRio.SmallTactics.GameObject.Production {
    public class ProductionButton : StaticControl {

        const string OverlayElement_ButtonBase = "Application/Elements/ProductAssignment/Button";
        const string OverlayElement_UnitImage = "Application/Elements/ProductAssignment/UnitImage";
        const string OverlayElement_ProductionStatus = "Application/Elements/ProductAssignment/Status";
        const string OverlayElement_OrderCount = "Application/Elements/ProductAssignment/Left";

        Production m_production;
        OverlayElement m_unitImageElement;
        OverlayElement m_productionStatusElement;
        OverlayElement m_orderCountElement;
        /// <summary>
        /// Width the status element had before this control changed it; both the bar scaling and
        /// Terminate depend on it.
        /// </summary>
        float m_productionStatusBar_origWidth;

        public ProductionButton(string name, Production production) {
            m_overlayElementName = OverlayElement_ButtonBase + name;
            m_overlayElement = OverlayManager.Singleton.GetOverlayElement(OverlayElement_ButtonBase + name);
            m_unitImageElement = OverlayManager.Singleton.GetOverlayElement(OverlayElement_UnitImage + name);
            m_productionStatusElement = OverlayManager.Singleton.GetOverlayElement(OverlayElement_ProductionStatus + name);
            m_orderCountElement = OverlayManager.Singleton.GetOverlayElement(OverlayElement_OrderCount + name);

            m_production = production;
            // Must be read before the width is zeroed. Terminate restores it, so a later button on
            // the same element reads the full width again.
            m_productionStatusBar_origWidth = m_productionStatusElement.Width;
            m_productionStatusElement.Width = 0;
            production.ProductionProceed += new ProductionProceedHandler(production_ProductionProceed);

            m_orderCountElement.Caption = ""; // At first, there is no order.
        }

        public override void Terminate() {
            base.Terminate();
            m_productionStatusElement.Width = m_productionStatusBar_origWidth;
        }

        void production_ProductionProceed(Production production) {
            // Bar width is proportional to the time left. For example, with LeadTime 4 and
            // TimeLeft 1, the bar is a quarter of its original width.
            m_productionStatusElement.Width = m_productionStatusBar_origWidth * production.TimeLeft / production.LeadTime;

            // Update order count display
            if (production.OrderCount > 0)
                m_orderCountElement.Caption = production.OrderCount.ToString();
            else
                m_orderCountElement.Caption = "";
        }

        /// <summary>
        /// Only the left button places an order, one per down event; other buttons reach the base
        /// handler only.
        /// </summary>
        protected internal override void OnMouseDown(int x, int y, MOIS.MouseButtonID buttonId) {
            base.OnMouseDown(x, y, buttonId);

            if (buttonId == MouseButtonID.MB_Left) {
                m_production.Order();
            }
        }
    }
}

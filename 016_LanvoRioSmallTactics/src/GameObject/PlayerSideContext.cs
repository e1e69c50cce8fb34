/*
 * Keeps the player's economy and upgrade levels in static fields shared by the whole game: a
 * resource stock with an upper limit, a timer that adds a fixed amount every interval, three
 * integer levels, and a list pairing technology levels with buttons. Initialize must run before
 * Technology is set, because that setter walks the list, and Terminate drops the list again. Every
 * accepted change to ResourceQuantity is pushed straight to an overlay text element, and upgrade
 * classes such as RecoverabilityUpgrade read and spend the stock through these properties.
 */
using System;
using System.Collections.Generic;
using Mogre;
using LanvoRio.SmallTactics.GameObject.Upgrade;

namespace LanvoRio.SmallTactics.GameObject
{
    public class PlayerSideContext
    {
        private static float m_resourceQuantity;
        private static float m_maxResourceQuantity;

        private static float m_resourceRecoveryTimer;
        private static float m_resourceRecoveryInterval;
        private static float m_resourceRecoveryAmount;

        private static Int32 m_productivity;
        private static Int32 m_technology;
        private static Int32 m_recoveravility;

        private static List<TechnologyAndButtonPair> m_technologyAndButtonPairList = null;

        public static void Initialize(List<TechnologyAndButtonPair> technologyAndButtonPairList)
        {
            // The list is kept by reference, so later changes the caller makes to it are seen
            // here.
            m_technologyAndButtonPairList = technologyAndButtonPairList;

            m_productivity = 1;
            m_technology = 1;
            m_recoveravility = 1;

            // Start values: 100 resources, a cap of 1,000,000, and 100 added every 1 second.
            m_resourceQuantity = 100;
            m_resourceRecoveryTimer = 0;
            m_maxResourceQuantity = 1000000;
            m_resourceRecoveryInterval = 1;
            m_resourceRecoveryAmount = 100;
        }

        public static void Terminate()
        {
            m_technologyAndButtonPairList = null;
        }

        public static float ResourceQuantity
        {
            get { return m_resourceQuantity; }
            set
            {
                // Negative values are ignored silently, so a subtraction that would go below zero
                // leaves the stock unchanged. Values above the cap are stored as the cap: with a
                // cap of 1000, a value of 1200 stores 1000.
                if (value >= 0)
                {
                    m_resourceQuantity = value;
                    if (m_resourceQuantity > m_maxResourceQuantity)
                    {
                        m_resourceQuantity = m_maxResourceQuantity;
                    }

                    // The overlay caption is refreshed on every accepted set, formatted with group
                    // separators and no decimals.
                    OverlayManager.Singleton.GetOverlayElement("Application/Elements/ResourceQuantity/Text").Caption = m_resourceQuantity.ToString("N0");
                }
            }
        }
        public static float MaxResourceQuantity
        {
            get { return m_maxResourceQuantity; }
            set
            {
                if (value >= 0)
                {
                    // Lowering the cap does not re-clamp the current stock; that happens on the
                    // stock's next set.
                    m_maxResourceQuantity = value;
                }
            }
        }

        public static float ResourceRecoveryInterval
        {
            get { return m_resourceRecoveryInterval; }
            set { m_resourceRecoveryInterval = value; }
        }

        public static float ResourceRecoveryAmount
        {
            get { return m_resourceRecoveryAmount; }
            set { m_resourceRecoveryAmount = value; }
        }

        public static void UpdateResourceQuantity(float delta)
        {
            m_resourceRecoveryTimer += delta;
            // At most one grant is made per call: with interval 1 and a delta of 2.5, the timer
            // drops to 1.5 and the remainder is granted on later calls.
            if (m_resourceRecoveryTimer >= m_resourceRecoveryInterval)
            {
                m_resourceRecoveryTimer -= m_resourceRecoveryInterval;

                ResourceQuantity += m_resourceRecoveryAmount;
            }
        }

        public static Int32 Productivity
        {
            get { return m_productivity; }
            set { m_productivity = value; }
        }
        public static Int32 Technology
        {
            get { return m_technology; }
            set
            {
                m_technology = value;

                // Needs the list from Initialize, since foreach over a null list throws. A button
                // whose required technology is at or below the new level is shown and every other
                // one is hidden, so lowering the level hides buttons again.
                foreach (var technologyAndButton in m_technologyAndButtonPairList)
                {
                    if (technologyAndButton.Technology <= m_technology)
                    {
                        technologyAndButton.Button.Show();
                    }
                    else
                    {
                        technologyAndButton.Button.Hide();
                    }
                }
            }
        }
        public static Int32 Recoveravility
        {
            get { return m_recoveravility; }
            set { m_recoveravility = value; }
        }
        public static List<TechnologyAndButtonPair> TechnologyAndButtonPairList { get { return m_technologyAndButtonPairList; } }
    }
}

/*
 * Queues up to ten orders of one production target, charging resources as each order is placed and
 * counting down a lead time per unit. Order starts the timer when the queue was empty. Each Update
 * then advances the timer by ProductionSpeed times delta, raising ProductionProceed and, once per
 * finished unit, Rollout.
 */
using System;

namespace LanvoRio.SmallTactics.GameObject.Production
{
    public class Production
    {
        private const int MaxProductionCount = 10;

        public Type TargetType { get; set; }
        private int m_orderCount;
        public int OrderCount { get { return m_orderCount; } }
        private float m_timeLeft;
        public float TimeLeft { get { return m_timeLeft; } }
        private float m_leadTime = 2.0f;
        public float LeadTime { get { return m_leadTime; } set { m_leadTime = value; } }
        private float m_productionSpeed = 1.0f;
        public float ProductionSpeed { get { return m_productionSpeed; } set { m_productionSpeed = value; } }
        private float m_requiredResources = 100.0f;
        public float RequiredResources { get { return m_requiredResources; } set { m_requiredResources = value; } }

        public event ProductionProceedHandler ProductionProceed;

        public event RolloutHandler Rollout;

        internal void Update(float delta)
        {
            if (m_timeLeft > 0.0f)
            {
                m_timeLeft -= m_productionSpeed * delta;

                if (m_timeLeft <= 0.0f)
                {
                    // The overshoot carries into the next unit. With LeadTime 2, timeLeft 0.3,
                    // speed 1 and delta 0.5, timeLeft becomes -0.2, so the next unit starts at
                    // 1.8. The Epsilon floor keeps timeLeft above zero while orders remain,
                    // because Update does nothing at zero.
                    float overtime = m_timeLeft;
                    m_timeLeft = 0.0f;
                    m_orderCount--;

                    if (ProductionProceed != null) ProductionProceed(this);
                    if (Rollout != null) Rollout(this);

                    if (m_orderCount > 0)
                    {
                        m_timeLeft = System.Math.Max(LeadTime + overtime, float.Epsilon);
                    }
                }
                else
                {
                    if (ProductionProceed != null) ProductionProceed(this);
                }
            }
        }

        public void Order()
        {
            // An order is dropped without notice when ten are already queued or resources fall
            // short.
            if (MaxProductionCount > m_orderCount && 
                PlayerSideContext.ResourceQuantity >= m_requiredResources)
            {
                if (m_orderCount == 0)
                {
                    m_timeLeft = LeadTime;
                }
                m_orderCount++;

                PlayerSideContext.ResourceQuantity -= m_requiredResources;
            }
        }

    }
}

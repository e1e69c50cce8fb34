/*
 * Keeps one static list of Production objects shared by all callers. Update steps each one by the
 * frame delta, and SetProductionSpeed applies a common speed on request. Entries stay in the list
 * until Terminate clears it.
 */
using System.Collections.Generic;

namespace LanvoRio.SmallTactics.GameObject.Production {
    public class ProductionManager {
        private static List<Production> m_productionList = new List<Production>();

        public static void Initialize() {
        }

        public static void Terminate() {
            m_productionList.Clear();
        }

        public static void AddProduction(Production production) {
            m_productionList.Add(production);
        }

        public static void Update(float delta) {
            foreach (var production in m_productionList) {
                production.Update(delta);
            }
        }

        /// <summary>
        /// Only productions already added get this value; any added afterward keep their own speed.
        /// </summary>
        public static void SetProductionSpeed(float value) {
            foreach (var production in m_productionList) {
                production.ProductionSpeed = value;
            }
        }
    }
}

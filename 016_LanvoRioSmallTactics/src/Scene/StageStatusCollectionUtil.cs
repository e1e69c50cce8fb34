/*
 * Loads and saves which stages are cleared. Load deserializes the file at ResourcePath plus
 * StageStatusCollectionFileName and copies each entry into AppContext.StageContextMap by id. Save
 * rebuilds the serializable collection from that map and writes it back to the same path.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using LanvoRio.Data;

namespace LanvoRio.SmallTactics.Scene {
    public class StageStatusCollectionUtil {
        static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Any failure, including a missing file or an absent StageStatus array, is logged and
        /// returns null. Entries already copied into the map stay there, and a repeated id
        /// overwrites the earlier entry.
        /// </summary>
        public static StageStatusCollectionType Load() {
            try {
                StageStatusCollectionType statusCollection = (StageStatusCollectionType)SerializationUtil.Deserialize(
                    Path.Combine(Constants.ResourcePath, Constants.StageStatusCollectionFileName), typeof(StageStatusCollectionType));
                for (int i = 0; i < statusCollection.StageStatus.Length; i++ ) {
                    AppContext.StageContextMap[statusCollection.StageStatus[i].id] = new StageContext {
                        Cleared = statusCollection.StageStatus[i].cleared};
                }

                return statusCollection;
            }
            catch (Exception ex) {
                logger.Error(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// There is no exception handling here, so a failed write or a null path setting reaches
        /// the caller.
        /// </summary>
        public static void Save() {
            StageStatusCollectionType collection = new StageStatusCollectionType();
            collection.StageStatus = new StageStatusType[AppContext.StageContextMap.Count];
            
            int i = 0;
            // Entries are written in the map's enumeration order.
            foreach (var pair in AppContext.StageContextMap) {
                var statusType = new StageStatusType();
                collection.StageStatus[i] = statusType;

                statusType.id = pair.Key;
                statusType.cleared = pair.Value.Cleared;
                // Set so the XML serializer writes cleared even when its value is false.
                statusType.clearedSpecified = true;
                i++;
            }

            SerializationUtil.SerializeAsFile(Path.Combine(Constants.ResourcePath, Constants.StageStatusCollectionFileName),
                collection, typeof(StageStatusCollectionType));
        }
    }
}

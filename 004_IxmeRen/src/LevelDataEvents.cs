/*
 * Writes the event manager's triggers into the level XML inside one EventTriggerList element. Each
 * trigger becomes an EventTrigger element that WriteTriggerStart opens and WriteTriggerEvents
 * closes, so the two are called as a pair, with type-specific children (Time, or Collision and
 * Location) written between them. Start triggers come first, then time triggers with their time,
 * then volume triggers, whose info is read from the UserData of their physics bodies.
 */
namespace IxmeRen
{
    using System.Collections.Generic;
    using System.Xml;

    using Mogre;

    using MogreNewt;

    using IxmeRen.Events;

    public partial class LevelData
    {
        #region Event Saving

        /// <summary>
        /// Writes the start, time and volume triggers with their trigger and untrigger events, in
        /// the form LoadEventTriggers reads.
        /// </summary>
        private void SaveEventTriggers(XmlTextWriter writer)
        {
            EventManager events = this.gameState.EventManager;
            writer.WriteStartElement("EventTriggerList");
            foreach (EventTriggerInfo info in events.StartTriggers.Values)
            {
                WriteTriggerStart(writer, info, "Start");
                WriteTriggerEvents(writer, info);
            }
            foreach (CEPair<EventTriggerInfo, float> pair in events.TimeTriggers.Values)
            {
                WriteTriggerStart(writer, pair.First, "Time");
                writer.WriteElementString("Time", pair.Second.ToString());
                WriteTriggerEvents(writer, pair.First);
            }
            foreach (Body body in events.EventTriggers.Values)
            {
                // Each body in EventTriggers has to carry its EventTriggerInfo as UserData, or
                // this cast throws.
                EventTriggerInfo info = (EventTriggerInfo)body.UserData;
                WriteTriggerStart(writer, info, "Area");
                writer.WriteElementString("Collision", info.VolumeType.ToString());
                // The volume's node is scaled to its size, which loading takes as a tenth of the
                // stored scale.
                Vector3 scale = body.OgreNode.GetScale() * 10;
                // Example: a volume whose node is scaled (0.2, 0.1, 0.2) is written with Scale (2,
                // 1, 2), next to the body's position.
                writer.WriteStartElement("Location");
                WriteVector(writer, "Position", body.Position);
                WriteVector(writer, "Scale", scale);
                writer.WriteEndElement();
                WriteTriggerEvents(writer, info);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Leaves the EventTrigger element open; the caller writes the type-specific children and
        /// then calls WriteTriggerEvents, which closes it. The bool attributes are written by
        /// bool.ToString as "True" or "False".
        /// </summary>
        private static void WriteTriggerStart(XmlTextWriter writer, EventTriggerInfo info, string type)
        {
            writer.WriteStartElement("EventTrigger");
            writer.WriteAttributeString("ID", info.ID);
            writer.WriteAttributeString("Type", type);
            writer.WriteAttributeString("Active", info.Active.ToString());
            writer.WriteAttributeString("RunOnce", info.RunOnce.ToString());
        }

        private static void WriteTriggerEvents(XmlTextWriter writer, EventTriggerInfo info)
        {
            WriteEvents(writer, "TriggerEvent", info.TriggerEvents);
            WriteEvents(writer, "UntriggerEvent", info.UntriggerEvents);
            // This closes the EventTrigger element opened in WriteTriggerStart, not one opened in
            // this method.
            writer.WriteEndElement();
        }

        private static void WriteEvents(XmlTextWriter writer, string name, List<EventTrigger> triggers)
        {
            // Each trigger becomes an empty element with ID and Param attributes; an empty list
            // writes nothing.
            foreach (EventTrigger trigger in triggers)
            {
                writer.WriteStartElement(name);
                writer.WriteAttributeString("ID", trigger.ID);
                writer.WriteAttributeString("Param", trigger.Param);
                writer.WriteEndElement();
            }
        }

        private static void WriteVector(XmlTextWriter writer, string name, Vector3 v)
        {
            writer.WriteStartElement(name);
            // Components go through float.ToString with the current culture, so under a culture
            // with a decimal comma 1.5 is written as "1,5".
            writer.WriteAttributeString("x", v.x.ToString());
            writer.WriteAttributeString("y", v.y.ToString());
            writer.WriteAttributeString("z", v.z.ToString());
            writer.WriteEndElement();
        }

        #endregion
    }
}

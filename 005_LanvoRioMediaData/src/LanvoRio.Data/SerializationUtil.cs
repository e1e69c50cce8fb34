/*
 * Wraps XmlSerializer so that an object of a given type can be read from a stream, byte array or
 * file and written to a file. The byte-array and file overloads open a stream, hand it to the
 * stream overload and close it afterwards, while the stream overload leaves its stream open.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace LanvoRio.Data
{
	/// <summary>
	/// Reads and writes objects as XML with XmlSerializer.
	/// </summary>
	public static class SerializationUtil
	{
		public static object Deserialize(Stream stream, Type type)
		{
			return new XmlSerializer(type).Deserialize(stream);
		}

		public static object Deserialize(byte[] data, Type type)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				return Deserialize(stream, type);
			}
		}

		public static object Deserialize(string filePath, Type type)
		{
			using (FileStream stream = File.OpenRead(filePath))
			{
				return Deserialize(stream, type);
			}
		}

		public static void SerializeAsFile(string filePath, object obj, Type type)
		{
			// File.Create overwrites any existing file at the path.
			using (FileStream stream = File.Create(filePath))
			{
				new XmlSerializer(type).Serialize(stream, obj);
			}
		}
	}
}

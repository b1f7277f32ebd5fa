/*
 * Stores named string, float and int values in three dictionaries that XmlSerializer can write and
 * read back. SerializableDictionary writes each entry as an item element holding a key element and
 * a value element. Each is serialized by an XmlSerializer for its own type, and ReadXml expects
 * the same layout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System;

[Serializable]
public class DataProfile
{
	public SerializableDictionary<string, string> StringDictionary;
	public SerializableDictionary<string, float> FloatDictionary;
	public SerializableDictionary<string, int> IntDictionary;

	public DataProfile()
	{
	}
}

[Serializable]
[XmlRootAttribute("dictionary")]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
{
	#region IXmlSerializable Members
	public System.Xml.Schema.XmlSchema GetSchema()
	{
		// Returning null is the usual IXmlSerializable answer.
		return null;
	}


	public void ReadXml(System.Xml.XmlReader reader)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
		bool wasEmpty = reader.IsEmptyElement;
		// Consumes the start element first. An empty element has no items and no end tag, so
		// reading stops there.
		reader.Read();
		if (wasEmpty) { return; }
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");
			reader.ReadStartElement("key");
			TKey key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();
			reader.ReadStartElement("value");
			TValue value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();
			// Dictionary.Add throws on a repeated key, so duplicate items in the XML fail the
			// read.
			this.Add(key, value);
			reader.ReadEndElement();
			reader.MoveToContent();
		}
		reader.ReadEndElement();
	}

	public void WriteXml(System.Xml.XmlWriter writer)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
		foreach (TKey key in this.Keys)
		{
			// Only the items are written; the enclosing element is written by the serializer.
			writer.WriteStartElement("item");
			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, key);
			writer.WriteEndElement();
			writer.WriteStartElement("value");
			TValue value = this[key];
			valueSerializer.Serialize(writer, value);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
	#endregion
}

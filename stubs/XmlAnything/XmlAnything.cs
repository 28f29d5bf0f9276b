// Stand-in for XmlAnything<T>: XML-serializes a value of any runtime type, recording its type name in a "type" attribute.
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

public class XmlAnything<T> : IXmlSerializable
{
	public T Value { get; set; }

	public XmlAnything() { }

	public XmlAnything(T value) { Value = value; }

	public XmlSchema GetSchema() { return null; }

	public void WriteXml(XmlWriter writer)
	{
		if(Value == null) {
			writer.WriteAttributeString("type", "null");
			return;
		}
		var type = Value.GetType();
		writer.WriteAttributeString("type", type.AssemblyQualifiedName);
		var ns = new XmlSerializerNamespaces();
		ns.Add("", "");
		new XmlSerializer(type).Serialize(writer, Value, ns);
	}

	public void ReadXml(XmlReader reader)
	{
		var typeName = reader.GetAttribute("type");
		if(reader.IsEmptyElement) {
			reader.Read();
			return;
		}
		reader.ReadStartElement();
		reader.MoveToContent();
		if(typeName != null && typeName != "null" && reader.NodeType == XmlNodeType.Element) {
			Value = (T)new XmlSerializer(Type.GetType(typeName, true)).Deserialize(reader);
			reader.MoveToContent();
		}
		while(reader.NodeType != XmlNodeType.EndElement) reader.Skip();
		reader.ReadEndElement();
	}
}

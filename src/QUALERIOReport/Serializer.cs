/*
 * Converts objects to and from XML text with XmlSerializer. Each call builds a new serializer and
 * works through in-memory string readers and writers.
 */
using System.IO;
using System.Xml.Serialization;

namespace QUALERIO.QUALERIOReport
{
    public class Serializer
    {       
        // Deserialize an object from an XML string
        public T Deserialize<T>(string input) where T : class
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));

            using (StringReader sr = new StringReader(input))
            {
                return (T)ser.Deserialize(sr);
            }
        }

        // Serialize an object into an XML string
        public string Serialize<T>(T objectToSerialize)
        {
            // The runtime type is used instead of T, so a derived object keeps its own members; a
            // null argument throws here.
            var ser = new XmlSerializer(objectToSerialize.GetType());
            using (StringWriter writer = new StringWriter())
            {
                ser.Serialize(writer, objectToSerialize);
                return writer.ToString();
            }
        }        
    }
}

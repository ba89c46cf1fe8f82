// Replacement for the product's XML serializer helper (UAManagement.Serializer.CXmlSerializer), over
// System.Xml.Serialization.
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace UAManagement.Serializer
{
    public static class CXmlSerializer
    {
        /// <summary>
        /// Reads the XML file with the given encoding into an object of type T.
        /// </summary>
        public static T Deserialize<T>(string sFileName, Encoding encoding)
        {
            using (StreamReader reader = new StreamReader(sFileName, encoding))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// Reads the XML text into an object of type T.
        /// </summary>
        public static T GetFromXml<T>(string sXml)
        {
            using (StringReader reader = new StringReader(sXml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

/*
 * Builds clients: new ones always as the buffered implementation, and saved ones by reading their
 * XML text back through a DataContractSerializer rooted at AbstractClient.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Taldevia.PCL.Core.Client
{
    /// <summary>Creates concrete instances of AbstractClient</summary>
    internal static class ClientFactory
    {
        public static AbstractClient CreateClient(ClientOptions options)
        {
            return new Buffered.BufferedClient(options);
        }

        public static AbstractClient DeserializeClient(string serializedClient)
        {
            // A null serializedClient fails in the StringReader constructor with
            // ArgumentNullException.
            using (var reader = XmlReader.Create(new StringReader(serializedClient)))
            {
                var serializer = new DataContractSerializer(typeof(AbstractClient));
                return (AbstractClient)serializer.ReadObject(reader); //NOTE: This API is only for legacy support, hence no async version.
            }
        }
    }
}

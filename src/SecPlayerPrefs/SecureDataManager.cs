/*
 * Stores one object of type T as an XML string in SecurePlayerPrefs under a key given by the
 * caller. The constructor loads the stored object right away, and Get returns that copy, or a new
 * T if the key is absent. Save serializes, writes and flushes, but it does not replace the object
 * that Get returns, so reading back a saved value needs a new manager.
 */
namespace SecPlayerPrefs
{
    using System;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;

    /// <summary>
    /// The new() constraint supplies the default instance used when nothing is stored under the
    /// key.
    /// </summary>
    public class SecureDataManager<T> where T : new()
	{
		private T stats;
		private string key;

		/** Constructor **/
		public SecureDataManager(string filename) {
			this.key = filename;
			this.stats = this.Load();
		}

		/** Getter Stats **/
		public T Get()
		{
			return this.stats;
		}

		/** Getter from SecurePlayerPrefs **/
		private T Load()
		{
            if (!SecurePlayerPrefs.HasKey(this.key))
			{
				// With no stored key, the caller gets the values set by T's constructor.
				return new T ();
			}

            string xmlString = SecurePlayerPrefs.GetString(this.key);
			T currData = this.DeserializeObject (xmlString);
			return currData;
		}

		/** Save to SecurePlayerPrefs **/
		public void Save(T stats)
		{
			string xmlString = this.SerializeObject (stats);
            SecurePlayerPrefs.SetString(this.key, xmlString);
            SecurePlayerPrefs.Save ();
		}

		private string SerializeObject(T pObject)
		{
			string xmlizedString = null;
			MemoryStream memoryStream = new MemoryStream();
			XmlSerializer xs = new XmlSerializer(typeof(T));
			XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
			xs.Serialize(xmlTextWriter, pObject);
			// Reads the stream back from the writer, then converts the bytes to text as UTF-8.
			memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
			xmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
			return xmlizedString;
		}

		private T DeserializeObject(string pXmlizedString)
		{
			XmlSerializer xs = new XmlSerializer(typeof(T));
			MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
			// Forbids DTDs and sets no resolver, so the stored XML cannot pull in external
			// entities.
			XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			XmlReader xmlReader = XmlReader.Create(memoryStream, readerSettings);
			return (T)xs.Deserialize(xmlReader);
		}

		private static string UTF8ByteArrayToString(byte[] characters) {
			UTF8Encoding encoding = new UTF8Encoding ();
			string constructedString = encoding.GetString (characters);
			return (constructedString);
		}

		private static Byte[] StringToUTF8ByteArray(string pXmlString) {
			UTF8Encoding encoding = new UTF8Encoding();
			Byte[] byteArray = encoding.GetBytes(pXmlString);
			return byteArray;
		}

    }
}

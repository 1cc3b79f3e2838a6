/*
 * Wraps XmlSerializer to save an object to an XML file and load it back by type, logging failures
 * through Log. Saving reports failure with a false return. Loading returns null only when the file
 * cannot be opened, and rethrows errors raised while parsing.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Mobilus.Helper
{
    public class XMLSerialize
    {
        public XMLSerialize()
        {

        }

        /// <summary>
        /// The serializer is built for Obj's runtime type. StreamWriter creates or overwrites File.
        /// Any exception logs its message plus every nested InnerException message and yields
        /// false, and the finally block closes the writer on both paths.
        /// </summary>
        public static bool SerializeObject(object Obj, string File)
        {
            TextWriter textWriter = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(Obj.GetType());
                textWriter = new StreamWriter(File);
                serializer.Serialize(textWriter, Obj);
            }
           catch(Exception e)
            {
               Log.Exception(System.String.Format("Serialization of {0} to {1} Failed: {2}",Obj.GetType(),File,e.Message));
               while(e.InnerException != null)
               {
                   Log.Verbose(System.String.Format("More Information: {0}",e.InnerException.Message));
                   e = e.InnerException;
               }

                return false;
            }
            finally
            {
                if (textWriter != null)
                    textWriter.Close();
            }

            return true;
        }
        public static object DeSerializeObject(Type t, string File)
        {
            XmlSerializer serializer = new XmlSerializer(t);
            TextReader textReader;

            try
            {
                textReader = new StreamReader(File);
            }
           catch(Exception e)
            {
               Log.Exception(System.String.Format("Deserialization of {0} Failed: {1}",File,e.Message));
               return null;
            }

            if (textReader == null)
            {
                Log.Exception(String.Format("Object from {0} was null",File));
                return null;
            }

            try
            {
                return serializer.Deserialize(textReader);
            }
            catch(Exception e)
            {
                Log.Exception(String.Format("Deserialization of {0} Failed: {1}",File,e.Message));
                // Parse errors are logged and then rethrown to the caller; the finally block still
                // closes the reader.
                throw;
            }
            finally
            {
                textReader.Close();
            }
        }
    }
}

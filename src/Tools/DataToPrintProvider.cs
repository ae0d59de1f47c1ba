/*
 * Maps provider ids to callbacks and, given the selected printable data items, asks the matching
 * callback for each item's content. Every answer is wrapped in a DataToPrint element. The
 * resulting XML fragment string is what DataToPrintManager returns for a set.
 */
using System.Collections.Generic;
using SYSATIX.PrintManager.Services;
using System.Xml;
using System.IO;
using System.Text;

namespace SYSATIX.PrintManager.Tools
{
    public class DataToPrintProvider: IDataToPrintProvider 
    {
        #region Local Types

        public delegate string GetDataToPrintFunction(string title, string dataSourceId, string representationId, 
                                                      Dictionary<string, string> filterSettings);

        #endregion

        #region Constants

        private const string
            _GetDataToPrintReturnXmlDataToPrintElementName="DataToPrint";

        protected const string
            _FunctionNameRegisterProvider="RegisterProvider",
            _FunctionNameGetDataToPrint="GetDataToPrint",
            
            _ParameterNameId="id",
            _ParameterNameProvider="provider",
            
            _ErrorMsgNullParameter="{0}-{1} : null is not allowed for parameter : \"{2}\".",
            _ErrorMsgNullOrEmptyParameter="{0}-{1} : null or empty value is not allowed for parameter : \"{2}\".";

        private const string
            _ErrorMsgPrintableDataIdNotValid="{0}-{1} : this id for a data to print is not valid : \"{2}\"";

        #endregion

        #region Variables

        /// <summary>
        /// Initial StringBuilder capacity for each GetDataToPrint call; a negative value makes the
        /// StringBuilder constructor throw ArgumentOutOfRangeException.
        /// </summary>
        private int datasToPrintBufferDefaultLength=1024;

        private readonly Dictionary<string, GetDataToPrintFunction> datasToPrintProviders=new Dictionary<string, GetDataToPrintFunction>();

        #endregion

        #region Constructor

        #endregion

        #region Properties

        public int DatasToPrintBufferDefaultLength
        {
            get
            {
                return datasToPrintBufferDefaultLength;
            }
            set
            {
                datasToPrintBufferDefaultLength=value;
            }
        }

        #endregion

        #region Functions

        public void RegisterProvider(string id, GetDataToPrintFunction provider)
        {

            // Registering an id that already exists replaces its callback instead of throwing.
            if(datasToPrintProviders.ContainsKey(id))
            {
                datasToPrintProviders[id]=provider;
            }
            else
            {
                datasToPrintProviders.Add(id, provider);
            }
        }

        public void UnregisterProvider(string id)
        {
            if(datasToPrintProviders.ContainsKey(id))
            {
                datasToPrintProviders.Remove(id);
            }
        }

        public string GetDataToPrint(IDictionary<string, PrintableData> dataIds)
        {
            StringBuilder datasToPrintBuffer=new StringBuilder(datasToPrintBufferDefaultLength);

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();

            xmlWriterSettings.Encoding = System.Text.Encoding.Unicode;
            xmlWriterSettings.OmitXmlDeclaration = true;
            // Fragment conformance allows several top-level DataToPrint elements and no
            // declaration.
            xmlWriterSettings.ConformanceLevel = ConformanceLevel.Fragment;

            XmlWriter xmlWriter = XmlWriter.Create(datasToPrintBuffer, xmlWriterSettings);

            GetDataToPrintFunction provider;
            string innerData;

            // Items are visited in the dictionary's enumeration order.
            var enumerator = dataIds.Values.GetEnumerator();
            while(enumerator.MoveNext())
            {
                PrintableData data = enumerator.Current;
                // Items whose ProviderId has no registered callback are skipped without output.
                if(datasToPrintProviders.TryGetValue(data.ProviderId, out provider))
                {
                    // The callback receives the item's Title, which goes through
                    // GetDataToPrintTitle, along with its ids and its filters as attribute/value
                    // pairs.
                    innerData = provider(data.Title, data.DataSourceId, data.RepresentationId, data.GetFiltersForPrint());
                    xmlWriter.WriteStartElement(_GetDataToPrintReturnXmlDataToPrintElementName);
                    // WriteRaw inserts the callback's text without escaping, so it must already be
                    // valid XML content; two items answering "a" and "b" give
                    // <DataToPrint>a</DataToPrint><DataToPrint>b</DataToPrint>.
                    xmlWriter.WriteRaw(innerData);
                    xmlWriter.WriteEndElement();
                }
            }
            // Flushing and closing push all pending output into the builder before it is read.
            xmlWriter.Flush();
            xmlWriter.Close();
            return datasToPrintBuffer.ToString();
        }

        public string GetDataToPrintTitle(string titleId)
        {
            // Returns null for every title id.
            return null;
        }

        #endregion
    }
}

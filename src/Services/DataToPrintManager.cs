/*
 * Keeps the selected printable data items of one printable data set, keyed by their Id, and turns
 * them into printable output through an injected IDataToPrintProvider. PrintableData elements add
 * and remove themselves here as their selection changes. GetDatasToPrint then hands the whole
 * dictionary to the provider in a single call.
 */
using System.Collections.Generic;

namespace SYSATIX.PrintManager.Services
{
    public class DataToPrintManager
    {
        #region Constants

        protected const string
            _FunctionNameDataToPrintManager="DataToPrintManager",
            _FunctionNameAddDataToPrintId="AddDataToPrintId",
            _FunctionNameRemoveDataToPrintId="RemoveDataToPrintId",

            _ParameterNameMyDataToPrintProvider="myDataToPrintProvider",

            _ErrorMsgNullParameter="{0}-{1} : null is not allowed for parameter : \"{2}\".",
            _ErrorMsgDataToPrintIdAlreadyRegistered="{0}-{1} : this printable data id is already registered : \"{2}\".",
            _ErrorMsgDataToPrintIdNotRegistered="{0}-{1} : this printable data id is already registered : \"{2}\".";

        #endregion

        #region Variables

        /// <summary>
        /// Keyed by PrintableData.Id; when two items share an Id, only the first one added is kept.
        /// </summary>
        private readonly Dictionary<string, PrintableData> dataIds=new Dictionary<string, PrintableData>();

        private readonly IDataToPrintProvider dataToPrintProvider;

        #endregion

        #region Constructor

        public DataToPrintManager(IDataToPrintProvider myDataToPrintProvider)
        {
            dataToPrintProvider=myDataToPrintProvider;
        }
        
        #endregion
        
        #region Functions
        
        public void AddDataToPrintId(PrintableData printableData)
        {
            // A null item throws NullReferenceException when its Id is read; an Id already present
            // is ignored rather than replaced.
            if(!dataIds.ContainsKey(printableData.Id))
            {
                dataIds.Add(printableData.Id, printableData);
            }
        }
        
        public void RemoveDataToPrintId(string dataId)
        {
            if(dataIds.ContainsKey(dataId))
            {
                dataIds.Remove(dataId);
            }
        }

        public void ClearDataToPrintIdList()
        {
            dataIds.Clear();
        }

        public string GetDatasToPrint()
        {
            string datasToPrint=string.Empty;
            // With nothing selected the provider is never called and an empty string is returned.
            if(dataIds.Count!=0)
            {
                datasToPrint=dataToPrintProvider.GetDataToPrint(dataIds);
            }
            return datasToPrint;
        }

        public string GetDataToPrintTitle(string titleId)
        {
            return dataToPrintProvider.GetDataToPrintTitle(titleId);
        }
        
        #endregion
    }
}

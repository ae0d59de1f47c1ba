/*
 * A selectable leaf of the print tree that carries the provider, data source and representation
 * ids, plus optional filters, needed to print one item. When its selection state changes it adds
 * itself to, or removes itself from, its DataToPrintManager. That manager later hands these
 * objects to the print provider.
 */
using System.Collections.Generic;
using SYSATIX.PrintManager.Services;

namespace SYSATIX.PrintManager.Services
{
    public class PrintableData : PrintableDataElement
    {
        #region Constants

        protected const string
            _FunctionNamePrintableData="PrintableData",

            _ParameterNameMyDataToPrintManager="myDataToPrintManager";

        #endregion

        #region Variables

        private readonly DataToPrintManager dataToPrintManager;

        private readonly string
            providerId,
            dataSourceId,
            representationId;

        /// <summary>
        /// Created on the first AddFilterDataset call, so it stays null for items without filters.
        /// </summary>
        private List<FilterDataSet> filterDataSet;
        #endregion

        #region Constructor

        public PrintableData(string myId, string myProviderId, string myTitleId, string myDataSourceId, string myRepresentationId, PrintableDataSet myOwner, DataToPrintManager myDataToPrintManager)
            :base(myId, myTitleId, myOwner)
        {
            dataToPrintManager=myDataToPrintManager;

            providerId=myProviderId;
            dataSourceId=myDataSourceId;
            representationId=myRepresentationId;

            // A null or empty provider id falls back to the item's own id; for example, id
            // "orders" with no provider id uses the provider registered as "orders".
            if(string.IsNullOrEmpty(myProviderId))
            {
                providerId=myId;
            }
        }

        #endregion
        
        #region Properties

        public string ProviderId
        {
            get
            {
                return providerId;
            }
        }

        public string DataSourceId
        {
            get
            {
                return dataSourceId;
            }
        }

        public string RepresentationId
        {
            get
            {
                return representationId;
            }
        }
        #endregion
        
        #region Functions

        public void AddFilterDataset(FilterDataSet filterData)
        {
            if(filterDataSet==null)
            {
                filterDataSet=new List<FilterDataSet>();
            }
            filterDataSet.Add(filterData);
        }

        public Dictionary<string, string> GetFiltersForPrint()
        {
            Dictionary<string, string> filterData=new Dictionary<string, string>();

            if(filterDataSet!=null)
            {
                foreach(FilterDataSet data in filterDataSet)
                {
                    // Indexer assignment keeps only the last value of a repeated attribute; adding
                    // ("color","red") then ("color","blue") yields the single entry
                    // "color"="blue".
                    filterData[data.FilterAttribute]=data.FilterValue;
                }
            }
            return filterData;
        }

        /// <summary>
        /// Runs after isSelected has been updated, so IsSelected already reads the new state; the
        /// manager ignores a second add under the same id.
        /// </summary>
        protected override void ReactToSelectedStateChange(PrintableDataElement changeSourceElement)
        {
            if(IsSelected)
            {
                dataToPrintManager.AddDataToPrintId(this);
            }
            else
            {
                dataToPrintManager.RemoveDataToPrintId(Id);
            }
        }
        #endregion
    }
}

/*
 * Immutable attribute/value pair that PrintableData collects and hands to the print provider as
 * one filter setting.
 */
using SYSATIX.PrintManager.Services;

namespace SYSATIX.PrintManager.Services
{
    public class FilterDataSet 
    {
        public string FilterAttribute{get; private set;}
        public string FilterValue{get; private set;}
        
        public FilterDataSet(string filterAttribute, string filterValue)
        {
            FilterAttribute=filterAttribute;
            FilterValue=filterValue;
        }
    }
}

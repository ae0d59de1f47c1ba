/*
 * Plain grouping node of the print tree; all of its behaviour comes from PrintableDataElement.
 */
namespace SYSATIX.PrintManager.Services
{
    public class PrintableDataGroup : PrintableDataElement
    {
        public PrintableDataGroup(string myId, string myTitleId, PrintableDataSet myOwner)
        :
        base(myId, myTitleId, myOwner)
        {
        }
    }
}

/*
 * Implemented by model owners to supply the text to print and its titles.
 */
using System.Collections.Generic;


namespace SYSATIX.PrintManager.Services
{
	public interface IDataToPrintProvider
	{
		string GetDataToPrint( IDictionary<string, PrintableData> dataIds );

		string GetDataToPrintTitle( string titleId );
	}
}

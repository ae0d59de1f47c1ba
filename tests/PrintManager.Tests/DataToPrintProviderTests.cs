/*
 * Checks how a DataToPrintProvider routes each selected datum to a registered function. It also
 * checks when a datum is left out of the printed documentation.
 */
using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class DataToPrintProviderTests
	{
		[Fact]
		public void DataGoToTheFunctionOfTheirProviderIdOrOfTheirOwnIdAndAreLeftOutWithoutOne()
		{
			BrickHost host = new BrickHost();
			SYSATIX.PrintManager.Tools.DataToPrintProvider provider = host.Provider();
			provider.RegisterProvider("X.3", (title, dataSourceId, representationId, filterSettings) => "<Data source=\"X.3 by its own id\"/>");
			// X.1 names provider P. X.2 names Unknown, for which no function is registered. X.3
			// has no providerId, and a function is registered under its own id.
			host.Port.RegisterPrintableDataModelFromBuffer("X", provider, BrickHost.Model("X", BrickHost.Datum("X.1", true)
				+ "<PrintableData id=\"X.2\" providerId=\"Unknown\" defaultSelected=\"true\"/><PrintableData id=\"X.3\" defaultSelected=\"true\"/>"), "Default");

			// X.2 is missing from the sorted sources because no function answers Unknown.
			Assert.Equal(new[] { "X.1", "X.3 by its own id" }, host.Printed());
			// Unregistering P after registration drops X.1 from the next documentation, so the
			// provider's functions are consulted at print time.
			provider.UnregisterProvider("P");
			Assert.Equal(new[] { "X.3 by its own id" }, host.Printed());
		}

		[Fact]
		public void FiltersOfASelectedDatumReachItsProviderFunction()
		{
			BrickHost host = new BrickHost();
			host.Port.RegisterPrintableDataModelFromBuffer("A", host.Provider(),
				BrickHost.Model("A", BrickHost.Datum("A.1", true, "<PrintFilterData filterAttribute=\"year\" filterValue=\"2026\"/>")), "Default");

			host.Documentation();

			// ProviderCalls shows the function ran once for A.1, and its one filter arrived as
			// year=2026.
			Assert.Equal(new[] { "P:A.1", "year=2026" }, host.ProviderCalls);
		}
	}
}

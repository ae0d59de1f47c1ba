using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class DataToPrintProviderTests
	{
		[Fact]
		public void FiltersOfASelectedDatumReachItsProviderFunction()
		{
			BrickHost host = new BrickHost();
			host.Port.RegisterPrintableDataModelFromBuffer("A", host.Provider(),
				BrickHost.Model("A", BrickHost.Datum("A.1", true, "<PrintFilterData filterAttribute=\"year\" filterValue=\"2026\"/>")), "Default");

			host.Documentation();

			Assert.Equal(new[] { "P:A.1", "year=2026" }, host.ProviderCalls);
		}
	}
}

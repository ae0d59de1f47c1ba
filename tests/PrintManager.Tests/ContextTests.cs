/*
 * Checks how the port keeps models apart by context id. A model is printed only while its context
 * is active, an unknown id changes nothing, and RestorePreviousContext steps back. Unregistering
 * works for one context or for all of them. Printed() reads the sorted sources from
 * GetDocumentation, so each assertion sees what the active context would print.
 */
using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class ContextTests
	{
		[Fact]
		public void ModelOfANewContextIsSeenOnlyWhileThatContextIsActive()
		{
			BrickHost host = new BrickHost();
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			// Registering into Other must not activate it: the next assertion still expects only
			// Default's A.1.
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1", true)), "Other");

			Assert.Equal(new[] { "A.1" }, host.Printed());
			host.Port.ActivateContext("Other");
			Assert.Equal(new[] { "B.1" }, host.Printed());
			// Activating an id that no registration created leaves Other active and printing B.1.
			host.Port.ActivateContext("Unknown");
			Assert.Equal(new[] { "B.1" }, host.Printed());
			// A single restore returns to Default, so the Unknown activation left no entry to step
			// back through.
			host.Port.RestorePreviousContext();
			Assert.Equal(new[] { "A.1" }, host.Printed());
			// Restoring again with nothing before Default keeps Default active.
			host.Port.RestorePreviousContext();
			Assert.Equal("Default", host.Screen.ActivatedContext.ContextId);
		}

		[Fact]
		public void ModelIsUnregisteredFromOneContextOrFromEveryContext()
		{
			BrickHost host = new BrickHost();
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Other");
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1", true)), "Other");

			// With a context id, A leaves Other only: Default still prints A.1, and Other keeps
			// just the B set.
			host.Port.UnregisterPrintableDataModel("A", "Other");

			Assert.Equal(new[] { "A.1" }, host.Printed());
			host.Port.ActivateContext("Other");
			Assert.Equal("B", Assert.Single(host.Screen.ActivatedContext.RootPrintableDataSetList).Id);

			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Other");
			// Without a context id, A leaves every context. Default, which held only A, ends with
			// no root data sets and no printable data.
			host.Port.UnregisterPrintableDataModel("A");

			Assert.Equal("B", Assert.Single(host.Screen.ActivatedContext.RootPrintableDataSetList).Id);
			host.Port.RestorePreviousContext();
			Assert.Empty(host.Screen.ActivatedContext.RootPrintableDataSetList);
			Assert.False(host.HasPrintableData());
		}
	}
}

/*
 * Checks SetPrintableDataHierarchy. Models registered before or after it hang under the
 * hierarchy's Root in every context, and a hierarchy file that breaks the schema leaves the
 * earlier hierarchy in place. A child data set given its root group late still links to its
 * parent. An unregistered model keeps its node but loses its data. Element() searches the active
 * context's root sets, and Printed() lists the sorted sources of the documentation.
 */
using System;
using System.Linq;

using SYSATIX.PrintManager.Services;
using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class HierarchyTests
	{
		[Fact]
		public void ModelsRegisteredBeforeAndAfterTheHierarchyHangUnderTheirParentInEveryContext()
		{
			BrickHost host = new BrickHost();

			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			host.Port.SetPrintableDataHierarchy(BrickHost.DataPath("hierarchy.xml"));
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1")), "Default");

			// A was registered before the hierarchy and B after it, yet both must be Root's
			// children, in this order.
			Assert.Equal(new[] { "A", "B" }, host.Element("Root").Childs.Select(child => child.Id));
			// Only A.1 is default-selected. B.1 was registered with defaultSelected false, and A.2
			// is not selected either.
			Assert.Equal(new[] { "A.1" }, host.Printed());
			// Selecting Root selects what lies below it, so A.2 and B.1 are printed as well.
			host.Element("Root").IsSelected = true;
			Assert.Equal(new[] { "A.1", "A.2", "B.1" }, host.Printed());

			// a context created after the hierarchy was set gets it too
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1", true)), "Other");
			host.Port.ActivateContext("Other");
			// Other has exactly one root set, Root, so B hangs under the hierarchy rather than
			// standing alone.
			Assert.Equal("Root", Assert.Single(host.Screen.ActivatedContext.RootPrintableDataSetList).Id);
			// A appears under Root in Other too, although no model A was registered there.
			Assert.Equal(new[] { "A", "B" }, host.Element("Root").Childs.Select(child => child.Id));
			// Root's selection in Default does not carry over, so Other prints only its
			// default-selected B.1.
			Assert.Equal(new[] { "B.1" }, host.Printed());
		}

		[Fact]
		public void HierarchyThatBreaksTheSchemaLeavesTheHierarchyBeforeItInEveryContext()
		{
			BrickHost host = new BrickHost();
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			host.Port.SetPrintableDataHierarchy(BrickHost.DataPath("hierarchy.xml"));

			// hierarchy-invalid.xml must be refused with the hierarchy loading message.
			Exception notValid = Assert.ThrowsAny<Exception>(() => host.Port.SetPrintableDataHierarchy(BrickHost.DataPath("hierarchy-invalid.xml")));

			Assert.Contains("an error appears while loading this hierarchy file", notValid.Message);
			// The Default context keeps the earlier hierarchy, with Root as its single root set.
			Assert.Equal("Root", Assert.Single(host.Screen.ActivatedContext.RootPrintableDataSetList).Id);
			Assert.Equal(new[] { "A", "B" }, host.Element("Root").Childs.Select(child => child.Id));
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1")), "Other");
			host.Port.ActivateContext("Other");
			// A context created after the failure still gets the earlier hierarchy, not the
			// refused one.
			Assert.Equal(new[] { "A", "B" }, host.Element("Root").Childs.Select(child => child.Id));
		}

		[Fact]
		public void ChildSetAddedBeforeItHasARootGroupHangsUnderItsParentOnceItGetsOne()
		{
			PrintableDataSet parent = new PrintableDataSet("Root");
			parent.DefaultRootPrintableDataGroup = new PrintableDataGroup("Root", string.Empty, parent);
			PrintableDataSet child = new PrintableDataSet("A");

			// The child is added while it has no registered root group. Its group is set only
			// afterwards, yet it must end up as the single child element of the parent's root
			// element.
			parent.AddChild(child);
			child.RegisteredRootPrintableDataGroup = new PrintableDataGroup("A", string.Empty, child);

			Assert.Equal("A", Assert.Single(parent.RootPrintableDataElement.Childs).Id);
		}

		[Fact]
		public void UnregisteredModelOfTheHierarchyIsNoLongerPrintedAndItsNodeStays()
		{
			BrickHost host = new BrickHost();
			host.Port.SetPrintableDataHierarchy(BrickHost.DataPath("hierarchy.xml"));
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			// in this context, A is only a node of the hierarchy
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1")), "Other");

			// A was registered in Default only. B's data live in Other, so Default had no data
			// outside A.
			host.Port.UnregisterPrintableDataModel("A");

			// Nothing is printed and no provider function is called in Default once A's data are
			// gone.
			Assert.Empty(host.Printed());
			Assert.Empty(host.ProviderCalls);
			// Root ends up not selected in Default.
			Assert.False(host.Element("Root").IsSelected);
			Assert.Equal(new[] { "A", "B" }, host.Element("Root").Childs.Select(child => child.Id));
			// A's node stays as Root's first child, but it has nothing under it.
			Assert.Empty(host.Element("Root").Childs[0].Childs);
		}
	}
}

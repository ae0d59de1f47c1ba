/*
 * Checks that restrictions, given as a file or as an XML buffer, remove disabled models from the
 * printed list and disable single elements. Restrictions must apply whether they are added after
 * the models register or before.
 */
using Xunit;

namespace SYSATIX.PrintManager.Tests
{
	public class RestrictionTests
	{
		[Fact]
		public void RestrictionsFromAFileLeaveOutDisabledModelsAndDisableElements()
		{
			BrickHost host = new BrickHost();
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1", true)), "Default");

			// This runs after both models are registered, so the restrictions must reach models
			// that already exist. The asserts expect model B to be dropped and A.2 to be disabled.
			host.Port.AddPrintableDataPropertiesFromFile(BrickHost.DataPath("restriction.xml"));

			Assert.Equal(new[] { "A.1" }, host.Printed());
			Assert.True(host.Element("A.1").IsEnabled);
			Assert.False(host.Element("A.2").IsEnabled);
		}

		[Fact]
		public void RestrictionsFromABufferApplyToModelsRegisteredAfterThem()
		{
			BrickHost host = new BrickHost();

			// No model exists yet, so the disabling of B must be kept and applied when B registers
			// later.
			host.Port.AddPrintableDataPropertiesFromBuffer(
				"<PrintableDatasModelsRestriction version=\"1.0.0.0\"><DisabledModel modelId=\"B\"/></PrintableDatasModelsRestriction>");
			host.Port.RegisterPrintableDataModelFromFile("A", host.Provider(), BrickHost.DataPath("A.xml"), "Default");
			host.Port.RegisterPrintableDataModelFromBuffer("B", host.Provider(), BrickHost.Model("B", BrickHost.Datum("B.1", true)), "Default");

			Assert.Equal(new[] { "A.1" }, host.Printed());
		}
	}
}

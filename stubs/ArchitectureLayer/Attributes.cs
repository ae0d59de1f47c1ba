// Stand-in for the SYSATIX ArchitectureLayer attributes that mark a brick's ports and services.
using System;

namespace ArchitectureLayer.Architecture.Attributes
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ProvidedPortAttribute : Attribute
	{
		public ProvidedPortAttribute(string myPortId)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ConsumedPortAttribute : Attribute
	{
		public ConsumedPortAttribute(string myPortId)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ProvidedServiceAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultServiceAttribute : Attribute
	{
		public DefaultServiceAttribute(bool myIsDefault)
		{
		}
	}
}
